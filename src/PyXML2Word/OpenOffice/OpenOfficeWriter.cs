/*
 * Fills input fields and placeholder text in an office text document through the UNO bridge, using
 * the values held by a CommonClass instance, and then saves the document. InitiateComponentLoader
 * must run first: it bootstraps the office and obtains the desktop loader. LoadDocument then opens
 * a file and caches the text, cursor, controller, frame and view cursor that the later calls rely
 * on. AddFieldsToWrkTables reads the hint of each input field and sends the field by its type part
 * into per-cell or per-column hashtables. It then writes header and footer values, clears leftover
 * placeholders and grows one table with a row per item. SaveDocument writes the result, using Word
 * 97 format for .doc-like extensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using uno;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.style;
using unoidl.com.sun.star.table;
using unoidl.com.sun.star.text;
using unoidl.com.sun.star.ucb;
using unoidl.com.sun.star.util;

namespace PyXML2Word.OpenOffice
{
    /// <summary>
    /// LoadDocument overwrites the cached UNO references, but ItemRowTableIdx and the bitmap table
    /// are created once per instance and are not reset when another document is loaded.
    /// </summary>
    public class OpenOfficeWriter
    {
        public const string PROCESSNAME_OO = "soffice";
        /// <summary>
        /// Pixel-to-size factors in hundredths of a millimetre, the unit that UNO sizes use;
        /// GetGraphicObject multiplies image pixel counts by them.
        /// </summary>
        private static double mmPerPixelXt100 = CommonClass.mmPerPixelX * 100.0;
        private static double mmPerPixelYt100 = CommonClass.mmPerPixelY * 100.0;

        /// <summary>
        /// Appended directly to the URE install location read from the registry, so that value
        /// needs a trailing separator to form a bin folder path.
        /// </summary>
        private const string OO_PATH_SUFFIX = "bin";
        private const string OO_REG_OOO_BASE_DIRECTORY = "Software\\OpenOffice.org\\";
        /// <summary>
        /// Used instead of the plain key when the process has 8-byte pointers, i.e. runs as 64-bit,
        /// where the keys of a 32-bit install live under Wow6432Node.
        /// </summary>
        private const string OO_REG_OOO_BASE_DIRECTORY_WOW = "Software\\Wow6432Node\\OpenOffice.org\\";
        private const string OO_REG_UNO_INSTALL_KEY = "UNO\\InstallPath";
        /// <summary>
        /// Matched as a substring of the value names under the UNO install key, so any value whose
        /// name contains it qualifies and the first one found is used.
        /// </summary>
        private const string OO_REG_UNO_INSTALL_NAME = "OpenOffice.org 3.";
        private const string OO_REG_UNO_ENV_VAR = "UNO_PATH";
        private const string OO_REG_URE_INSTALL_KEY = "Layers\\URE\\1";
        private const string OO_REG_URE_INSTALL_NAME = "UREINSTALLLOCATION";
        private const string OO_REG_URE_ENV_VAR = "PATH";

        public const string WRITER_CAPTION_OOO = "OpenOffice.org Writer";
        public const string WRITER_CAPTION_LIBRE = "LibreOffice Writer";

        /// <summary>
        /// Set by InitiateComponentLoader; GetXFileIdentifierConverter needs it, so path-to-URL
        /// conversion fails before bootstrap.
        /// </summary>
        private unoidl.com.sun.star.uno.XComponentContext localContext;
        private unoidl.com.sun.star.lang.XMultiServiceFactory multiServiceFactory;
        /// <summary>
        /// Desktop service that LoadDocument uses; null until InitiateComponentLoader succeeds.
        /// </summary>
        private XComponentLoader componentLoader;
        /// <summary>
        /// The loaded document, set by LoadDocument and cast to the table, field, style, replace,
        /// factory and storage interfaces used throughout.
        /// </summary>
        private XComponent xComponent;
        private XTextDocument xTextDocument;
        private XText xText;
        private XSimpleText xSimpleText;
        /// <summary>
        /// Body text cursor; InsertGraphicObjectIntoField moves it to each field anchor before
        /// inserting an image, so its position changes as a side effect.
        /// </summary>
        private XTextCursor xTextCursor;
        private XController xController;
        private XFrame xFrame;
        /// <summary>
        /// Visible cursor of the document window; AddInputFieldToDocument inserts new fields at its
        /// start.
        /// </summary>
        private XTextViewCursor xTextViewCursor;
        private XTextFieldsSupplier xTextFields;
        private XNameAccess xNamedTxtFieldMasters;
        private XEnumerationAccess xEnumTxtFieldsAccess;
        /// <summary>
        /// Shared enumeration over all text fields; AddFieldsToHeadAndFoot replaces it with a fresh
        /// one for every hint it looks up, because an enumeration is used up once walked.
        /// </summary>
        private XEnumeration xEnumTxtFields;
        /// <summary>
        /// Bitmap table created on the first image insert and reused for every later one, so image
        /// entry names stay unique across calls.
        /// </summary>
        private XNameContainer xNameContainer;
        private CommonClass m_CommonClass;
        /// <summary>
        /// Table names captured at the start of AddFieldsToWrkTables; FieldIsInThisTable and
        /// ItemRowTableIdx index into this array, so it must be filled before either is used.
        /// </summary>
        private string[] textTables;
        private XPropertySet pathSettings;
        /// <summary>
        /// Index into textTables of the first table holding an ARTRAD or TEXT field, or -1 when
        /// none was found; that table is skipped in the per-cell pass and expanded with item rows
        /// instead.
        /// </summary>
        private int ItemRowTableIdx = -1;

        private enum doHeaderOrFooter
        {
            testHeader = 1,
            testFooter = 2
        }

        /// <summary>
        /// Keeps the shared CommonClass, which supplies the value tables, item rows, image folder
        /// and the field-parsing and formatting helpers used below.
        /// </summary>
        public OpenOfficeWriter(CommonClass cc)
        {
            m_CommonClass = cc;
        }

        /// <summary>
        /// Opens key under HKCU first and falls back to HKLM only when HKCU lacks the key entirely,
        /// reporting the hive that answered in target. With contains set, the first value whose
        /// name contains name is read; otherwise name is read directly and true is returned even if
        /// that value is absent, leaving value null. Any exception yields false.
        /// </summary>
        private bool GetRegistryKey(string key, string name, bool contains, out string target, out object value)
        {
            target = "";
            value = null;
            RegistryKey registryKey = null;
            try
            {
                string target1 = "HKCU";
                registryKey = Registry.CurrentUser.OpenSubKey(key);
                if (registryKey == null)
                {
                    registryKey = Registry.LocalMachine.OpenSubKey(key);
                    target1 = "HKLM";
                }
                if (registryKey != null)
                {
                    if (contains)
                    {
                        string[] valueNames = registryKey.GetValueNames();
                        foreach (string vn in valueNames)
                        {
                            if (vn.Contains(name))
                            {
                                value = registryKey.GetValue(vn);
                                target = target1;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        value = registryKey.GetValue(name);
                        target = target1;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The key is closed on every path, including the early returns inside the try.
                if (registryKey != null)
                    registryKey.Close();
            }
        }

        /// <summary>
        /// Points UNO_PATH at the install path found in the registry and appends the URE bin folder
        /// to PATH, writing to the user or machine scope that matches the hive the value came from.
        /// Only a missing UNO install key makes it return false; a missing URE entry leaves PATH
        /// unchanged, a failed write is logged, and both still return true.
        /// </summary>
        private bool SetEnvironmentVariables()
        {
            object value = null;
            string target = "";
            string regKey = "";

            // Set OOO install dir based on OS
            regKey = Marshal.SizeOf(typeof(IntPtr)) == 8 ? OO_REG_OOO_BASE_DIRECTORY_WOW : OO_REG_OOO_BASE_DIRECTORY;

            if (!GetRegistryKey(regKey + OO_REG_UNO_INSTALL_KEY, OO_REG_UNO_INSTALL_NAME, true, out target, out value)) return false;

            if (value != null)
            {
                try
                {
                    // Get current env var
                    string currEnvVarValue = Environment.GetEnvironmentVariable(OO_REG_UNO_ENV_VAR, (target == "HKCU" ? EnvironmentVariableTarget.User : EnvironmentVariableTarget.Machine));

                    // ..and set it if it differs
                    if (currEnvVarValue == null || !currEnvVarValue.Contains(value.ToString()))
                    {
                        // UNO_PATH is replaced outright while PATH below is extended; each is left
                        // alone when its current value already contains the registry value as a
                        // substring. Writing to the User or Machine scope changes the stored
                        // variable, not the environment block of this process.
                        Environment.SetEnvironmentVariable(OO_REG_UNO_ENV_VAR, value.ToString(), (target == "HKCU" ? EnvironmentVariableTarget.User : EnvironmentVariableTarget.Machine));
                    }
                }
                catch (Exception ex)
                {
                    Log.AddEntry("(04)Fel i SetEnvironmentVariables(): " + ex.Message);
                }
            }
            value = null;
            target = "";

            GetRegistryKey(regKey + OO_REG_URE_INSTALL_KEY, OO_REG_URE_INSTALL_NAME, false, out target, out value);

            if (value != null)
            {
                // Example: a location of C:\URE\ becomes C:\URE\bin.
                value = value + OO_PATH_SUFFIX;
                try
                {
                    // Get current env var 
                    string currEnvVarValue = Environment.GetEnvironmentVariable(OO_REG_URE_ENV_VAR, (target == "HKCU" ? EnvironmentVariableTarget.User : EnvironmentVariableTarget.Machine));

                    // ..and set it if it differs
                    if (currEnvVarValue == null || !currEnvVarValue.Contains(value.ToString()))
                    {
                        // When PATH was unset, currEnvVarValue is null and concatenation treats it
                        // as empty, so the new value starts with the separator, e.g.
                        // ";C:\URE\bin".
                        Environment.SetEnvironmentVariable(OO_REG_URE_ENV_VAR, currEnvVarValue + ";" + value.ToString(), (target == "HKCU" ? EnvironmentVariableTarget.User : EnvironmentVariableTarget.Machine));
                    }
                }
                catch (Exception ex)
                {
                    Log.AddEntry("(14)Fel i SetEnvironmentVariables(): " + ex.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Bootstraps the UNO runtime, which starts or connects to an office process, and then
        /// creates the Desktop that serves as component loader. Returns false only when the Desktop
        /// cannot be created; bootstrap or service errors propagate to the caller. Must succeed
        /// before LoadDocument or any URL conversion.
        /// </summary>
        public bool InitiateComponentLoader()
        {
            try
            {
                localContext = uno.util.Bootstrap.bootstrap();
                // get service manager
                multiServiceFactory = (XMultiServiceFactory)localContext.getServiceManager();

                // create the desktop which handles components.
                componentLoader = (XComponentLoader)multiServiceFactory.createInstance("com.sun.star.frame.Desktop");
                if (componentLoader == null) return false;
                pathSettings = (XPropertySet)multiServiceFactory.createInstance("com.sun.star.util.PathSettings");
                return true;
            }
            catch
            {
                throw;
            }
        }

        private void SetTemplateTitle(string URL)
        {
            try
            {
                var title = (string)((XPropertySet)xFrame).getPropertyValue("Title").Value;
                var i = title.IndexOf('-', 0);
                var fileNoEx = title.Substring(i);
                var fileInfo = new FileInfo(URL);
                var newTitle = fileInfo.Name + " " + fileNoEx;  // ie: Konventionell Huvud - Adobe Reader
                ((XPropertySet)xFrame).setPropertyValue("Title", new Any(newTitle));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty property list for ordinary files. For openTemplate it passes AsTemplate
        /// with the value false, which makes the loader open the template file itself for editing
        /// rather than a new untitled document based on it.
        /// </summary>
        private PropertyValue[] CreateLoadComponentFromURLProperties(bool openTemplate)
        {
            PropertyValue[] loadProps = null;

            if (openTemplate)
            {
                loadProps = new PropertyValue[1];
                bool val = false;
                loadProps[0] = new PropertyValue();
                loadProps[0].Name = "AsTemplate";
                loadProps[0].Value = new Any(val);
            }
            else
            {
                loadProps = new PropertyValue[0];
            }
            return loadProps;
        }

        private XFileIdentifierConverter GetXFileIdentifierConverter()
        {
            return (XFileIdentifierConverter)localContext.getServiceManager().createInstanceWithContext("com.sun.star.ucb.FileContentProvider", localContext);
        }

        /// <summary>
        /// Converts a local path to a file URL through the UCB file content provider, passing the
        /// root of the path (e.g. C:\) as the base directory.
        /// </summary>
        private string ConvertToURL(string filePath)
        {
            string systemPath = System.IO.Path.GetPathRoot(filePath);
            XFileIdentifierConverter xfic = GetXFileIdentifierConverter();
            return xfic.getFileURLFromSystemPath(systemPath, filePath);
        }
        private string ConvertFromURL(string URL)
        {
            XFileIdentifierConverter xfic = GetXFileIdentifierConverter();
            return xfic.getSystemPathFromFileURL(URL);
        }

        /// <summary>
        /// Opens the file in a new frame ("_blank", no search flags) and caches the text, a body
        /// cursor, the controller, the frame and the view cursor of the document for the other
        /// methods. The casts to text-document interfaces throw when the file does not load as a
        /// text document, and any failure propagates.
        /// </summary>
        public bool LoadDocument(string filePath, bool openTemplate)
        {
            try
            {
                string URL = ConvertToURL(filePath);
                PropertyValue[] loadProps = CreateLoadComponentFromURLProperties(openTemplate);
                xComponent = componentLoader.loadComponentFromURL(URL, "_blank", 0, loadProps);

                xTextDocument = (XTextDocument)xComponent;
                xText = ((XTextDocument)xComponent).getText();
                xSimpleText = xText;
                xTextCursor = xSimpleText.createTextCursor();
                xController = ((XModel)xTextDocument).getCurrentController();
                xFrame = xController.getFrame();
                xTextViewCursor = ((XTextViewCursorSupplier)xController).getViewCursor();
                xFrame.activate();

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the cell of the given table that equals fldCell, or null. Each call fetches the
        /// table by name again and compares against every cell, so the cost per field grows with
        /// tables times cells.
        /// </summary>
        private XCell FieldIsInThisTable(int table, XCell fldCell)
        {
            Any tableAny = ((XTextTablesSupplier)xComponent).getTextTables().getByName(textTables[table]);
            XTextTable tableInfo = (XTextTable)tableAny.Value;

            string[] cellNames = tableInfo.getCellNames();
            for (int idx = 0; idx < cellNames.Length; idx++)
            {
                XCell cell = tableInfo.getCellByName(cellNames[idx]);
                if (fldCell.Equals(cell)) return cell;
            }
            return null;
        }

        /// <summary>
        /// Records a HUVUD or FOT field that sits in a table cell, keyed by that cell, and returns
        /// true. Fields outside tables return false, and so does any exception. In particular,
        /// Hashtable.Add throws on a second field in the same cell, so the caller treats that
        /// second field as a header or footer field instead.
        /// </summary>
        private bool SetDocHashTableValues(XTextField xTextFld, ref Hashtable table, string[] fieldArgs)
        {
            try
            {
                XTextRange xTextRange = xTextFld.getAnchor();
                XPropertySet xPropertySet = (XPropertySet)xTextRange;
                // The Cell property of the anchor is empty when the field lies in body text rather
                // than in a table.
                Any xCellRange = xPropertySet.getPropertyValue("Cell");
                if (xCellRange.Value != null)
                {
                    XCell cell = (XCell)xCellRange.Value;
                    for (int idx = 0; idx < textTables.Length; idx++)
                    {
                        XCell myCell = FieldIsInThisTable(idx, cell);
                        if (myCell != null)
                        {
                            table.Add(myCell, fieldArgs);
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Maps a column number to the value number of an ARTRAD or TEXT field found in a table
        /// cell of the given row. The first character of the cell name gives the column (A=1 to
        /// Z=26), and only the second character is read as the row, so only single-digit rows like
        /// C2 or A3 can match. Example: a field in C2 with fieldArgs[2] "15" and row 2 stores 3 →
        /// 15. A second field in the same column makes Add throw, which is swallowed, so the first
        /// one kept wins.
        /// </summary>
        private void SetHashTableValues(XTextField xTextFld, ref Hashtable table, string[] fieldArgs, int row)
        {
            try
            {
                XTextRange xTextRange = xTextFld.getAnchor();
                XPropertySet xPropertySet = (XPropertySet)xTextRange;
                Any xCellRange = xPropertySet.getPropertyValue("Cell");
                if (xCellRange.Value != null)
                {
                    XCell cell = (XCell)xCellRange.Value;
                    XPropertySet xCellPropertiesSet = (XPropertySet)cell;
                    var cellName = (string)xCellPropertiesSet.getPropertyValue("CellName").Value;

                    // Hitta i vilken tabell cellen finns
                    XCell myCell = null;
                    for (int idx = 0; idx < textTables.Length; idx++)
                    {
                        myCell = FieldIsInThisTable(idx, cell);
                        if (myCell != null)
                        {
                            // The first table that contains such a field becomes the item table,
                            // even if the row then does not match; later tables never replace it,
                            // and the index is not reset between calls.
                            if (ItemRowTableIdx == -1) ItemRowTableIdx = idx;
                            break;
                        }
                    }
                    if (myCell == null) return;

                    byte table_row_number = 0;
                    bool isParsable = byte.TryParse(cellName.Substring(1, 1), out table_row_number);
                    if (isParsable && table_row_number == row)
                    {
                        int columnLetter = Convert.ToChar(cellName.Substring(0, 1));
                        if (columnLetter >= 65 && columnLetter <= 90)
                        {
                            table.Add(columnLetter - 64, Convert.ToInt32(fieldArgs[2]));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private bool headerFooterIsOn(XPropertySet xStyleProps, doHeaderOrFooter testWhat)
        {
            bool isOn = false;
            if (testWhat == doHeaderOrFooter.testHeader)
                isOn = (bool)xStyleProps.getPropertyValue("HeaderIsOn").Value;
            else
                isOn = (bool)xStyleProps.getPropertyValue("FooterIsOn").Value;
            return isOn;
        }

        private void FindAndReplaceInHeadersFooters(Hashtable headDnrs, Hashtable footDnrs, doHeaderOrFooter headerOrFooter)
        {
            string pageStyleName = (string)((XPropertySet)xTextCursor).getPropertyValue("PageStyleName").Value;

            XStyleFamiliesSupplier xSupplier = (XStyleFamiliesSupplier)xTextDocument;
            XNameAccess xNameAccessStyles = xSupplier.getStyleFamilies();
            XNameContainer xNameContainerStyles = (XNameContainer)xNameAccessStyles.getByName("PageStyles").Value;
            XStyle xStyle = (XStyle)xNameContainerStyles.getByName(pageStyleName).Value;

            XPropertySet xStylePropSet = (XPropertySet)xStyle;
            if (!headerFooterIsOn(xStylePropSet, headerOrFooter))
                return;

            XText hfText;
            XTextCursor hfTextCursor;
            XPropertySet xHeaderFooterProps;
            string txt;
            switch (headerOrFooter)
            {
                case doHeaderOrFooter.testHeader:
                    hfText = (XText)xStylePropSet.getPropertyValue("HeaderText").Value;
                    hfTextCursor = hfText.createTextCursor();
                    xHeaderFooterProps = (XPropertySet)hfTextCursor;
                    txt = ((XTextRange)hfTextCursor.getText()).getString();
                    break;
                case doHeaderOrFooter.testFooter:
                    break;
            }
        }

        /// <summary>
        /// Replaces literal placeholder text in the document. Given a hashtable, each value's
        /// number is formatted by HeaderFooterFieldFormat, and every occurrence of that text is
        /// replaced by the value as plain text. Given null, every match of dnrRegexPattern is
        /// replaced with nothing, which clears placeholders that had no value; AddFieldsToWrkTables
        /// makes that call last, so known values are written first.
        /// </summary>
        private void FindAndReplaceNonFieldsInDocument(Hashtable dnrs)
        {
            XReplaceable xReplaceable = (XReplaceable)xTextDocument;
            XReplaceDescriptor xReplaceDescriptor = xReplaceable.createReplaceDescriptor();
            if (dnrs != null)
            {
                // Regular expressions are switched off so that characters in the formatted
                // placeholder are matched literally.
                xReplaceDescriptor.setPropertyValue("SearchRegularExpression", new Any(false));
                ICollection coll = dnrs.Values;
                IEnumerator enumerator = coll.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    CommonClass.dnrType value = (CommonClass.dnrType)enumerator.Current;
                    xReplaceDescriptor.setSearchString(m_CommonClass.HeaderFooterFieldFormat(value.dnr.ToString()));
                    xReplaceDescriptor.setReplaceString(value.value);
                    xReplaceable.replaceAll(xReplaceDescriptor);
                }
            }
            else
            {
                // Unlike the searches above, dnrRegexPattern is applied as a regular expression.
                xReplaceDescriptor.setPropertyValue("SearchRegularExpression", new Any(true));
                xReplaceDescriptor.setSearchString(CommonClass.dnrRegexPattern);
                xReplaceDescriptor.setReplaceString("");
                xReplaceable.replaceAll(xReplaceDescriptor);
            }
        }

        /// <summary>
        /// Main fill pass. First each input field is classified by its hint. HUVUD and FOT fields
        /// in table cells go to documentHashtable and the rest to the header or footer hint lists;
        /// ARTRAD and TEXT fields fill the column maps. Then header and footer fields are written,
        /// placeholders replaced, the other tables filled cell by cell, and finally the item table
        /// is expanded and filled. Needs LoadDocument first; errors outside the per-row and
        /// per-cell catches propagate.
        /// </summary>
        public void AddFieldsToWrkTables()
        {
            try
            {
                Hashtable headDnrs = m_CommonClass.headDnrs;
                Hashtable footDnrs = m_CommonClass.footDnrs;
                int artRowCount = m_CommonClass.artRowCount;
                CommonClass.artRowsType artRows = m_CommonClass.myRows;
                ArrayList headerDocFields = new ArrayList();
                ArrayList footerDocFields = new ArrayList();
                Hashtable artHashTable = new Hashtable();
                Hashtable textHashtable = new Hashtable();
                Hashtable documentHashtable = new Hashtable();  //'Key' är referens till cellen som fältet ligger i

                // Table names are captured here, before any rows are added, and all later table
                // lookups go by these names.
                textTables = ((XTextTablesSupplier)xComponent).getTextTables().getElementNames();
                xTextFields = (XTextFieldsSupplier)xComponent;
                xNamedTxtFieldMasters = xTextFields.getTextFieldMasters();
                xEnumTxtFieldsAccess = xTextFields.getTextFields();
                xEnumTxtFields = xEnumTxtFieldsAccess.createEnumeration();

                while (xEnumTxtFields.hasMoreElements())
                {
                    Any xAns = xEnumTxtFields.nextElement();
                    XTextField xTextFld = (XTextField)xAns.Value;

                    // Only input fields carry the Hint used as the field name; other field types
                    // are ignored.
                    if (((XServiceInfo)xTextFld).supportsService("com.sun.star.text.textfield.Input"))
                    {
                        string hint;
                        try
                        {
                            // Fields without a readable Hint property are skipped.
                            hint = (string)((XPropertySet)xTextFld).getPropertyValue("Hint").Value;
                        }
                        catch
                        {
                            continue;
                        }
                        string[] fieldArgs = null;

                        // Hints that CommonClass does not accept are skipped; for accepted ones,
                        // fieldArgs[1] is the type and fieldArgs[2] the value number.
                        if (!m_CommonClass.DocumentFieldIsValidPyramidField(ref fieldArgs, hint)) continue;

                        string fieldType = fieldArgs[1];
                        if (fieldType == "HUVUD")
                        {
                            // A HUVUD field inside a table is filled later through
                            // documentHashtable; one outside any table is written by
                            // AddFieldsToHeadAndFoot through its hint.
                            if (!SetDocHashTableValues(xTextFld, ref documentHashtable, fieldArgs))
                            {
                                headerDocFields.Add(hint);
                            }
                        }
                        else if (fieldType == "ARTRAD")
                        {
                            // ARTRAD fields are mapped only from table row 2 and TEXT fields only
                            // from row 3.
                            SetHashTableValues(xTextFld, ref artHashTable, fieldArgs, 2);
                        }
                        else if (fieldType == "TEXT")
                        {
                            SetHashTableValues(xTextFld, ref textHashtable, fieldArgs, 3);
                        }
                        else if (fieldType == "FOT")
                        {
                            if (!SetDocHashTableValues(xTextFld, ref documentHashtable, fieldArgs))
                            {
                                footerDocFields.Add(hint);
                            }
                        }
                    }
                }
                // Writes the values of HUVUD and FOT fields that were not placed in a table cell.
                AddFieldsToHeadAndFoot(headerDocFields, headDnrs);
                AddFieldsToHeadAndFoot(footerDocFields, footDnrs);

                // Head values are replaced before foot values, and the null call runs last so it
                // removes only placeholders that neither table filled.
                FindAndReplaceNonFieldsInDocument(headDnrs);
                FindAndReplaceNonFieldsInDocument(footDnrs);
                FindAndReplaceNonFieldsInDocument(null);

                //Kolla om det finns tabeller
                if (textTables.Length == 0) return;
                //Kolla alla tabeller och lägg fälten i rätt celler
                for (int tableId = 0; tableId < textTables.Length; tableId++)
                {
                    // The item table is skipped here; its rows are rebuilt below.
                    if (tableId == ItemRowTableIdx) continue;
                    Any xCellRange = ((XTextTablesSupplier)xComponent).getTextTables().getByName(textTables[tableId]);
                    XTextTable tableInfo = (XTextTable)xCellRange.Value;

                    string[] cellNames = tableInfo.getCellNames();
                    foreach (string cellName in cellNames)
                    {
                        XCell cell = tableInfo.getCellByName(cellName);
                        if (documentHashtable.ContainsKey(cell))
                        {
                            string[] cellData = (string[])documentHashtable[cell];
                            string fieldType = cellData[1];
                            // The value number keys headDnrs or footDnrs as an int; int.Parse
                            // throws on a non-numeric number, and that exception leaves the
                            // method.
                            int dnr = int.Parse(cellData[2]);
                            string value = "";
                            if (fieldType.ToUpper() == "HUVUD")
                            {
                                var dnrValue = (CommonClass.dnrType)headDnrs[dnr];
                                if (dnrValue != null) value = dnrValue.value;
                            }
                            else if (fieldType.ToUpper() == "FOT")
                            {
                                var dnrValue = (CommonClass.dnrType)footDnrs[dnr];
                                if (dnrValue != null) value = dnrValue.value;
                            }
                            // A missing entry or an empty value leaves the existing content of the
                            // cell untouched.
                            if (value != "")
                                InsertIntoCell(value, cell);
                        }
                    }
                }
                //Stån rad
                if (ItemRowTableIdx != -1)
                {
                    // Example: a table with a header row, an ARTRAD template row and a TEXT
                    // template row (3 rows) and an artRowCount of 4 gets 4 new rows at index 1,
                    // giving 7. Removing the last row twice drops both template rows, leaving the
                    // header plus 4 item rows at indexes 1 to 4.
                    Any xCellRange = ((XTextTablesSupplier)xComponent).getTextTables().getByName(textTables[ItemRowTableIdx]);
                    XTextTable tableInfo = (XTextTable)xCellRange.Value;

                    //Radnamn (A4, D1, B2 etc)
                    string[] cellNames = tableInfo.getCellNames();

                    //Kolumner
                    int columns = tableInfo.getColumns().getCount();

                    //Lägg in nödvändigt antal rader i tabellen
                    tableInfo.getRows().insertByIndex(1, artRowCount);
                    //Ta bort rader i slutet som ej används (delete-all-key)
                    tableInfo.getRows().removeByIndex(tableInfo.getRows().getCount() - 1, 1);
                    // Each call removes whatever row is currently last, so the two calls drop the
                    // final two rows regardless of their content.
                    tableInfo.getRows().removeByIndex(tableInfo.getRows().getCount() - 1, 1);
                    //Fyll nu tabellerna i rätt celler(rad, kolumn)
                    for (int row = 1; row <= artRowCount; row++)
                    {
                        // Rows are looked up in artRows by their 1-based number, and a missing row
                        // throws and is skipped whole. A column with no ARTRAD field makes the
                        // unboxing of a null throw, and only that cell is skipped.
                        try
                        {
                            var rowInfo = (CommonClass.artRowType)artRows.artRows[row];
                            for (int column = 1; column <= columns; column++)
                            {
                                try
                                {
                                    int dnrNr = (int)artHashTable[column];
                                    var dnr = (CommonClass.dnrType)rowInfo.dnrs[dnrNr];
                                    // getCellByPosition takes a zero-based column and a row index
                                    // where 0 is the header, so item row 1 lands directly below
                                    // the header; image values go through InsertIntoCell.
                                    XCell cell = ((XCellRange)tableInfo).getCellByPosition(column - 1, row);
                                    InsertIntoCell(dnr.value, cell);
                                }
                                catch
                                {
                                }
                            }

                        }
                        catch
                        {
                        }
                    }
                    // Text rows are written into the same row positions as item rows, and always
                    // as plain strings, so a column mapped by both a TEXT and an ARTRAD field ends
                    // up holding the text value.
                    for (int row = 1; row <= artRowCount; row++)
                    {
                        try
                        {
                            var rowInfo = (CommonClass.textRowType)artRows.textRows[row];
                            for (int column = 1; column <= columns; column++)
                            {
                                try
                                {
                                    int dnrNr = (int)textHashtable[column];
                                    var dnr = (CommonClass.dnrType)rowInfo.dnrs[dnrNr];
                                    XCell cell = ((XCellRange)tableInfo).getCellByPosition(column - 1, row);
                                    ((XTextRange)cell).setString(dnr.value);
                                }
                                catch
                                {
                                }
                            }

                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// For each hint, the third '_'-separated part is read as the value number and looked up in
        /// dnrs. The fields are then enumerated afresh, and the first input field whose Hint
        /// matches exactly receives the value; for example, a hint split as A_B_12 uses dnrs[12].
        /// Any failure, such as a missing entry leaving dnr null, skips only that hint.
        /// </summary>
        private void AddFieldsToHeadAndFoot(ArrayList formFieldNames, Hashtable dnrs)
        {
            for (int i = 0; i < formFieldNames.Count; i++)
            {
                try
                {
                    string formFieldName = (string)formFieldNames[i];
                    char[] splitter = { '_' };
                    string[] fieldArgs = formFieldName.Split(splitter);
                    int dnrLabel = Convert.ToInt32(fieldArgs[2]);
                    var dnr = (CommonClass.dnrType)dnrs[dnrLabel];
                    string value = dnr.value;

                    xEnumTxtFields = xEnumTxtFieldsAccess.createEnumeration();
                    while (xEnumTxtFields.hasMoreElements())
                    {
                        Any xAns = xEnumTxtFields.nextElement();
                        XTextField xTextFld = (XTextField)xAns.Value;
                        string hint;
                        try
                        {
                            hint = (string)((XPropertySet)xTextFld).getPropertyValue("Hint").Value;
                        }
                        catch
                        {
                            continue;
                        }

                        if (hint == formFieldName)
                        {
                            XTextRange xTextRange = xTextFld.getAnchor();
                            // Image values are inserted at the anchor as a graphic, and the text
                            // of the anchor is then set to empty.
                            if (m_CommonClass.isImage(dnr.value))
                            {
                                InsertGraphicObjectIntoField(xTextRange, dnr.value);
                                xTextRange.setString("");
                            }
                            else
                            {
                                xTextRange.setString(value);
                            }
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds a graphic anchored as a character, registers the file in the bitmap table of the
        /// document and sizes it from the pixel dimensions of the image. Example: if mmPerPixelX
        /// were 0.25, a 200-pixel-wide image would get a width of 200 × 25 = 5000, i.e. 50 mm in
        /// UNO's hundredths of a millimetre; halves are rounded away from zero.
        /// </summary>
        private XTextContent GetGraphicObject(string imagePath)
        {
            XTextContent xTextContent = (XTextContent)((XMultiServiceFactory)xComponent).createInstance("com.sun.star.text.GraphicObject");
            XPropertySet xTextContentProps = (XPropertySet)xTextContent;
            xTextContentProps.setPropertyValue("AnchorType", new Any(typeof(TextContentAnchorType), TextContentAnchorType.AS_CHARACTER));

            string externalGraphicURL = LoadGraphicIntoDocument("file:///" + imagePath, new FileInfo(imagePath).Name);
            xTextContentProps.setPropertyValue("GraphicURL", new Any(externalGraphicURL));

            // The image is opened only to read its size and is disposed at once, which also
            // releases the lock the file stays under while the Image is alive.
            var bitmap = System.Drawing.Image.FromFile(imagePath);
            var height = Convert.ToInt32(Math.Round((bitmap.Height * mmPerPixelYt100), MidpointRounding.AwayFromZero));
            var width = Convert.ToInt32(Math.Round((bitmap.Width * mmPerPixelXt100), MidpointRounding.AwayFromZero));
            bitmap.Dispose();
            unoidl.com.sun.star.awt.Size size = new unoidl.com.sun.star.awt.Size(width, height);

            xTextContentProps.setPropertyValue("Size", new Any(typeof(unoidl.com.sun.star.awt.Size), size));

            return xTextContent;
        }

        /// <summary>
        /// gsBmpPath and fileName are joined by plain concatenation, so the folder path must end
        /// with a separator. When the file does not exist nothing is inserted, and because
        /// InsertIntoCell has already cleared it, the cell is left empty.
        /// </summary>
        private void InsertGraphicObjectIntoCell(XCell cell, string fileName)
        {
            string imagePath = m_CommonClass.programInputArgs.gsBmpPath + fileName;

            if (File.Exists(imagePath))
            {
                XText myTextCell = (XText)cell;
                XTextCursor xTextCursor2 = myTextCell.createTextCursor();
                XTextContent xTextContent2 = GetGraphicObject(imagePath);
                myTextCell.insertTextContent(xTextCursor2, xTextContent2, false);
            }
        }

        /// <summary>
        /// Values that CommonClass recognises as images replace the cell text with the picture; any
        /// other value is written as plain text over the old contents.
        /// </summary>
        private void InsertIntoCell(string value, XCell cell)
        {
            if (m_CommonClass.isImage(value))
            {
                ((XTextRange)cell).setString("");
                InsertGraphicObjectIntoCell(cell, value);
            }
            else
            {
                ((XTextRange)cell).setString(value);
            }
        }

        /// <summary>
        /// Moves the shared body cursor to the field anchor and inserts the image there through the
        /// body text object; a missing file inserts nothing. Exceptions are not caught here and end
        /// up in the per-hint catch of AddFieldsToHeadAndFoot.
        /// </summary>
        private void InsertGraphicObjectIntoField(XTextRange textRange, string fileName)
        {
            string imagePath = m_CommonClass.programInputArgs.gsBmpPath + fileName;

            if (File.Exists(imagePath))
            {
                xTextCursor.gotoRange(textRange, false);
                XTextContent xTextContent = GetGraphicObject(imagePath);
                xText.insertTextContent(xTextCursor, xTextContent, false);
            }
        }

        /// <summary>
        /// Finds a free name by appending __0, __1 and so on, so inserting logo.png twice yields
        /// entries logo.png__0 and logo.png__1. It then stores the external URL under that name and
        /// returns the value the table holds for it. The loop ends only through the return.
        /// </summary>
        private string LoadGraphicIntoDocument(string externalUrl, string fileName)
        {
            int i = -1;
            if (xNameContainer == null)
            {
                xNameContainer = (XNameContainer)((XMultiServiceFactory)xComponent).createInstance("com.sun.star.drawing.BitmapTable");
            }
            do
            {
                i++;
                string filename = fileName + "__" + i.ToString();
                if (!xNameContainer.hasByName(filename))
                {

                    xNameContainer.insertByName(filename, new Any(externalUrl));
                    return xNameContainer.getByName(filename).Value.ToString();
                }
            } while (true);
        }

        /// <summary>
        /// Walks every text field and returns true on the first whose Hint equals name exactly,
        /// with case counting; fields without a Hint are skipped. It uses its own enumeration, so
        /// xEnumTxtFields is not touched.
        /// </summary>
        public bool FormNameExists(string name)
        {
            XEnumeration textFieldEnum;
            XEnumerationAccess enumTextFieldsAccess = ((XTextFieldsSupplier)xComponent).getTextFields();
            textFieldEnum = enumTextFieldsAccess.createEnumeration();
            while (textFieldEnum.hasMoreElements())
            {
                Any xAns = textFieldEnum.nextElement();
                XTextField xTextFld = (XTextField)xAns.Value;
                string formFldName;
                try
                {
                    formFldName = (string)((XPropertySet)xTextFld).getPropertyValue("Hint").Value;
                }
                catch
                {
                    continue;
                }

                if (formFldName == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates an input field whose Content is a single space and whose Hint is name, and
        /// inserts it at the start of the view cursor. It goes into the cell's own text when the
        /// cursor is in a table, and otherwise into the body text. If the body insertion throws,
        /// the placeholder text that HeaderFooterFieldFormat builds from the value number of the
        /// name is written at that position instead, where FindAndReplaceNonFieldsInDocument can
        /// later replace it.
        /// </summary>
        public void AddInputFieldToDocument(string name)
        {
            try
            {
                XTextField xTextFld = (XTextField)((XMultiServiceFactory)xComponent).createInstance("com.sun.star.text.textfield.Input");
                XPropertySet xFldPropSet = (XPropertySet)xTextFld;
                xFldPropSet.setPropertyValue("Content", new Any(" "));
                //Sätt namn på field
                xFldPropSet.setPropertyValue("Hint", new Any(name));

                unoidl.com.sun.star.text.XTextRange xTextRange = xTextViewCursor.getStart();
                Any xCellRange = ((XPropertySet)xTextViewCursor).getPropertyValue("Cell");
                if (xCellRange.Value != null)
                {
                    XCell cell = (XCell)xCellRange.Value;
                    ((XText)cell).insertTextContent(xTextRange, (XTextContent)xTextFld, false);
                }
                else
                {
                    try
                    {
                        xTextDocument.getText().insertTextContent(xTextRange, (XTextContent)xTextFld, false);
                    }
                    catch
                    {
                        string[] fieldArgs = null;
                        m_CommonClass.DocumentFieldIsValidPyramidField(ref fieldArgs, name);
                        string txt = m_CommonClass.HeaderFooterFieldFormat(fieldArgs[2]);
                        xTextRange.setString(txt);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves the document, overwriting any existing file. Any extension containing .doc (.doc,
        /// .docx, .docm) selects the MS Word 97 filter, and .docx is rewritten to .doc, so
        /// report.docx is stored as report.doc. Other extensions are saved without a filter name,
        /// and a component that is not a text document is not saved and raises no error.
        /// </summary>
        public void SaveDocument(string docFileName)
        {
            try
            {
                string savefile = docFileName;
                FileInfo finfo = new FileInfo(savefile);
                bool asDoc = finfo.Extension.ToLower().Contains(".doc");
                if (finfo.Extension.ToLower() == ".docx") savefile = savefile.Replace(".docx", ".doc");

                XServiceInfo xServiceInfo = (XServiceInfo)xComponent;
                if (xServiceInfo.supportsService("com.sun.star.text.TextDocument"))
                {
                    // Overwrite is always the first property; FilterName is added as a second one
                    // only for .doc-like targets.
                    int nrOfFilters = asDoc ? 2 : 1;
                    PropertyValue[] fileProps = new PropertyValue[nrOfFilters];

                    bool doOverwrite = true;
                    fileProps[0] = new PropertyValue();
                    fileProps[0].Name = "Overwrite";
                    fileProps[0].Value = new Any(doOverwrite);

                    if (asDoc)
                    {
                        string fileType = "MS Word 97";
                        fileProps[1] = new PropertyValue();
                        fileProps[1].Name = "FilterName";
                        fileProps[1].Value = new Any(fileType);
                    }
                    string URL = ConvertToURL(savefile);
                    XStorable xStorable = (XStorable)xComponent;
                    xStorable.storeAsURL(URL, fileProps);
                }
            }
            catch
            {
                throw;
            }
        }

        private void DumpProperties(object obj)
        {
            XPropertySet s = (XPropertySet)obj;
            XPropertySetInfo i = s.getPropertySetInfo();
            Property[] p = i.getProperties();
            for (int x = 0; x < p.Length; x++)
            {
                var line = p[x].Name
                + " Type: "
                + p[x].Type
                + " Attr: "
                + p[x].Attributes;
                Debug.WriteLine(line);
            }
        }

    }
}
