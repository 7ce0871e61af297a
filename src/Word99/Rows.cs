/*
 * Declares the row collection's dispatch interface, which offers Count, an int-indexed Item at
 * DispId 0, and Add, which takes its BeforeRow argument by reference as object and returns a Row.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002094C-0000-0000-C000-000000000046")]
    interface Rows {
        // Add
        [DispId(100)]Row Add(ref object BeforeRow);
        // Count
        [DispId(2)] int Count {
            get; 
        }
        // Item
        [DispId(0)] Row Item(int Index);
    }
}
