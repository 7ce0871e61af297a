/*
 * Declares a table row's dispatch interface, whose only call is Delete.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020950-0000-0000-C000-000000000046")]
    interface Row {
        // Delete
        [DispId(200)] void Delete();
    }
}
