/*
 * Declares the current selection's dispatch interface; Delete takes Unit and Count by reference as
 * object and returns an int, and Range exposes the selected text.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020975-0000-0000-C000-000000000046")]
    interface Selection {
        // Delete
        [DispId(127)]int Delete(ref object Unit, ref object Count);
        // Range
        [DispId(400)] Range Range {
            get;
        }
    };
}
