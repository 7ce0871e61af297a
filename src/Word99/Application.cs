/*
 * Declares the IDispatch view of the application object, through which callers reach the active
 * document, the document collection, dialogs and the current selection, and switch visibility.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    /// <summary>
    /// Each call goes through IDispatch::Invoke with the member's DispId, so these numbers, not
    /// member order, must match the server.
    /// </summary>
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("00020970-0000-0000-C000-000000000046")]
    interface Application {
        // Activate
        [DispId(129)]void Activate();
        // ActiveDocument
        [DispId(3)] Document ActiveDocument {
            get;
        }
        // Documents
        [DispId(6)] Documents Documents {
            get;
        }
        // Dialogs
        [DispId(19)] Dialogs Dialogs {
            get;
        }
        // Selection
        [DispId(5)] Selection Selection {
            get;
        }
        // Visible
        [DispId(23)] bool Visible {
            get; set;
        }
    }
}
