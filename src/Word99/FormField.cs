/*
 * Declares a form field's dispatch interface, giving its read-only Name and the Range it covers,
 * whose Text can then be read or set.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020928-0000-0000-C000-000000000046")]
    interface FormField {
        // Name
        [DispId(2)] string Name {
            get;
        }
        // Range
        [DispId(17)] Range Range {
            get;
        }
    }
}
