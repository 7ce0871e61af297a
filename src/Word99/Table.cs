/*
 * Declares a table's dispatch interface: Cell looks up one cell by row and column numbers, and
 * Rows and Columns return the row and column collections.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020951-0000-0000-C000-000000000046")]
    interface Table {
        // Cell
        [DispId(17)]Cell Cell(int Row,int Column);
        // Columns
        [DispId(100)]Columns Columns {
            get;
        }
        // Rows
        [DispId(101)]Rows Rows {
            get;
        }
    }
}
