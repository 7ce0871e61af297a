/*
 * Declares a document's dispatch interface, covering its name, path and saved flag, activation,
 * form fields, tables and a SaveAs call.
 */
using System;
using System.Runtime.InteropServices;

namespace Word99 {
    /// <summary>
    /// SaveAs takes all eleven arguments by reference as object, so a caller must pass a variable
    /// for every slot, even those it leaves unset; Saved is also writable.
    /// </summary>
    [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIDispatch),Guid("0002096B-0000-0000-C000-000000000046")]
    interface Document {
        // Name
        [DispId(0)] string Name { get;}
        // Path
        [DispId(3)] string Path { get;}
        // Saved
        [DispId(40)]  bool Saved { get; set; }
        // Activate
        [DispId(113)] void Activate();
        // FormFields
        [DispId(21)] FormFields FormFields { get; }
        // Tables
        [DispId(6)] Tables Tables {
            get;
        }
        // SaveAs
        [DispId(102)]void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter);
    }
}
