/*
 * Declares the table collection's dispatch interface, whose default member Item takes an int
 * index.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002094D-0000-0000-C000-000000000046")]
    interface Tables {
        // Item
        [DispId(0)] Table Item(int Index);
    }
}
