/*
 * Declares a dispatch-only COM interface with a single parameterless Activate call on a frame
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace CliOooTypes {
    [ComImport,Guid("319F40A4-51A2-33A0-ACA1-5AA902B7930E"),InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface XFrame {
        // Activate
        void Activate();
    }
}
