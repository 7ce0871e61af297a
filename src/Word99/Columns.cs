/*
 * Declares the dispatch interface for a table's column collection, which exposes only a read-only
 * Count.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002094B-0000-0000-C000-000000000046")]
    interface Columns {
        // Count
        [DispId(2)] int Count {
            get; 
        }
    }
}
