using System;
using System.Runtime.InteropServices;

namespace CliOooTypes {
    [ComImport,Guid("81C5FE01-027C-3E1C-98D5-DA9C9862AA21"),InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface XFrame {
        // Activate
        void Activate();
    }
}
