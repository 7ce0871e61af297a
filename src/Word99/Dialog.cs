/*
 * Declares a dialog's dispatch interface, with a settable Name and a Show call that returns an
 * int.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("000209B8-0000-0000-C000-000000000046")]
    interface Dialog {
        // Name
        string Name { get; set; }
        // Show
        [DispId(336)]int Show();
    }
}
