/*
 * Declares the form field collection's dispatch interface; Item is the default member and takes
 * its index as a by-reference object.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020929-0000-0000-C000-000000000046")]
    interface FormFields {
        // Count
        [DispId(1)] int Count { get; set; }
        // Item
        [DispId(0)] FormField Item(ref object Index);
    }
}
