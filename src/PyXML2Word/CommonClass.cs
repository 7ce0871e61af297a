/*
 * Drives one run of a tool that either fills a Word or OpenOffice/LibreOffice Writer template with
 * data from an XML file or opens the template for editing. DoInitialStuffAndThenContinue must run
 * first: it reads the ini flags, parses the arguments into programInputArgs and measures
 * millimetres per screen pixel. StartUpSession then creates the editor wrapper chosen by
 * gbOpenOffice and takes either the edit path (OpenTemplate, find its window, run FormMain) or the
 * merge path (CopyXML2Word, then an optional save). LoadXMLFromFile leaves its results in the
 * public fields headDnrs, footDnrs and myRows for later steps. Errors are shown as message boxes,
 * and ShowExceptionBox can also end the Writer process recorded at start-up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.InteropServices;
using PyXML2Word.MsOffice;
using PyXML2Word.OpenOffice;
using System.Drawing;

namespace PyXML2Word
{
	/// <summary>
	/// Holds the run's settings and the parsed XML data, and routes each operation to whichever of
	/// m_Word or m_OpenOffice is active; both wrappers receive this instance in their constructors.
	/// </summary>
	public class CommonClass
	{
		/// <summary>
		/// Start-up settings, filled by GetInputParameters either from positional command-line
		/// arguments or from the startup section of the ini file; only the template and XML paths
		/// are required, and the rest may stay null or false.
		/// </summary>
		public struct ProgramInputArgs
		{
			public string gsXMLFileName;
			public string gsWordTemplateName;
			public string gsWordDocFileName;
			public string gsBmpPath;
			public bool gbEditTemplate;
			public bool gbOpenOffice;
		};

		/// <summary>
		/// One data field: dnr is its number and hashtable key, id links a sectiontype entry to the
		/// elements inside a section, name is the text of the sectiontype entry and value is the
		/// text read from the section.
		/// </summary>
		public class dnrType
		{
			public string id;
			public int dnr;
			public string name;
			public string value;

			public dnrType()
			{
			}
		}

		/// <summary>
		/// One article row; dnrs maps each dnr to this row's own dnrType copied from the ARTRAD
		/// descriptors, so values set here don't touch the descriptors or other rows.
		/// </summary>
		public class artRowType
		{
			public int rowNr;
			public Hashtable dnrs;

			public artRowType()
			{
				dnrs = new Hashtable();
			}
		}

		/// <summary>
		/// Same layout as artRowType, for TEXT sections, with fields copied from textRowDescr.
		/// </summary>
		public class textRowType
		{
			public int rowNr;
			public Hashtable dnrs;

			public textRowType()
			{
				dnrs = new Hashtable();
			}
		}

		/// <summary>
		/// Field descriptors and rows read from the XML; both row tables are keyed by rowNr, which
		/// comes from one shared counter, so an article row and a text row never share a key.
		/// </summary>
		public class artRowsType
		{
			public Hashtable artRowDescr;		// hämtas endast för första rad
			public Hashtable artRows;		

			public Hashtable textRowDescr;		// hämtas endast för första textrad
			public Hashtable textRows;

			public artRowsType()
			{
				artRowDescr = new Hashtable();
				artRows = new Hashtable();

				textRowDescr = new Hashtable();
				textRows = new Hashtable();
			}
		}

		private FormProgressBar formProgressBar = new FormProgressBar();

		public const string HKLM = "HKLM";
		public const string HKCU = "HKCU";
		public const string HKCR = "HKCR";
		public const string COMPANY_CAPTION = "Pyramid";

		public ProgramInputArgs programInputArgs;
		public artRowsType myRows;
		public Hashtable headDnrs = new Hashtable();				// key = int, value = dnrType
		public Hashtable footDnrs = new Hashtable();				// key = int, value = dnrType
		/// <summary>
		/// Counts ARTRAD and TEXT sections together; e.g. the sections ARTRAD, TEXT, ARTRAD give
		/// artRows keys 1 and 3 and textRows key 2.
		/// </summary>
		public int artRowCount;

		public const string fldNameL = "[D";
		public const string fldNameR = "]";
		public const string dnrRegexBasePattern = "[0-9]{3,5}";
		/// <summary>
		/// Same shape as fldNameL + dnrRegexBasePattern + fldNameR, with the brackets escaped, so
		/// it matches e.g. [D1050].
		/// </summary>
		public const string dnrRegexPattern = @"\[D[0-9]{3,5}\]";

		public const string SECTION_HUVUD = "HUVUD";
		public const string SECTION_ARTRAD = "ARTRAD";
		public const string SECTION_TEXT = "TEXT";
		public const string SECTION_FOT = "FOT";

		/// <summary>
		/// Millimetres per screen pixel, set by CalculatePixelSizeInMm during start-up.
		/// </summary>
		public static double mmPerPixelX;
		public static double mmPerPixelY;

		private OpenOfficeWriter m_OpenOffice = null;
		private Word m_Word = null;

        /// <summary>
        /// Ends with a backslash so the ini and log file names can be appended directly.
        /// </summary>
        public static string appPath = Application.StartupPath + "\\";
        public static bool doLog = false;
        private static string inParsFriendlyString = "";
        private static bool standalone = false;

		/// <summary>
		/// Set only in GetWordOrWriterProcess, which StartUpSession calls on the Writer path after
		/// comparing process lists from before and after start-up.
		/// </summary>
		private static Process WordOrWriterProcess = null;

		/// <summary>
		/// These are static because EnumWindowCallBack is a static callback: OpenTemplate sets the
		/// base name and captions, the callback stores the matched window title, and FindWindow
		/// reuses that title later.
		/// </summary>
		private static string foundWindowCaption;
		private static string sDocBaseName;
		private static string lookupCaption;
		private static string lookupCaption2;

		public PyXML2Word.OpenOffice.OpenOfficeWriter GetOpenOffice
		{
			get { return m_OpenOffice; }
		}

		public PyXML2Word.MsOffice.Word GetMsWord
		{
			get { return m_Word; }
		}

		/// <summary>
		/// Loads the XML, opens the template in the active editor, then searches the top-level
		/// windows for one whose title holds an editor caption and the template's base name;
		/// returns false after a message box when any step fails.
		/// </summary>
		private bool OpenTemplate()
		{
			try
			{
				if (!LoadXMLFromFile())
				{
					return false;
				}

				if (!programInputArgs.gbOpenOffice)
				{
					sDocBaseName = m_Word.OpenTemplate(programInputArgs.gsWordTemplateName);
					// Cuts the name at the first dot, so pyoffew1.dot becomes pyoffew1 and
					// offert.v2.dot becomes offert; a name that starts with a dot stays whole
					// because p must be above zero.
					int p = sDocBaseName.IndexOf(".");
					if (p > 0)
						sDocBaseName = sDocBaseName.Substring(0, p);
					// Cleared before the enumeration so a caption from an earlier call can't count
					// as found.
					foundWindowCaption = "";
					lookupCaption = Word.WORD_CAPTION;
					lookupCaption2 = Word.WORD_CAPTION;
				}
				else
				{
					m_OpenOffice.LoadDocument(programInputArgs.gsWordTemplateName, true);
					FileInfo fileInfo = new FileInfo(programInputArgs.gsWordTemplateName);
					sDocBaseName = fileInfo.Name;
					int p = sDocBaseName.IndexOf(".");
					if (p > 0)
						sDocBaseName = sDocBaseName.Substring(0, p);
					foundWindowCaption = "";
					// Two captions are tried because the Writer window may carry either the
					// OpenOffice or the LibreOffice title.
					lookupCaption = OpenOfficeWriter.WRITER_CAPTION_OOO;
					lookupCaption2 = OpenOfficeWriter.WRITER_CAPTION_LIBRE;
				}
				// Calls EnumWindowCallBack once for each top-level window until it returns false.
				WinApi.NativeMethods.EnumWindows(new WinApi.NativeMethods.IECallBack(EnumWindowCallBack), 0);

				if (foundWindowCaption == "")
				{
					ShowErrorBox("Kunde inte öppna/identifiera mall. (050)");
					return false;
				}
			}
			catch (Exception e)
			{
				ShowExceptionBox(e, "Kan inte ladda mall. (051)", true);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true to keep enumerating and false to stop at the first window whose title
		/// contains either lookup caption and also sDocBaseName, storing that title in
		/// foundWindowCaption.
		/// </summary>
		private static bool EnumWindowCallBack(int hwnd, int lParam)
		{
			StringBuilder SB = new StringBuilder(512);
			WinApi.NativeMethods.GetWindowText(hwnd, SB, SB.Capacity);
			if ((SB.ToString().IndexOf(lookupCaption) == -1 && SB.ToString().IndexOf(lookupCaption2) == -1) ||
				(SB.ToString().IndexOf(sDocBaseName) == -1))
			{
				return true;
			}
			foundWindowCaption = SB.ToString();
			return false;
		}

		/// <summary>
		/// Opens the document the merge writes into: the Word wrapper takes no path here, while
		/// Writer loads the template path with false as the second argument, where OpenTemplate
		/// passes true.
		/// </summary>
		private bool LoadDocument()
		{
			try
			{
				if (!programInputArgs.gbOpenOffice)
				{
					m_Word.LoadDocument();
				}
				else
					m_OpenOffice.LoadDocument(programInputArgs.gsWordTemplateName, false);
			}
			catch (Exception e)
			{
				ShowExceptionBox(e, "Kunde inte skapa word-dokument. Kontrollera sökvägen till mallen som skickats in. (093)", true);
				return false;
			}
			return true;
		}

		// ============================
		// = Read xml and insert rows =
		// ============================
		public bool CopyXML2Word()
		{
			// The document is opened before the XML is read; each of these failures has already
			// shown its own message box.
			if (!LoadDocument())
				return false;

			if (!LoadXMLFromFile())
				return false;

			try
			{
				if (programInputArgs.gbOpenOffice)
				{
					// Writer errors are reported here with code 092, while Word exceptions fall
					// through to the outer handler with code 091.
					try
					{
						m_OpenOffice.AddFieldsToWrkTables();
						return true;
					}
					catch (Exception e)
					{
						ShowExceptionBox(e, "Kunde ej öppna dokumentet. (092)", true);
						return false;
					}
				}
				else
				{
					return m_Word.AddFieldsToWrkTables();
				}
			}
			catch (Exception e)
			{
				ShowExceptionBox(e, "Fel vid inläsning av XML till Word-dokumentet. (091)", true);
				return false;
			}
		}

		/// <summary>
		/// True when the active editor reports no form field with that name.
		/// </summary>
		public bool FieldNameIsFree(string sTry)
		{
			if (programInputArgs.gbOpenOffice)
				return !m_OpenOffice.FormNameExists(sTry);
			else
				return !m_Word.FormNameExists(sTry);
		}

		public void StartProgressBar()
		{
			formProgressBar.Show();
		}

		/// <summary>
		/// After this formProgressBar is null, which ShowExceptionBox checks for, so Start must
		/// come before Stop and Stop runs only once.
		/// </summary>
		public void StopProgressBar()
		{
			formProgressBar.Close();
			formProgressBar = null;
		}

		/// <summary>
		/// Main flow after DoInitialStuffAndThenContinue: shows the progress bar and creates the
		/// editor wrapper, then in edit mode opens the template and runs FormMain's message loop,
		/// and otherwise merges the XML and saves when an output path was given.
		/// </summary>
		public void StartUpSession()
		{
			bool Continue = true;
			StartProgressBar();
			// Lets the progress bar paint before the slow editor start-up.
			DoEvents();
			if (programInputArgs.gbOpenOffice)
			{
				try
				{
					// The process lists from before and after InitiateComponentLoader let
					// GetWordOrWriterProcess pick out the Writer process this run started.
					Process[] processesBefore = Process.GetProcessesByName(OpenOfficeWriter.PROCESSNAME_OO);
					m_OpenOffice = new OpenOfficeWriter(this);
					if (!m_OpenOffice.InitiateComponentLoader())
					{
						ShowErrorBox("Kan inte initiera OpenOffice/LibreOffice Writer. (098)");
						// Continue stays false, so neither path below runs.
						Continue = false;
					}
					Process[] processesAfter = Process.GetProcessesByName(OpenOfficeWriter.PROCESSNAME_OO);
					GetWordOrWriterProcess(processesBefore, processesAfter);
				}
				catch (Exception e)
				{
					ShowExceptionBox(e, "Kan inte skapa instans av OpenOffice/LibreOffice Writer. (099)", true);
					Continue = false;
				}
			}
			else
			{
				m_Word = new Word(this);
			}

			if (Continue)
			{
				if (programInputArgs.gbEditTemplate)
				{
					if (OpenTemplate())
					{
						Application.Run(new FormMain(this));
					}
				}
				else
				{
					if (CopyXML2Word())
					{
						// Without an output path the merged document is left open and unsaved.
						if (!string.IsNullOrEmpty(programInputArgs.gsWordDocFileName))
						{
							SaveDocument();
						}
					}
					StopProgressBar();
				}
			}
		}

		private void SaveDocument()
		{
			try
			{
				// The output folder must exist before the editor saves into it.
				CreateDirectory();
				if (programInputArgs.gbOpenOffice)
					m_OpenOffice.SaveDocument(programInputArgs.gsWordDocFileName);
				else
					m_Word.SaveDocument();
			}
			catch (Exception e)
			{
				// Passes false so the editor process is not ended and the user can still save by
				// hand.
				ShowExceptionBox(e, "Kunde inte spara dokument, kontrollera bla filnamnet\n" +
					"'" + programInputArgs.gsWordDocFileName + "'" + " alt. spara manuellt. (094)", false);
			}
		}


		// ===========================================================================
		// = Kolla upplösning (behövs vid insättning av bilder och makrofårgningar). =
		// ===========================================================================
		private void CalculatePixelSizeInMm()
		{
			// A Graphics object for a null window handle measures the screen.
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				double nrPixelPerInchX = g.DpiX;
				double nrPixelPerInchY = g.DpiY;
				double mmPerInchX = 25.4;
				double mmPerInchY = 25.4;

				double nrPixelPerMmX = nrPixelPerInchX / mmPerInchX;
				double nrPixelPerMmY = nrPixelPerInchY / mmPerInchY;

				// At 96 DPI: 96 / 25.4 ≈ 3.78 pixels per mm, so about 0.2646 mm per pixel.
				mmPerPixelX = 1.0 / nrPixelPerMmX;
				mmPerPixelY = 1.0 / nrPixelPerMmY;
			}
		}


		/// <summary>
		/// Fills programInputArgs from the ini file in standalone mode and from positional
		/// arguments otherwise; returns false after showing the usage text when the template or XML
		/// path is missing, and returns false silently on any exception.
		/// </summary>
		private bool GetInputParameters(string[] inPutArgs)
		{
			programInputArgs = new ProgramInputArgs();
			try
			{
				if (standalone)
				{
					programInputArgs.gsXMLFileName = GetProfileString("startup", "xmlpath");
					programInputArgs.gsWordTemplateName = GetProfileString("startup", "templatepath");
					programInputArgs.gsWordDocFileName = GetProfileString("startup", "documentpath");
					programInputArgs.gbEditTemplate = (GetProfileString("startup", "edit") == "1");
					programInputArgs.gbOpenOffice = (GetProfileString("startup", "openoffice") == "1");
					programInputArgs.gsBmpPath = GetProfileString("startup", "bmppath");
				}
				else if (inPutArgs.Length > 0)
				{
					programInputArgs.gsXMLFileName = inPutArgs[0];

					if (inPutArgs.Length > 1)
						programInputArgs.gsWordTemplateName = inPutArgs[1];

					if (inPutArgs.Length > 2)
						programInputArgs.gsWordDocFileName = inPutArgs[2];

					if (inPutArgs.Length > 3)
						programInputArgs.gbEditTemplate = inPutArgs[3].ToUpper() == "EDIT";

					if (inPutArgs.Length > 4)
						programInputArgs.gbOpenOffice = inPutArgs[4].ToUpper() == "O";

					if (inPutArgs.Length > 5)
						programInputArgs.gsBmpPath = inPutArgs[5];
				}
				// The template is checked before the XML path, so when both are missing only the
				// template message shows.
				if (string.IsNullOrEmpty(programInputArgs.gsWordTemplateName))
				{
					ShowProgramInputArgs("Sökväg till Word-mall saknas. Bearbetning avbruten. (097).");
					return false;
				}
				if (string.IsNullOrEmpty(programInputArgs.gsXMLFileName))
				{
					ShowProgramInputArgs("Sökväg till XML-fil saknas. Bearbetning avbruten. (096).");
					return false;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Shows the usage text followed by the received arguments from inParsFriendlyString; an
		/// empty header shows only the usage text.
		/// </summary>
		public static void ShowProgramInputArgs(string header)
		{
			string s = "";
			if (header != "")
				s = header + "\n\n";
			MessageBox.Show(s +
				"Programmet hanterar följande input-parametrar:\n\n" +
				"1. Sökväg till xml-fil med input-data (obligatorisk uppgift).\n" +
				"Ex: c:\\pyramid\\pydata\\dialog\\user\\anv1\\xmldok.xml\n\n" +
				"2. Sökväg till wordmall (obl).\n" +
				"Ex: c:\\pyramid\\pydata\\mallar\\pyoffew1.dot\n\n" +
				"3. Sökväg till wordoffert (obl endast vid utskrift av offert).\n" +
				"Ex: c:\\pyramid\\pydata\\dokument\\1089 10-06-21 17.23.03.doc\n\n" +
				"4. Detta argument ska innehålla värdet 'EDIT' vid redigering av offertmall " +
				"(används bara vid redigering av offertmall och är då obl).\n\n" +
				"5. Om OpenOffice/LibreOffice används ska detta argument innehålla värdet 'O'\n" +
				"(ej obl - MS Word är default).\n\n" +
				"6. Sökväg till mapp för bilder\n" +
				"(ej obl. Obs att inskickad parameter måste ha dubbla backslashar sist i strängen" +
				"(pga escape-tecken))." +
				"\nEx: c:\\pyramid\\bmp\\\n\n" +
				"Denna input-sträng innehåller:\n" + inParsFriendlyString,
				COMPANY_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		// Läs profile-sträng dvs max 255 tilen
        private static string GetProfileString(string section, string key)
        {
            // Reads from pyxml2wd.ini beside the executable into a 255-character buffer, so longer
            // values come back cut short; a missing key gives an empty string.
            StringBuilder t = new StringBuilder(255);
            WinApi.NativeMethods.GetPrivateProfileString(section, key, "", t, 255, appPath + "pyxml2wd.ini");
            return t.ToString();
        }

		/// <summary>
		/// Must run before StartUpSession. It reads the debug, log and standalone ini flags and
		/// records the arguments for usage messages. Outside standalone mode it shows the usage
		/// text and returns false when there are no arguments or -h was given. Otherwise it
		/// measures pixel size and returns the result of GetInputParameters.
		/// </summary>
		public bool DoInitialStuffAndThenContinue(string[] args)
		{
			bool bHelp = false;

			// Ini-fil sköter input-parametrar (endast för debugging)
			if (GetProfileString("startup", "debug") == "1")
				MessageBox.Show("Debug mode. Tryck OK för att fortsätta.",
					COMPANY_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);

			if (GetProfileString("startup", "log") == "1")
				doLog = true;

			if (GetProfileString("startup", "standalone") == "1")
				standalone = true;

			if (standalone)
			{
				inParsFriendlyString = "<input via ini-fil>";
			}
			else
			{
				IEnumerator argEnum = args.GetEnumerator();
				int i = 1;
				argEnum.Reset();
				while (argEnum.MoveNext())
				{
					// Joins the arguments with newlines: a.xml and -H give a.xml, a newline, -H,
					// and -H sets bHelp through ToLower.
					inParsFriendlyString += (i == 1 ? argEnum.Current : "\n" + argEnum.Current);
					if (argEnum.Current.ToString().ToLower() == "-h")
						bHelp = true;
					++i;
				}
				if (inParsFriendlyString == "")
					inParsFriendlyString = "<Tom input-sträng>";
			}
			if ((args.Length == 0 || bHelp) && !standalone)
			{
				ShowProgramInputArgs("");
				return false;
			}

			CalculatePixelSizeInMm();

			return GetInputParameters(args);
		}

        /// <summary>
        /// Gives a new row its own copy of each ARTRAD descriptor's id, dnr and name, leaving value
        /// unset; a row read before any ARTRAD sectiontype gets no fields.
        /// </summary>
        private void AddDnrsFromDescr(artRowType artmp)
		{
            foreach (int i in myRows.artRowDescr.Keys)
			{
				dnrType descr = (dnrType)myRows.artRowDescr[i];
				dnrType rad = new dnrType();

				rad.id = descr.id;
				rad.dnr = descr.dnr;
				rad.name = descr.name;
				artmp.dnrs.Add(i, rad);
			}
		}

		/// <summary>
		/// Same copy for TEXT rows, taken from textRowDescr.
		/// </summary>
		private void AddTextDnrsFromDescr(textRowType txttmp)
		{
			foreach (int i in myRows.textRowDescr.Keys)
			{
				dnrType descr = (dnrType)myRows.textRowDescr[i];
				dnrType rad = new dnrType();

				rad.id = descr.id;
				rad.dnr = descr.dnr;
				rad.name = descr.name;
				txttmp.dnrs.Add(i, rad);
			}
		}

		/// <summary>
		/// Streams the XML. Elements inside a sectiontype define fields in headDnrs, footDnrs or
		/// the row descriptors, and elements inside a section fill values by matching their id
		/// against those fields. Each call resets myRows and artRowCount but not headDnrs or
		/// footDnrs, so entries from an earlier call stay and a repeated dnr keeps the first entry
		/// added.
		/// </summary>
		public bool LoadXMLFromFile()
		{
			XmlTextReader textReader = null;
			try
			{
				textReader = new XmlTextReader(programInputArgs.gsXMLFileName);
				// A null resolver stops the reader from fetching external resources such as a DTD.
				textReader.XmlResolver = null;
				myRows = new artRowsType();
				artRowCount = 0;

				string sSectionName = "";
				string sSectionTypeName = "";
				// iState remembers whether the last block opened was a sectiontype or a section,
				// and later elements are routed by it until another block starts.
				int iState = 0;		// 0 = discard, 1 = sectiontype, 2 = section

				while (textReader.Read() && !textReader.EOF)
				{
					// Keeps the UI, including the progress bar, responsive while long files are
					// read.
					DoEvents();
					switch (textReader.NodeType)
					{
						case XmlNodeType.Element:
							if (textReader.Name == "sectiontype")
							{
								iState = 1;
								sSectionTypeName = textReader.GetAttribute("name");
							}
							else if (textReader.Name == "section")
							{
								iState = 2;
								sSectionName = textReader.GetAttribute("name");
								if (sSectionName == SECTION_ARTRAD)
								{
									// A new row is created at each section start and already holds
									// empty copies of the descriptors, so the values read below
									// have fields to land in.
									++artRowCount;
									artRowType rad = new artRowType();
									rad.rowNr = artRowCount;
									AddDnrsFromDescr(rad);
									myRows.artRows.Add(artRowCount, rad);
								}
								else if (sSectionName == SECTION_TEXT)
								{
									++artRowCount;
									textRowType rad = new textRowType();
									rad.rowNr = artRowCount;
									AddTextDnrsFromDescr(rad);
									myRows.textRows.Add(artRowCount, rad);
								}
								// Moves the reader one node past the section start tag before the
								// checks below read the current node.
								textReader.Read();
							}
							if (iState == 1)		// sectiontype 
							{
                                if (sSectionTypeName == SECTION_HUVUD)
                                {
                                    if (textReader.GetAttribute("type") == "data")
                                    {
                                        dnrType descr = new dnrType();
                                        // A missing datanr converts to 0; a non-numeric one throws
                                        // and ends the whole load through the outer catch with
                                        // error 052.
                                        descr.dnr = Convert.ToInt32(textReader.GetAttribute("datanr"));
                                        descr.id = textReader.GetAttribute("id");
                                        // ReadString takes the element's text as the field name
                                        // and moves the reader to the element's end.
                                        descr.name = textReader.ReadString();
										try
										{
											// Add throws on a dnr that is already present; the
											// empty catch drops the repeat and keeps the first
											// entry.
											headDnrs.Add(descr.dnr, descr);
										}
										catch
										{
										}
									}
                                }
                                else if (sSectionTypeName == SECTION_ARTRAD)
                                {
                                    if (textReader.GetAttribute("type") == "data")
                                    {
                                        dnrType descr = new dnrType();
                                        descr.dnr = Convert.ToInt32(textReader.GetAttribute("datanr"));
                                        descr.id = textReader.GetAttribute("id");
                                        descr.name = textReader.ReadString();
										try
										{
											myRows.artRowDescr.Add(descr.dnr, descr);
										}
										catch
										{
										}
									}
                                }
                                else if (sSectionTypeName == SECTION_TEXT)
                                {
									if (textReader.GetAttribute("type") == "data")
									{
										dnrType descr = new dnrType();
										descr.dnr = Convert.ToInt32(textReader.GetAttribute("datanr"));
										descr.id = textReader.GetAttribute("id");
										descr.name = textReader.ReadString();
										try
										{
											myRows.textRowDescr.Add(descr.dnr, descr);
										}
										catch
										{
										}
									}
                                }
                                else if (sSectionTypeName == SECTION_FOT)
                                {
									if (textReader.GetAttribute("type") == "data")
									{
										dnrType descr = new dnrType();
										descr.dnr = Convert.ToInt32(textReader.GetAttribute("datanr"));
										descr.id = textReader.GetAttribute("id");
										descr.name = textReader.ReadString();
										try
										{
											footDnrs.Add(descr.dnr, descr);
										}
										catch
										{
										}
									}
                                }
                            }
							else if (iState == 2)	// section
							{
								if (sSectionName == SECTION_HUVUD)
								{
									// vanliga värden
									string sId = textReader.GetAttribute("id");
									// Each head field whose id equals the element's id gets the
									// element's text as its value; fields whose ids never appear
									// keep a null value.
									foreach (int dnr in headDnrs.Keys)
									{
										dnrType descr = (dnrType)headDnrs[dnr];
										if (descr.id == sId)
										{
											descr.value = textReader.ReadString();
										}
									}
								}
								else if (sSectionName == SECTION_ARTRAD)
								{
									// artikelvärden
									artRowType arow = (artRowType)myRows.artRows[artRowCount];

									string sId = textReader.GetAttribute("id");
									foreach (int dnr in arow.dnrs.Keys)
									{
										dnrType fld = (dnrType)arow.dnrs[dnr];
										if (fld.id == sId)
										{
											fld.value = textReader.ReadString();
										}
									}
								}
								else if (sSectionName == SECTION_TEXT)
								{
									// textvärden
									textRowType arow = (textRowType)myRows.textRows[artRowCount];

									string sId = textReader.GetAttribute("id");
									foreach (int dnr in arow.dnrs.Keys)
									{
										dnrType fld = (dnrType)arow.dnrs[dnr];
										if (fld.id == sId)
										{
											fld.value = textReader.ReadString();
										}
									}
								}
								else if (sSectionName == SECTION_FOT)
								{
									// Footervärden
									string sId = textReader.GetAttribute("id");
									foreach (int dnr in footDnrs.Keys)
									{
										dnrType descr = (dnrType)footDnrs[dnr];
										if (descr.id == sId)
										{
											descr.value = textReader.ReadString();
										}
									}
								}
							}
							break;
						case XmlNodeType.Text:
							break;
						case XmlNodeType.EndElement:
							break;
						case XmlNodeType.Attribute:
							break;
						default:
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Any read or parse error, including a missing file, shows error 052 and, because
				// the kill flag is set, ends the recorded Writer process if there is one.
				ShowExceptionBox(e, "Fel vid inläsning av XML. Kontrollera sökvägen som skickats in. (052)", true);
				return false;
			}
			finally
			{
				// Runs on success and on failure, so the file handle is always released.
				if (textReader != null)
					textReader.Close();
			}
			return true;
		}

		/// <summary>
		/// Splits a form-field name on '_' into fieldArgs and accepts it when there are at least
		/// three parts, the name starts with py in any letter case, and the third part parses as an
		/// int. For example, py_abc_1234 passes, while PY_x_12a fails on the number. fieldArgs is
		/// set even when false is returned.
		/// </summary>
		public bool DocumentFieldIsValidPyramidField(ref string[] fieldArgs, string sffName)
		{
			char[] charSeparators = new char[] { '_' };
			fieldArgs = sffName.Split(charSeparators);
			if (fieldArgs.Length < 3)
			{
				return false;
			}
			else if (sffName.Substring(0, 2).ToLower() != "py")
			{
				return false;
			}
            int t;
            if (!Int32.TryParse(fieldArgs[2], out t))
                return false;

            return true;
		}


		/// <summary>
		/// Case-insensitive suffix test that uses the current culture.
		/// </summary>
		public bool EndsWith(string value, string with)
		{
			return value.EndsWith(with, true, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Decides by file extension alone, so Logo.PNG counts as an image.
		/// </summary>
		public bool isImage(string value)
		{
			return (EndsWith(value, ".bmp") || EndsWith(value, ".jpg") ||
					EndsWith(value, ".png") || EndsWith(value, ".gif") ||
					EndsWith(value, ".ico"));
		}


		/// <summary>
		/// Finds the first marker made of [D, 3 to 5 digits and ], in any letter case. Sum: [D1050]
		/// kr yields [D1050] and true, while text without a marker yields an empty string and
		/// false. [D123456] doesn't match because the closing bracket must follow at most five
		/// digits.
		/// </summary>
		public bool GetMatchForAnyDnrInHeaderFooter(string searchTxt, out string matchedStr)
		{
			Regex re = new Regex(CommonClass.dnrRegexPattern, RegexOptions.IgnoreCase);
			Match m = re.Match(searchTxt);
			matchedStr = m.Value;
			return (m.Value != "");
		}

		/// <summary>
		/// Builds the marker that GetMatchForAnyDnrInHeaderFooter finds, so 1050 becomes [D1050].
		/// </summary>
		public string HeaderFooterFieldFormat(string dnr)
		{
			return fldNameL + dnr + fldNameR;
		}

		public void CreateDirectory()
		{
			// Uses the parent folder of the output path; DirectoryInfo.Create also makes any
			// missing parent levels.
			FileInfo fi = new FileInfo(programInputArgs.gsWordDocFileName);
			if (!fi.Directory.Exists)
			{
				// Create the directory it does not exist.
				fi.Directory.Create();
			}
		}

        /// <summary>
        /// Records the first process in p2 whose Id is not in p1. Ids are wrapped in semicolons so
        /// 10 doesn't match inside 100: p1 ids 100 and 200 give ;100;200;, and p2 ids 100, 200 and
        /// 300 then pick 300. When p1 is empty the first process in p2 is taken, and when no
        /// process is new the earlier value stays.
        /// </summary>
        public void GetWordOrWriterProcess( Process[] p1, Process[] p2)
		{
			string s = "";
			for (int n = 0; n < p1.Length; ++n)
			{
				if (n == 0)
					s = ";";
				s += p1[n].Id.ToString() + ";";
			}
			for (int n = 0; n < p2.Length; ++n)
			{
				if (!s.Contains(";" + p2[n].Id.ToString() + ";"))
				{
					WordOrWriterProcess = p2[n];
					break;
				}
			}
		}


		public void OpenFormFieldsDialog()
		{
			FormFields f = new FormFields(this);
			f.ShowDialog();
		}

		/// <summary>
		/// Passes a message from FormFields on to ShowExceptionBox with its exception, text and
		/// kill flag.
		/// </summary>
		private void fFields_SendMessage(object sender, FormFields.MsgArgs args)
		{
			ShowExceptionBox(args.Ex, args.Msg, args.KillProcess);
		}

		/// <summary>
		/// Only the Word branch acts on the document, through GetMsWord.
		/// </summary>
		public void DeleteSelection()
		{
			if (!programInputArgs.gbOpenOffice)
				GetMsWord.DeleteSelection();
			else
				ShowErrorBox("Ännu ej implementerat!");
		}

		public void AddInputFieldToDocument(string sFieldName)
		{
			if (!programInputArgs.gbOpenOffice)
				m_Word.AddInputFieldToDocument(sFieldName);
			else
				m_OpenOffice.AddInputFieldToDocument(sFieldName);
		}


		#region Processes & windows

		/// <summary>
		/// Returns the handle of the window that OpenTemplate found, looked up by Word's window
		/// class OpusApp plus the caption, or by caption alone for Writer; returns 0 when nothing
		/// is found or on any exception.
		/// </summary>
		public int FindWindow()
		{
			int iFrm = 0;
			try
			{
				if (!programInputArgs.gbOpenOffice)
					iFrm = WinApi.NativeMethods.FindWindow("OpusApp", foundWindowCaption);
				else
					iFrm = (int)WinApi.NativeMethods.FindWindowByCaption(IntPtr.Zero, foundWindowCaption);
			}
			catch
			{
			}
			return iFrm;
		}
		#endregion

		public void log(string text)
		{
			// Appends to pyxml.txt in the current working directory whatever doLog is, unlike
			// Log.AddEntry.
			using (StreamWriter w = File.AppendText("pyxml.txt"))
				w.WriteLine(DateTime.Now + " " + text);
		}

		public void DoEvents()
		{
			Application.DoEvents();
		}

		public void ShowErrorBox(string msg)
		{
			MessageBox.Show(msg, ":-)", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Hides the topmost progress bar while the exception box is open and then shows it again;
		/// with killPr set it also ends the recorded Writer process and ignores any failure to do
		/// so.
		/// </summary>
		public void ShowExceptionBox(Exception e, string msg, bool killPr)
		{
			if (formProgressBar != null)
				formProgressBar.Visible = false;
			ExceptionBox.Show(e, msg, programInputArgs);
			if (formProgressBar != null)
				formProgressBar.Visible = true;
			if (killPr)
			{
				if (WordOrWriterProcess != null)
				{
					try
					{
						WordOrWriterProcess.Kill();
					}
					catch
					{
					}
				}
			}
		}
	}
}
