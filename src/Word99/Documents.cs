/*
 * Declares the document collection's dispatch interface for creating a new document with Add or
 * opening a file with Open; each call returns the resulting Document.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    /// <summary>
    /// Open takes twelve arguments and Add takes four, all by reference as object, so every slot
    /// needs a variable owned by the caller.
    /// </summary>
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002096C-0000-0000-C000-000000000046")]
    interface Documents {
        // Add
        [DispId(14)] Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
        // Open
        [DispId(15)] Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible);
    }
}
