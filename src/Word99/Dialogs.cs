/*
 * Declares the dialog collection's dispatch interface, whose Item property is the default member
 * at DispId 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020910-0000-0000-C000-000000000046")]
    interface Dialogs {
        // Item
        [DispId(0)] Dialog Item {
            get;
        }
    }
}
