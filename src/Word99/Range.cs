/*
 * Declares a text range's dispatch interface: Text is the settable default member, and InRange
 * compares this range with another Range and returns a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002095E-0000-0000-C000-000000000046")]
    interface Range {
        // Text        
        [DispId(0)] string Text {
            get;
            set;
        }
        // InRange
        [DispId(126)]bool InRange(Range Range);
    }
}
