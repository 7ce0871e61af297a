/*
 * Drives Word through late-bound COM automation to fill a document from a template with values
 * held by CommonClass, then show the result. OpenTemplate or LoadDocument starts Word, opens or
 * creates the document and caches it in fields; every later call works on that cached document, so
 * one of them must run first. AddFieldsToWrkTables is the main pass: it sorts the named form
 * fields by the kind of value they take, rewrites placeholder text in every story range and
 * header/footer shape, fills form fields and table cells, and expands the item-row table to one
 * row per data row. Smaller public calls insert fields, type text, save the document and check
 * format support.
 */
namespace PyXML2Word.MsOffice
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Every Word object is held as a plain object and reached through Type.InvokeMember, so
    /// property and method names are only checked at run time, when Word resolves them.
    /// </summary>
    public class Word
    {
        public const string WORD_CAPTION = "Microsoft Word";
        /// <summary>
        /// Process name passed to Process.GetProcessesByName, which takes the name without the .exe
        /// extension.
        /// </summary>
        public const string PROC_WORD = "winword";

        private object wordApplication;
        private object wordSelection;
        private object selRange;
        private object document;
        /// <summary>
        /// Holds the FormFields collection of the document; AddFieldsToWrkTables refreshes it
        /// before AddFieldsToHeadAndFoot looks fields up in it by name.
        /// </summary>
        private object formFields;    // this is lazy to get everytime
        /// <summary>
        /// Holds the Tables collection of the document, loaded by AddFieldsToWrkTables together
        /// with formTableCount; both table helpers index it from 1 to formTableCount.
        /// </summary>
        private object formTables;    // this is lazy to get everytime
        private string wordVersion = "?";
        /// <summary>
        /// Index of the table that holds the repeating item rows; -1 means no ARTRAD or TEXT field
        /// was found inside a table, which makes AddFieldsToWrkTables stop before expanding rows.
        /// </summary>
        private int ItemRowTableIdx = -1;
        private int formTableCount = 0;
        private int formFieldCount = 0;
        private CommonClass m_CommonClass;

        public Word(CommonClass commonClass)
        {
            m_CommonClass = commonClass;
        }
        /// <summary>
        /// Reads a property by name through late binding; any COM error comes back as an exception
        /// to the caller.
        /// </summary>
        private object GetWordProperty(string propertyName, object obj)
        {
            return obj.GetType().InvokeMember(
                propertyName,
                BindingFlags.GetProperty,
                null, obj, null);
        }

        /// <summary>
        /// Makes Word visible first and then brings it to the front; every successful path through
        /// AddFieldsToWrkTables ends here.
        /// </summary>
        private void ShowAndActivateApplication()
        {
            wordApplication.GetType().InvokeMember(
                    "Visible", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.SetProperty, null, wordApplication, new object[1] { true });
            wordApplication.GetType().InvokeMember(
                    "Activate", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, wordApplication, null);
        }

        /// <summary>
        /// Opens an existing file for editing rather than creating a new document from it, caches
        /// the active document and its form fields, shows Word and returns the document name.
        /// </summary>
        public string OpenTemplate(string filePath)
        {
            // Lists the winword processes just before and just after the automation object is
            // created and hands both lists to CommonClass.
            Process[] proc1 = Process.GetProcessesByName(PROC_WORD);
            wordApplication = Microsoft.VisualBasic.Interaction.CreateObject("Word.Application");
            Process[] proc2 = Process.GetProcessesByName(PROC_WORD);
            m_CommonClass.GetWordOrWriterProcess(proc1, proc2);

            object documents = GetWordProperty("Documents", wordApplication);
            documents.GetType().InvokeMember("Open",
                BindingFlags.InvokeMethod, null,
                documents, new object[1] { filePath });
            document = GetWordProperty("ActiveDocument", wordApplication);
            formFields = GetWordProperty("Formfields", document);
            string name = (string)GetWordProperty("Name", document);

            wordApplication.GetType().InvokeMember(
                    "Visible", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.SetProperty, null, wordApplication, new object[1]{true});
            wordApplication.GetType().InvokeMember(
                    "Activate", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, wordApplication, null);

            return name;
        }

        /// <summary>
        /// Creates a new document from the configured template, caches the document together with
        /// the current Selection and its Range, and returns the name Word gives the new document.
        /// WriteInWord depends on the cached Selection, so this must run first.
        /// </summary>
        public string LoadDocument()
        {
            Process[] proc1 = Process.GetProcessesByName(PROC_WORD);
            wordApplication = Microsoft.VisualBasic.Interaction.CreateObject("Word.Application");
            Process[] proc2 = Process.GetProcessesByName(PROC_WORD);
            m_CommonClass.GetWordOrWriterProcess(proc1, proc2);

            object documents = GetWordProperty("Documents", wordApplication);
            // Documents.Add receives the template path, false for NewTemplate, 0 for the document
            // type and true for Visible.
            documents.GetType().InvokeMember("Add",
                BindingFlags.InvokeMethod, null,
                documents, new object[4] { m_CommonClass.programInputArgs.gsWordTemplateName, false, (int)WordWdFormat.wdFormatDocument, true });
            document = GetWordProperty("ActiveDocument", wordApplication);

            string name = (string)GetWordProperty("Name", document);

            wordSelection = GetWordProperty("Selection", wordApplication);
            selRange = GetWordProperty("Range", wordSelection);

            return name;
        }

        /// <summary>
        /// Saves to the configured output path; every other SaveAs argument keeps Word's default,
        /// so the format follows Word's own rules for that call.
        /// </summary>
        public void SaveDocument()
        {
            document.GetType().InvokeMember("SaveAs",
                BindingFlags.InvokeMethod, null,
                document, new object[] { m_CommonClass.programInputArgs.gsWordDocFileName });
        }
        /// <summary>
        /// Reads the default value of the CurVer subkey under word.application in HKEY_CLASSES_ROOT
        /// into wordVersion. If the key is absent the value stays "?"; any error, including a
        /// missing CurVer subkey, is swallowed.
        /// </summary>
        private void GetMsWordVersion()
        {
            try
            {
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("word.application");
                if (rkey != null)
                {
                    Microsoft.Win32.RegistryKey curVer = rkey.OpenSubKey("CurVer");
                    rkey.Close();
                    wordVersion = (string)curVer.GetValue("");
                    curVer.Close();

                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Writes a value into a Word range. Values that CommonClass reports as images become an
        /// inline picture loaded from gsBmpPath + value, and anything else replaces the range text.
        /// The two paths are joined by plain string concatenation, so gsBmpPath must already end in
        /// a separator. If the image file does not exist, the range is left as it was.
        /// </summary>
        private void InsertIntoRange(string value, object Range)
        {
            object InlineShapes;

            if (m_CommonClass.isImage(value))
            {
                if (File.Exists(m_CommonClass.programInputArgs.gsBmpPath + value))
                {
                    InlineShapes = GetWordProperty("InlineShapes", Range);

                    // Clearing the text first means the picture takes the place of the range
                    // contents rather than being added beside the old text.
                    Range.GetType().InvokeMember("Text", BindingFlags.Public | BindingFlags.Instance |
                        BindingFlags.SetProperty, null, Range, new object[1] { "" });
                    InlineShapes.GetType().InvokeMember("AddPicture",
                        BindingFlags.InvokeMethod, null,
                        InlineShapes, new object[1] { m_CommonClass.programInputArgs.gsBmpPath + value });
                }
            }
            else
            {
                Range.GetType().InvokeMember("Text", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.SetProperty, null, Range, new object[1] { value });
            }
        }


        /// <summary>
        /// Fills the fields listed in formFieldNames, meaning the fields that SetDocHashTableValues
        /// could not place in a table cell. The name is split on '_' and the third part is read as
        /// the dnr key: for example, a field named A_HUVUD_12 looks up key 12 in dnrs. A field is
        /// skipped if its name has fewer parts, if that part is not numeric, if the key is missing
        /// so the value is null, or if Word rejects the write.
        /// </summary>
        private void AddFieldsToHeadAndFoot(ArrayList formFieldNames, Hashtable dnrs)
        {
            for (int j = 0; j < formFieldNames.Count; j++)
            {
                try
                {
                    string fieldName = (string)formFieldNames[j];
                    char[] ch = { '_' };
                    string[] fieldArgs = fieldName.Split(ch);

                    int dnr = Convert.ToInt32(fieldArgs[2]);
                    CommonClass.dnrType dnrVal = (CommonClass.dnrType)dnrs[dnr];

                    string value = dnrVal.value;
                    object formfieldO = formFields.GetType().InvokeMember("Item",
                        BindingFlags.InvokeMethod, null,
                        formFields, new object[1] { fieldName });
                    object Range = GetWordProperty("Range", formfieldO);
                    InsertIntoRange(value, Range);
                }
                catch
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Finds the first table cell, scanning table, row and column in that order, whose range
        /// contains the form field, and records it in fieldTable. It returns true as soon as it
        /// records a cell. It returns false when no cell holds the field or when any call throws.
        /// </summary>
        private bool SetDocHashTableValues(object FormField, ref Hashtable fieldTable, 
            string[] fieldArgs, bool orderLines)
        {
            try
            {
                object range = GetWordProperty("Range", FormField);

                for (int idx = 1; idx <= formTableCount; idx++)
                {

                    object formTable = formTables.GetType().InvokeMember("Item",
                                        BindingFlags.InvokeMethod, null,
                                        formTables, new object[1] { idx });

                    object FormRows = GetWordProperty("Rows", formTable);
                    int rows = (int)GetWordProperty("Count", FormRows);

                    for (int r = 1; r <= rows; r++)
                    {
                        object FormRow = FormRows.GetType().InvokeMember("Item",
                            BindingFlags.InvokeMethod, null,
                            FormRows, new object[1] { r });

                        object FormCells = GetWordProperty("Cells", FormRow);
                        int cells = (int)GetWordProperty("Count", FormCells);

                        for (int c = 1; c <= cells; c++)
                        {
                            object FormCell = FormCells.GetType().InvokeMember("Item",
                                BindingFlags.InvokeMethod, null,
                                FormCells, new object[1] { c });
                            object cellRange = GetWordProperty("Range", FormCell);
                            object InRange = range.GetType().InvokeMember("InRange",
                                BindingFlags.InvokeMethod, null, range, new object[1] { cellRange });

                            if (Convert.ToBoolean(InRange))
                            {
                                if (orderLines)
                                {
                                    // In item-row mode the key is the column number and the value
                                    // is the dnr, so the table later maps a column to its data.
                                    // Hashtable.Add throws on a second field in the same column;
                                    // that exception is caught, and the method returns false.
                                    fieldTable.Add(c, Convert.ToInt32(fieldArgs[2]));

                                    // Each ARTRAD or TEXT field found in a table overwrites this
                                    // index, so the item-row table is the table of the last such
                                    // field.
                                    ItemRowTableIdx = idx;
                                }
                                else
                                {
                                    // Header and footer mode keys the cell as "table,row,column",
                                    // for example "2,3,1", which is the same string
                                    // AddFieldsToFormTables builds when it walks the cells.
                                    string tableIdx = idx + "," + r + "," + c;
                                    fieldTable.Add(tableIdx, fieldArgs);
                                }

                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
                //ignore
            }

            return false;
        }

        /// <summary>
        /// Walks every cell of every table except the item-row table and fills the cells recorded
        /// in hashTable by SetDocHashTableValues. The value comes from headDnrs or footDnrs,
        /// depending on the field type.
        /// </summary>
        private void AddFieldsToFormTables(Hashtable hashTable)
        {
            if (formTableCount == 0)
                return;

            for (int tableIdx = 1; tableIdx <= formTableCount; tableIdx++)
            {
                // Skips the item-row table, because AddFieldsToWrkTables rebuilds and fills it
                // later.
                if (tableIdx == ItemRowTableIdx)
                    continue;

                object formTable = formTables.GetType().InvokeMember("Item",
                                    BindingFlags.InvokeMethod, null,
                                    formTables, new object[1] { tableIdx });

                object FormRows = GetWordProperty("Rows", formTable);
                int rows = (int)GetWordProperty("Count", FormRows);

                for (int r = 1; r <= rows; r++)
                {
                    object FormRow = FormRows.GetType().InvokeMember("Item",
                        BindingFlags.InvokeMethod, null,
                        FormRows, new object[1] { r });

                    object FormCells = GetWordProperty("Cells", FormRow);
                    int cells = (int)GetWordProperty("Count", FormCells);

                    for (int c = 1; c <= cells; c++)
                    {
                        object FormCell = FormCells.GetType().InvokeMember("Item",
                            BindingFlags.InvokeMethod, null,
                            FormCells, new object[1] { c });
                        object cellRange = GetWordProperty("Range", FormCell);

                        string cellKey = tableIdx + "," + r + "," + c;

                        if (hashTable.ContainsKey(cellKey))
                        {
                            string[] fieldArgs = (string[])hashTable[cellKey];
                            string dnrType = fieldArgs[1];
                            int dnr = int.Parse(fieldArgs[2]);
                            string value = "";

                            // The comparison ignores case here, while the sorting in
                            // AddFieldsToWrkTables checks case exactly.
                            if (dnrType.ToUpper() == "HUVUD")
                            {
                                CommonClass.dnrType dnrVal = (CommonClass.dnrType)m_CommonClass.headDnrs[dnr];
                                // A missing key reads back as null from the Hashtable, so the
                                // value stays empty and the cell keeps its current contents.
                                if(dnrVal != null)
                                    value = dnrVal.value;
                            }
                            else if (dnrType.ToUpper() == "FOT")
                            {
                                CommonClass.dnrType dnrVal = (CommonClass.dnrType)m_CommonClass.footDnrs[dnr];
                                if (dnrVal != null)
                                    value = dnrVal.value;
                            }
                            if (value != "")
                            {
                                InsertIntoRange(value, cellRange);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full fill of the document. It sorts the valid form fields by type, runs three
        /// text-replacement passes over the stories, fills header and footer form fields and table
        /// cells, then expands and fills the item-row table. Word is shown at each exit that is
        /// reached; every return value is true.
        /// </summary>
        public bool AddFieldsToWrkTables()
        {
            ArrayList headDnrNotListed = new ArrayList();
            ArrayList footDnrNotListed = new ArrayList();
            Hashtable rowHashItems = new Hashtable();
            Hashtable artRowHashTable = new Hashtable();
            Hashtable FooterHeader = new Hashtable();

            // The collections and counts are refreshed here, so edits made through the other
            // public calls are seen, and so the table helpers work on the current table count.
            formFields = GetWordProperty("Formfields", document);
            formFieldCount = (int)GetWordProperty("Count", formFields);
            formTables = GetWordProperty("Tables", document);
            formTableCount = (int)GetWordProperty("Count", formTables);

            for (int idx = 1; idx <= formFieldCount; idx ++)
            {
                // Lets the rest of the application process its events between the COM calls while
                // the loop over form fields runs.
                m_CommonClass.DoEvents();
                object formfieldO = formFields.GetType().InvokeMember("Item",
                    BindingFlags.InvokeMethod, null,
                    formFields, new object[1] { idx });

                string fieldName = (string)GetWordProperty("Name", formfieldO);
                string[] fieldArgs = null;

                // Fields that CommonClass does not accept are skipped. For accepted fields,
                // fieldArgs[1] holds the type and fieldArgs[2] holds the dnr.
                if (!m_CommonClass.DocumentFieldIsValidPyramidField(ref fieldArgs, fieldName))
                    continue;

                string dnrType = fieldArgs[1];

                // HUVUD and FOT fields go to table cells when they sit in one and to the
                // not-listed lists otherwise. ARTRAD and TEXT fields record column mappings and
                // are only looked for when the document has tables.
                if (dnrType == "HUVUD")
                {
                    if (!SetDocHashTableValues(formfieldO, ref FooterHeader, fieldArgs, false))
                        headDnrNotListed.Add(fieldName);
                }
                else if (dnrType == "ARTRAD" && formTableCount > 0)
                    SetDocHashTableValues(formfieldO, ref artRowHashTable, fieldArgs, true);
                else if (dnrType == "TEXT" && formTableCount > 0)
                    SetDocHashTableValues(formfieldO, ref rowHashItems, fieldArgs, true);
                else if (dnrType == "FOT")
                {
                    if (!SetDocHashTableValues(formfieldO, ref FooterHeader, fieldArgs, false))
                        footDnrNotListed.Add(fieldName);
                }
            }

            // The same enumerator serves all three passes, because each pass calls Reset first.
            // The passes replace the head values, then the foot values, and the null pass last
            // removes any placeholders still left.
            IEnumerator enumDocStoryRanges = GetStoryRanges();
            SearchAndReplaceTextInDocumentStories(m_CommonClass.headDnrs, enumDocStoryRanges);
            SearchAndReplaceTextInDocumentStories(m_CommonClass.footDnrs, enumDocStoryRanges);
            SearchAndReplaceTextInDocumentStories(null, enumDocStoryRanges);

            AddFieldsToHeadAndFoot(headDnrNotListed, m_CommonClass.headDnrs);
            AddFieldsToHeadAndFoot(footDnrNotListed, m_CommonClass.footDnrs);

            if (formTableCount == 0)
            {
                ShowAndActivateApplication();
                return true;
            }

            AddFieldsToFormTables(FooterHeader);

            if (ItemRowTableIdx == -1)
            {
                ShowAndActivateApplication();
                return true;
            }

            object artRowTable = formTables.GetType().InvokeMember("Item",
                BindingFlags.InvokeMethod, null,
                formTables, new object[1] { ItemRowTableIdx });

            object artRows = GetWordProperty("Rows", artRowTable);
            object itemCols = GetWordProperty("Columns", artRowTable);
            int cols = (int)GetWordProperty("Count", itemCols);

            // Appends one row for each data row; Type.Missing lets Word add each row at the end of
            // the table.
            for (int idx = 0; idx < m_CommonClass.artRowCount; idx++)
            {
                artRows.GetType().InvokeMember("Add", BindingFlags.Public | BindingFlags.Instance |
                     BindingFlags.InvokeMethod, null, artRows, new object[1] { System.Type.Missing });
            }

            // Each pass deletes whatever row is row 2 at that moment, so the two rows that
            // followed row 1 are removed. For example, a 3-row table with artRowCount 5 grows to 8
            // rows and ends at 6 rows: row 1 plus the 5 new rows. Data row r is then written to
            // table row r + 1.
            for (int r = 1; r <= 2; r++)
            {
                object DelRow = artRows.GetType().InvokeMember("Item", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, artRows, new object[1] { 2 });
                DelRow.GetType().InvokeMember("Delete", BindingFlags.Public | BindingFlags.Instance |
                  BindingFlags.InvokeMethod, null, DelRow, null);
            }

            for (int r = 1; r <= m_CommonClass.artRowCount; r++)
            {
                try
                {
                    // The data rows are looked up with keys that start at 1. A missing row or a
                    // failing cell is skipped by the surrounding try blocks, so the other cells
                    // are still filled.
                    CommonClass.artRowType artRow = (CommonClass.artRowType)m_CommonClass.myRows.artRows[r];

                    for (int c = 1; c <= cols; c++)
                    {
                        try
                        {
                            // Only the columns that have a recorded ARTRAD field get a value. In
                            // other columns the cast of the missing entry throws, and that throw
                            // is caught.
                            int dnr = (int)artRowHashTable[c];
                            CommonClass.dnrType dnrVal = (CommonClass.dnrType)artRow.dnrs[dnr];
                            string artRowValue = dnrVal.value;

                            object artRowCell = artRowTable.GetType().InvokeMember("Cell", BindingFlags.Public | BindingFlags.Instance |
                             BindingFlags.InvokeMethod, null, artRowTable, new object[2] { r + 1, c });
                            object range = GetWordProperty("Range", artRowCell);
                            InsertIntoRange(artRowValue, range);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                    //ignore
                }
            }

            // Text rows are written into the same row and column grid as the item rows and use the
            // same artRowCount bound. They set plain Text without the image handling of
            // InsertIntoRange, and they replace whatever an item row put into that cell.
            for (int r = 1; r <= m_CommonClass.artRowCount; r++)
            {
                try
                {
                    CommonClass.textRowType textRow = (CommonClass.textRowType)m_CommonClass.myRows.textRows[r];

                    for (int c = 1; c <= cols; c++)
                    {
                        try
                        {
                            int dnr = (int)rowHashItems[c];
                            CommonClass.dnrType dnrVal = (CommonClass.dnrType)textRow.dnrs[dnr];
                            string textRowValue = dnrVal.value;

                            object artRowCell = artRowTable.GetType().InvokeMember("Cell", BindingFlags.Public | BindingFlags.Instance |
                             BindingFlags.InvokeMethod, null, artRowTable, new object[2] { r + 1, c });
                            object range = GetWordProperty("Range", artRowCell);
                            range.GetType().InvokeMember("Text", BindingFlags.Public | BindingFlags.Instance |
                              BindingFlags.SetProperty, null, range, new object[1] { textRowValue });
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                    //ignore
                }
            }
            ShowAndActivateApplication();
            return true;
        }

        /// <summary>
        /// Asks Word whether the range lies in a header or footer by passing 28 to
        /// Range.Information and casting the result to bool.
        /// </summary>
        private bool InHeaderFooter(object selRange)
        {
            return (bool)selRange.GetType().InvokeMember(
                    "Information", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.GetProperty, null, selRange, new object[1] { WordWdInformation.wdInHeaderFooter });
        }

        /// <summary>
        /// Replaces placeholders in a range using its Find object. With dnrs set, it replaces the
        /// formatted placeholder of each entry with that entry's value. With dnrs null, it asks
        /// CommonClass for any placeholder still present and removes every copy of it. The null
        /// loop ends when the range text is empty or no match is found.
        /// </summary>
        private void FindAndReplaceInRange(Hashtable dnrs, object find, object range)
        {
            string currentValue;
            string includingDnr;

            if (dnrs == null)
            {
                // all dnrs
                while(true)
                {
                    string Text = (string)GetWordProperty("Text", range);
                    if (string.IsNullOrEmpty(Text))
                    {
                        break;
                    }
                    if (!m_CommonClass.GetMatchForAnyDnrInHeaderFooter(Text, out currentValue))
                    {
                        break;
                    }
                    // Each pass clears every copy of the matched text at once; the range text is
                    // then read again to look for the next placeholder.
                    FindAndReplaceAll(find, currentValue, "");
                }
            }
            else
            {
                // one dnr at a time
                ICollection valueColl = dnrs.Values;
                IEnumerator e = valueColl.GetEnumerator();
                while (e.MoveNext())
                {
                    CommonClass.dnrType dnrVal = (CommonClass.dnrType)e.Current;
                    string replaceWithValue = dnrVal.value;

                    // Builds the placeholder text from the dnr number through CommonClass.
                    // AddInputFieldToDocument types that same format, so this replacement finds
                    // the text typed there.
                    includingDnr = m_CommonClass.HeaderFooterFieldFormat(dnrVal.dnr.ToString());

                    FindAndReplaceAll(find, includingDnr, replaceWithValue);
                }
            }
        }

        /// <summary>
        /// Switches the active pane to the header or footer view given by section, which is a
        /// seek-view value, and runs the replacement on that header or footer range. It then
        /// returns the view to the main document. If Word rejects that view, for example because
        /// the header or footer kind does not exist, the method returns without changes.
        /// </summary>
        private void AddFieldsToWordHeaderOrWordFooter(Hashtable dnrs, int section)
        {
            object activeWindow = GetWordProperty("ActiveWindow", document);
            object activePane = GetWordProperty("ActivePane", activeWindow);
            object view = GetWordProperty("View", activePane);
            try
            {
                view.GetType().InvokeMember("SeekView",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                    null, view, new object[1] { section });
            }
            catch
            {
                return;
            }

            object selection = GetWordProperty("Selection", activeWindow);
            object ownHeader = GetWordProperty("HeaderFooter", selection);
            object storyRange = GetWordProperty("Range", ownHeader);
            bool onHeader = InHeaderFooter(storyRange);
            object find = GetWordProperty("Find", selection);

            FindAndReplaceInRange(dnrs, find, storyRange);

            view.GetType().InvokeMember("SeekView",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                null, view, new object[1] { (int)WordWdSeekView.wdSeekMainDocument });
        }

        /// <summary>
        /// Word seek-view constants, passed to the late-bound View.SeekView as plain numbers.
        /// </summary>
        enum WordWdSeekView
        {
            wdSeekMainDocument = 0x0,
            wdSeekCurrentPageHeader = 9,
            wdSeekCurrentPageFooter = 10,
            wdSeekEvenPagesHeader = 0x3,
            wdSeekEvenPagesFooter = 0x6,
            wdSeekFirstPageHeader = 0x2,
            wdSeekFirstPageFooter = 0x5,
            wdSeekPrimaryHeader = 0x1,
            wdSeekPrimaryFooter = 0x4,
            wdSeekFootnotes = 0x7
        }

        /// <summary>
        /// Word constants for Find.Wrap, for the Replace argument of Find.Execute, for
        /// Range.Information, for the DocumentType argument of Documents.Add and for
        /// FormFields.Add, given only for the values this class uses.
        /// </summary>
        enum WordWdFindWrap
        {
            wdFindContinue = 0x1
        }
        enum WordWdReplace
        {
            wdReplaceAll = 0x2
        }
        enum WordWdInformation
        {
            wdInHeaderFooter = 28
        }
        enum WordWdFormat
        {
            wdFormatDocument = 0
        }
        enum WordWdFieldTypes
        {
            wdFieldFormTextInput = 70
        }

        /// <summary>
        /// Reads the range and story type of the first header in the first section; GetStoryRanges
        /// makes this call before it reads the StoryRanges collection.
        /// </summary>
        private void MakeHFvalid()
        {
            object sections = GetWordProperty("Sections", document);
            int iSections = (int)GetWordProperty("Count", sections);

            object section = sections.GetType().InvokeMember("Item",
            BindingFlags.InvokeMethod, null, sections, new object[1] { 1 });
            object headers = GetWordProperty("Headers", section);
            object header = headers.GetType().InvokeMember("Item",
            BindingFlags.InvokeMethod, null, headers, new object[1] { 1 });
            object storyRange = GetWordProperty("Range", header);
            int storyType = (int)GetWordProperty("StoryType", storyRange);

        }

        /// <summary>
        /// Word story-type constants; the header and footer values decide which stories get their
        /// shapes searched.
        /// </summary>
        enum WdStoryType
        {
            wdCommentsStory = 4,
            wdEndnotesStory = 3,
            wdEvenPagesFooterStory = 8,
            wdEvenPagesHeaderStory = 6,
            wdFirstPageFooterStory = 11,
            wdFirstPageHeaderStory = 10,
            wdFootnotesStory = 2,
            wdMainTextStory = 1,
            wdPrimaryFooterStory = 9,
            wdPrimaryHeaderStory = 7,
            wdTextFrameStory = 5,
        }
        /// <summary>
        /// Returns an enumerator over the first range of each story type, or null when there are
        /// none. The callers reuse the enumerator by resetting it, and they treat null as nothing
        /// to search.
        /// </summary>
        private IEnumerator GetStoryRanges()
        {
            MakeHFvalid();
            object doc = GetWordProperty("StoryRanges", document);
            int count = (int)GetWordProperty("Count", doc);
            if (count == 0)
                return null;

            IEnumerator rangeEnum = (IEnumerator)doc.GetType().InvokeMember(
                "GetEnumerator", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, doc, null);

            return rangeEnum;
        }

        /// <summary>
        /// Runs the replacement inside the text frames of the shapes attached to a range, but only
        /// when that range is a header or footer story; other stories are ignored. A shape without
        /// text (HasText 0) is skipped. A failure is swallowed, and no other story type can match
        /// after it.
        /// </summary>
        private void SearchAndReplaceTextInDocumentShapes(Hashtable dnrs, object currStoryRange)
        {
            /* shapes can have their own StoryRanges */
            int currStoryType = (int)GetWordProperty("StoryType", currStoryRange);
            int[] storyTypes = { (int)WdStoryType.wdPrimaryHeaderStory , (int)WdStoryType.wdFirstPageHeaderStory , (int)WdStoryType.wdEvenPagesHeaderStory, (int)WdStoryType.wdPrimaryFooterStory , (int)WdStoryType.wdFirstPageFooterStory , (int)WdStoryType.wdEvenPagesFooterStory  };
            foreach (int storyType in storyTypes)
            {
                if (storyType != currStoryType)
                    continue;

                try
                {

                    object ShapeRange = GetWordProperty("ShapeRange", currStoryRange);
                    int Shapes = (int)GetWordProperty("Count", ShapeRange);

                    if (Shapes > 0)
                    {
                        for (int sIdx = 1; sIdx <= Shapes; sIdx++)
                        {
                            object shape = ShapeRange.GetType().InvokeMember("Item",
                                BindingFlags.InvokeMethod, null,
                                ShapeRange, new object[1] { sIdx });

                            object TextFrame = GetWordProperty("TextFrame", shape);
                            int hasText = (int)GetWordProperty("HasText", TextFrame);
                            if (hasText != 0)
                            {
                                object TextRange = GetWordProperty("TextRange", TextFrame);

                                object find = GetWordProperty("Find", TextRange);
                                FindAndReplaceInRange(dnrs, find, TextRange);
                            }
                        }
                    }
                    // The current story matched one type, so no later entry in the list can match;
                    // the loop stops here.
                    break;
                }
                catch
                {
                    // ignore
                }
            }
        }


        /// <summary>
        /// Runs one replacement pass over every story. For each story type, the NextStoryRange
        /// chain is followed, so linked ranges of the same type, such as the headers of later
        /// sections, are also reached. The chain for a type ends when Word returns null.
        /// </summary>
        private void SearchAndReplaceTextInDocumentStories(Hashtable dnrs, IEnumerator enumDocStoryRanges)
        {
            if (enumDocStoryRanges == null)
                return;

            enumDocStoryRanges.Reset();
            while (enumDocStoryRanges.MoveNext())
            {
                object currStoryRange = enumDocStoryRanges.Current;
                while (true)
                {
                    m_CommonClass.DoEvents();

                    object find = GetWordProperty("Find", currStoryRange);
                    FindAndReplaceInRange(dnrs, find, currStoryRange);

                    // there can be shapes in headers, e.g.
                    SearchAndReplaceTextInDocumentShapes(dnrs, currStoryRange);

                    currStoryRange = GetWordProperty("NextStoryRange", currStoryRange);

                    if(currStoryRange == null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up Find for a plain replace-all that ignores case and then runs it. ClearFormatting
        /// removes any format criteria left from earlier use of the same Find object, so the search
        /// is not limited by them.
        /// </summary>
        private void FindAndReplaceAll(object find, string findStr, string replaceWithStr)
        {
            find.GetType().InvokeMember("ClearFormatting", BindingFlags.Public | BindingFlags.Instance |
                  BindingFlags.InvokeMethod, null, find, null);
            find.GetType().InvokeMember("Text", BindingFlags.Public | BindingFlags.Instance |
                  BindingFlags.SetProperty, null, find, new object[1] { findStr });

            object replacement = GetWordProperty("Replacement", find);
            replacement.GetType().InvokeMember("Text", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.SetProperty, null, replacement, new object[1] { replaceWithStr });

            find.GetType().InvokeMember("MatchCase", BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.SetProperty, null, find, new object[1] { false });
            find.GetType().InvokeMember("Wrap", BindingFlags.Public | BindingFlags.Instance |
                  BindingFlags.SetProperty, null, find, new object[1] { WordWdFindWrap.wdFindContinue });

            // Find.Execute takes its arguments by position: the first ten stay Type.Missing, so
            // the Text, Replacement and option settings above apply. The eleventh is Replace, set
            // to replace every match.
            find.GetType().InvokeMember("Execute", BindingFlags.Public | BindingFlags.Instance |
                  BindingFlags.InvokeMethod, null, find, new object[11] { Type.Missing, Type.Missing, Type.Missing,
                                                                          Type.Missing, Type.Missing, Type.Missing,
                                                                          Type.Missing, Type.Missing, Type.Missing,
                                                                          Type.Missing, WordWdReplace.wdReplaceAll });

        }

        /// <summary>
        /// Returns true if any form field has exactly this name, with case counted; it scans all
        /// fields, even after a match is found.
        /// </summary>
        public bool FormNameExists(string sName)
        {
            object formfields = GetWordProperty("Formfields", document);
            int count = (int)GetWordProperty("Count", formfields);
            bool retval = false;

            for (int idx = 1; idx <= count; idx ++)
            {
                object formfieldO = formfields.GetType().InvokeMember("Item",
                    BindingFlags.InvokeMethod, null,
                    formfields, new object[1] { idx });

                string name = (string)GetWordProperty("Name", formfieldO);
                if (sName == name)
                    retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Inserts a field at the current selection. Inside a header or footer it types the
        /// placeholder text that the replacement passes look for. Elsewhere it adds a text-input
        /// form field at the selection and gives it the requested name, so the field-name split in
        /// AddFieldsToWrkTables applies to it.
        /// </summary>
        public void AddInputFieldToDocument(string sFieldName)
        {
            object selection = GetWordProperty("Selection", wordApplication);
            object selRange = GetWordProperty("Range", selection);

            bool inHeaderFooter = InHeaderFooter(selRange);

            if(inHeaderFooter)
            {
                string[] fieldArgs = null;
                m_CommonClass.DocumentFieldIsValidPyramidField(ref fieldArgs, sFieldName);

                // fieldArgs[2], filled by the validation call, is the dnr that goes into the typed
                // placeholder.
                string text = m_CommonClass.HeaderFooterFieldFormat(fieldArgs[2]);
                selection.GetType().InvokeMember("TypeText",
                    BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, selection, new object[1] { text });
            }
            else
            {
                object formfields = GetWordProperty("Formfields", document);

                object textfieldO = formfields.GetType().InvokeMember("Add",
                    BindingFlags.Public | BindingFlags.Instance |
                    BindingFlags.InvokeMethod, null, formfields,
                    new object[2] { selRange, (int)WordWdFieldTypes.wdFieldFormTextInput }
                    );

                textfieldO.GetType().InvokeMember("Name",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                    null, textfieldO, new object[1] { sFieldName });
            }
        }

        /// <summary>
        /// Reads the current Selection again into wordSelection before deleting it, so a later
        /// WriteInWord types at that refreshed selection.
        /// </summary>
        public void DeleteSelection()
        {
            wordSelection = GetWordProperty("Selection", wordApplication);

            wordSelection.GetType().InvokeMember(
                "Delete", BindingFlags.InvokeMethod, null,
                wordSelection, new object[2] { System.Type.Missing, System.Type.Missing });
        }

        /// <summary>
        /// Types at the Selection cached by LoadDocument or DeleteSelection, not at a selection
        /// read fresh from Word.
        /// </summary>
        public void WriteInWord(string sText)
        {
            wordSelection.GetType().InvokeMember(
                "TypeText", BindingFlags.InvokeMethod, null,
                wordSelection, new object[1] { sText });
        }

        /// <summary>
        /// Checks for ODF support only when the template ends in .ott, or when the output ends in
        /// .odt and the template is not being edited. The extension check ignores case. In those
        /// cases a fixed class-ID key must exist under HKEY_LOCAL_MACHINE; without it an error box
        /// is shown and false is returned. Every other format returns true without a check.
        /// </summary>
        public bool WindowsODFpluginIsInstalled()
        {
            FileInfo fiTemplate = new FileInfo(m_CommonClass.programInputArgs.gsWordTemplateName);
            FileInfo fiSaveTo = new FileInfo(m_CommonClass.programInputArgs.gsWordDocFileName);

            if (fiTemplate.Extension.ToLower() == ".ott" || (!m_CommonClass.programInputArgs.gbEditTemplate && fiSaveTo.Extension.ToLower() == ".odt"))
            {
                string clsidKey = "SOFTWARE\\Classes\\CLSID\\{D9BB9D1D-BFA9-4357-9F11-9A2E9061F06E}";
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(clsidKey);
                if (rkey == null)
                {
                    m_CommonClass.ShowErrorBox("För att kunna öppna/skriva ODF Textdokument behöver du installera\n'Sun ODF Plugin for Microsoft Office'.\nLadda ner från http://www.sun.com/software/star/odf_plugin/index.jsp .");
                    return false;
                }
                rkey.Close();
            }
            return true;
        }
    }
}
