/*
 * Declares the dispatch interface for a table cell, whose default member (DispId 0) returns the
 * cell's Range.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002094E-0000-0000-C000-000000000046")]
    interface Cell {
        // Range
        [DispId(0)] Range Range {
            get;
        }
    }
}
