/*
 * Declares a dispatch-only COM interface whose single method returns an XComponentContext, bound
 * through IDispatch at run time.
 */
using System;
using System.Runtime.InteropServices;
using CliUreTypes;

namespace CliCppuHelper {
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("81c5fe01-027c-3e1c-98d5-da9c9862aa21")]
    interface bootstrap {
        // bootstrap
        XComponentContext bootstrap();
    }
}
