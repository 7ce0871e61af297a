/*
 * Fills a Word template with values from an XML export, or opens the template for editing behind a
 * small always-on-top toolbar. CommonClass now runs the session and shows this form as the edit
 * toolbar once the template is open: on Shown it closes the progress bar and starts the timer, the
 * buttons go through CommonClass, and the timer closes the toolbar once the window that CommonClass
 * found is gone. The older members below (pCl, LoadXMLFromFile, OpenTemplate, CopyXML2Word) are
 * from the version that ran the whole session in this form; Word is driven there only through
 * late-bound reflection calls, so every member name is resolved at run time.
 */
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;

namespace PyXML2Word
{
	/// <summary>
	/// Summary description for FormMain.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Arguments are read by position: XML file, template, output document, then the edit flag.
		/// If an argument is missing, the indexer throws inside the try, so earlier fields keep
		/// what they got and the rest stay at their defaults. With two arguments, for example, the
		/// output name stays "" (no save) and edit mode stays false.
		/// </summary>
		public FormMain(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// pCl is created before the try, so it exists even when args is null or short, and
			// FormMain_Shown can test its fields.
			pCl = new pathClass();
			try
			{
				pCl.gsXMLFileName = args[0];
				pCl.gsWordTemplateName = args[1];
				pCl.gsWordDocFileName = args[2];
				// The comparison is case-sensitive, so only exactly "EDIT" turns on edit mode.
				pCl.gbEditTemplate = args[3] == "EDIT" ? true : false;
			}
			catch{}
		}

		/// <summary>
		/// The edit toolbar of a session that CommonClass has started: its buttons go through
		/// commonClass.
		/// </summary>
		public FormMain(CommonClass commonClass)
		{
			InitializeComponent();
			m_CommonClass = commonClass;
		}

		private CommonClass m_CommonClass;

		#region "Klassdefinitioner"
		public class pathClass
		{
			/// <summary>
			/// FormMain_Shown sets this back to false when OpenTemplate fails, and that makes the form
			/// close instead of showing the toolbar.
			/// </summary>
			public bool gbEditTemplate;
			public string gsXMLFileName = "";
			public string gsWordTemplateName = "";
			/// <summary>
			/// An empty value means CopyXML2Word shows the filled document but does not save it.
			/// </summary>
			public string gsWordDocFileName = "";
		}

		/// <summary>
		/// One data number: dnr comes from the datanr attribute and is the key in every Hashtable
		/// it sits in. id links a detail element to it, name is the defining element's text, and
		/// value is the matching detail element's text.
		/// </summary>
		public class dnrType
		{
			public string id;
			public int dnr;
			public string name;
			public string value;
		}

		/// <summary>
		/// One ARTRAD section of the XML. rowNr comes from the counter shared with TEXT sections,
		/// so it is also the row's position among all generated table rows. dnrs holds this row's
		/// own copies of the ARTRAD definitions, keyed by datanr.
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
		/// Same shape as artRowType, for TEXT sections; its dnrs are copied from textRowDescr.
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
		/// Per-load store: the Descr tables map datanr to the definitions read under sectiontype,
		/// and the Rows tables map the shared row number to an artRowType or textRowType. Example:
		/// sections ARTRAD, TEXT, ARTRAD give artRows keys 1 and 3 and textRows key 2.
		/// </summary>
		public class artRowsType
		{
			public Hashtable artRowDescr;
			public Hashtable artRows;

			public Hashtable textRowDescr;
			public Hashtable textRows;

			public artRowsType()
			{
				artRowDescr = new Hashtable();
				artRows = new Hashtable();
				textRowDescr = new Hashtable();
				textRows = new Hashtable();
			}
		}

		#endregion

		#region "Externa declarations"

		/// <summary>
		/// Wraps a raw window handle as an IWin32Window, the type Windows Forms accepts as the
		/// owner of a dialog or message box.
		/// </summary>
		public class Win32DialogWrapper : IWin32Window
		{
			private IntPtr _hwnd;
			public Win32DialogWrapper(IntPtr ihwnd)
			{
				_hwnd = ihwnd;
			}
			public IntPtr Handle
			{
				get
				{
					return _hwnd;
				}
			}
		}

		#endregion

		/// <summary>
		/// Owns timer1, so the Dispose override below also disposes the timer.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The four toolbar buttons are stacked 28 pixels apart on a fixed, always-on-top tool
		/// window.
		/// </summary>
		private System.Windows.Forms.Button btnField;
		private System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnHelp;
		/// <summary>
		/// Ticks every 500 ms, once FormMain_Shown has enabled it.
		/// </summary>
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Late-bound Word objects. wordApplication and document are set by OpenTemplate or
		/// CopyXML2Word. wordSelection and selRange are set by CopyXML2Word, and wordSelection also
		/// by the delete button.
		/// </summary>
		private object wordApplication;
		private object wordSelection;
		private object selRange;
		private object document;
		private object formFields;

		public string sDocName;
		/// <summary>
		/// Static because the static EnumWindowCallBack matches window titles against it.
		/// </summary>
		public static string sDocBaseName;

		public  pathClass    pCl;
		/// <summary>
		/// Replaced by a new, empty instance at the start of every LoadXMLFromFile call.
		/// </summary>
		public  artRowsType    myRows;
		/// <summary>
		/// Counts ARTRAD and TEXT sections together. While loading it is the key of the newest row;
		/// afterwards it is the number of table rows CopyXML2Word adds.
		/// </summary>
		private int 				artRowCount;

		/// <summary>
		/// Each Bitmap is read from a resource embedded under FormMain's namespace. For each button,
		/// _1 is the normal image and _2 the one shown while the pointer is over it.
		/// </summary>
		private Bitmap bmp1_1 = new Bitmap(typeof(FormMain), "xmlbutton1_1.bmp");
		private Bitmap bmp1_2 = new Bitmap(typeof(FormMain), "xmlbutton1_2.bmp");
		private Bitmap bmp1_3 = new Bitmap(typeof(FormMain), "xmlbutton1_3.bmp");

		private Bitmap bmp2_1 = new Bitmap(typeof(FormMain), "xmlbutton2_1.bmp");
		private Bitmap bmp2_2 = new Bitmap(typeof(FormMain), "xmlbutton2_2.bmp");
		private Bitmap bmp2_3 = new Bitmap(typeof(FormMain), "xmlbutton2_3.bmp");

		private Bitmap bmp3_1 = new Bitmap(typeof(FormMain), "xmlbutton3_1.bmp");
		private Bitmap bmp3_2 = new Bitmap(typeof(FormMain), "xmlbutton3_2.bmp");
		private Bitmap bmp3_3 = new Bitmap(typeof(FormMain), "xmlbutton3_3.bmp");

		private Bitmap bmp4_1 = new Bitmap(typeof(FormMain), "xmlbutton4_1.bmp");
		private Bitmap bmp4_2 = new Bitmap(typeof(FormMain), "xmlbutton4_2.bmp");
		private Bitmap bmp4_3 = new Bitmap(typeof(FormMain), "xmlbutton4_3.bmp");

		/// <summary>
		/// Header and footer data numbers keyed by datanr. Unlike myRows they are never cleared, so
		/// after a second load the first definition of each datanr is still the one kept.
		/// </summary>
		public Hashtable headDnrs = new Hashtable();
		public Hashtable footDnrs = new Hashtable();


#region "Innehåll"

		#region "Resource-hantering"

#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.btnField = new System.Windows.Forms.Button();
			this.btnQuit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// btnField
			// 
            this.btnField.BackColor = System.Drawing.Color.Transparent;
            this.btnField.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnField.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnField.FlatAppearance.BorderSize = 0;
            this.btnField.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnField.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnField.Location = new System.Drawing.Point(1, 2);
            this.btnField.Name = "btnField";
            this.btnField.Size = new System.Drawing.Size(86, 28);
            this.btnField.TabIndex = 1;
            this.btnField.TabStop = false;
            this.btnField.Text = "Fält   ";
            this.btnField.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnField.UseVisualStyleBackColor = false;
            this.btnField.Enter += new System.EventHandler(this.btnField_Enter);
            this.btnField.MouseLeave += new System.EventHandler(this.btnField_MouseLeave);
            this.btnField.Click += new System.EventHandler(this.btnField_Click);
            this.btnField.MouseEnter += new System.EventHandler(this.btnField_MouseEnter);
			// 
			// btnQuit
			// 
            this.btnQuit.BackColor = System.Drawing.Color.Transparent;
            this.btnQuit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnQuit.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnQuit.FlatAppearance.BorderSize = 0;
            this.btnQuit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnQuit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnQuit.Location = new System.Drawing.Point(1, 86);
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.Size = new System.Drawing.Size(86, 28);
            this.btnQuit.TabIndex = 2;
            this.btnQuit.TabStop = false;
            this.btnQuit.Text = "  Avsluta";
            this.btnQuit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnQuit.UseVisualStyleBackColor = false;
            this.btnQuit.MouseLeave += new System.EventHandler(this.btnQuit_MouseLeave);
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            this.btnQuit.MouseEnter += new System.EventHandler(this.btnQuit_MouseEnter);
			// 
			// btnDelete
			// 
            this.btnDelete.BackColor = System.Drawing.Color.Transparent;
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDelete.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnDelete.FlatAppearance.BorderSize = 0;
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.Location = new System.Drawing.Point(1, 30);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(86, 28);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.TabStop = false;
            this.btnDelete.Text = " Ta bort";
            this.btnDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.MouseLeave += new System.EventHandler(this.btnDelete_MouseLeave);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnDelete.MouseEnter += new System.EventHandler(this.btnDelete_MouseEnter);
			// 
			// btnHelp
			// 
            this.btnHelp.BackColor = System.Drawing.Color.Transparent;
            this.btnHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHelp.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnHelp.FlatAppearance.BorderSize = 0;
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHelp.Location = new System.Drawing.Point(1, 58);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(86, 28);
            this.btnHelp.TabIndex = 4;
            this.btnHelp.TabStop = false;
            this.btnHelp.Text = "Hjälp";
            this.btnHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnHelp.UseVisualStyleBackColor = false;
            this.btnHelp.MouseLeave += new System.EventHandler(this.btnHelp_MouseLeave);
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            this.btnHelp.MouseEnter += new System.EventHandler(this.btnHelp_MouseEnter);
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Silver;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(88, 117);
			this.ControlBox = false;
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnQuit);
			this.Controls.Add(this.btnField);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMain";
			this.Text = " Pyramid - Mall";
			this.TopMost = true;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormMain_Paint);
			this.Shown += new System.EventHandler(this.FormMain_Shown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseDown);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.ResumeLayout(false);

		}
#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not on the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Logga i fil
		/// <summary>
		/// Appends one timestamped line to pyxml.txt, resolved against the current working
		/// directory. File.AppendText creates the file if needed, and the writer is closed after
		/// every line.
		/// </summary>
		static void log(string text)
		{
		//
		// Delvariabel som pekar ut logg
		//

		using (StreamWriter sw = File.AppendText("pyxml.txt"))
			sw.WriteLine(DateTime.Now + " " + text);
		}
		#endregion

		#region Hjälpprogram för att skriva in text i Word

		/// <summary>
		/// Types the text at the current Word selection. wordSelection is set only by CopyXML2Word
		/// and btnDelete_Click, so this needs one of them to have run first.
		/// </summary>
		public void WriteInWord(string sText)
		{			
			object[] paramsWordApp ={ sText};

			//Wordobjektet
			wordSelection.GetType().InvokeMember("TypeText", System.Reflection.BindingFlags.InvokeMethod, null, wordSelection, paramsWordApp);
		}
		#endregion

		/// <summary>
		/// Gives a new article row its own dnrType for every ARTRAD definition, copying id, dnr and
		/// name but not value. Copies are needed because each row later receives its own value;
		/// sharing the definition objects would make every row show the values written last. Keys
		/// are always int because definitions are added under dnr.
		/// </summary>
		private void AddDnrsFromDescr(artRowType artmp)
		{
			//datanr from descr
			dnrType artRowDescrtmp;
			dnrType artTmp;
			
			//liop through descr
			foreach(int key in myRows.artRowDescr.Keys)
			{
				artRowDescrtmp = (FormMain.dnrType)myRows.artRowDescr[key];

				//get new artrow
				artTmp = new FormMain.dnrType();

				//set data	
				artTmp.id = artRowDescrtmp.id;
				artTmp.dnr = artRowDescrtmp.dnr;
				artTmp.name = artRowDescrtmp.name;

				//add
				artmp.dnrs.Add(key, artTmp);
			}

		}

		/// <summary>
		/// Same copy as AddDnrsFromDescr, for text rows. Only definitions read before the section
		/// are copied, so a sectiontype block must precede the sections that use it.
		/// </summary>
		private void AddTextDnrsFromDescr(textRowType txttmp)
		{
			//datanr from descr
			dnrType artRowDescrtmp;
			dnrType artTmp;
			
			//liop through descr
			foreach(int key in myRows.textRowDescr.Keys)
			{
				artRowDescrtmp = (FormMain.dnrType)myRows.textRowDescr[key];

				//get new artrow
				artTmp = new FormMain.dnrType();

				//set data	
				artTmp.id = artRowDescrtmp.id;
				artTmp.dnr = artRowDescrtmp.dnr;
				artTmp.name = artRowDescrtmp.name;

				//add
				txttmp.dnrs.Add(key, artTmp);
			}

		}


		#region "LoadXML"
		/// <summary>
		/// Reads the export in one forward pass. Elements after a sectiontype element (intType 1)
		/// define data numbers for HUVUD, ARTRAD, TEXT or FOT. Elements after a section element
		/// (intType 2) carry values, matched by id to those definitions. The file read is
		/// pCl.gsXMLFileName, and the result is always 1.
		/// </summary>
		public int LoadXMLFromFile(string sFileName)
		{
			XmlTextReader xReader = null;
			try
			{
				// Processes pending window messages before the blocking read starts.
				Application.DoEvents();

				xReader = new XmlTextReader(pCl.gsXMLFileName);
				// A null resolver keeps the reader from fetching external DTDs or entities.
				xReader.XmlResolver = null;

				//erc object
				myRows = new artRowsType();
				// Row numbering restarts at 1 for each load; headDnrs and footDnrs are not reset
				// here.
				artRowCount = 0;

				string sSectionName = "";
				string sSectionType = "";
				int intType = 0;

				// Only element nodes are acted on. intType, sSectionType and sSectionName carry
				// state from one element to the elements that follow it.
				while(xReader.Read())
				{
					if(xReader.EOF)
					{
						break;
					}
				
					switch (xReader.NodeType)
					{
						case XmlNodeType.Element: // Node is a element.
							//Läs av och spara informationstyp
							if(xReader.Name=="sectiontype")
							{
								// From here on, elements are definitions for sSectionType until a
								// section element switches to value mode.
								intType = 1;
								sSectionType = xReader.GetAttribute("name");
							}
							else if(xReader.Name == "section") //detaljinformation?
							{
								//------------------
								//detaljinformation? kan ligga i någon av sektionerna HUVUD, ARTRAD, TEXT, FOT
								// Innan man läser av rad med detaljer lägger man till
								// en del av information
								//-------------------
								intType = 2;
								// ARTRAD and TEXT sections open their row at once, before their
								// detail elements are read, so the value branch below finds it
								// under artRowCount.
								sSectionName = xReader.GetAttribute("name");


								//------------------
								// läs av vilken ARTKOD raden tillhör (HUVUD för Summan och TEXT för GRUPPTEXT)
								//-------------------
								if(sSectionName == "ARTRAD")
								{
									//artrad
									artRowCount++;

									//get new artrow
									artRowType artrowtmp=new artRowType();

									// For example, the third section of the file, whatever its
									// kind, gets rowNr 3.
									artrowtmp.rowNr = artRowCount;
									
									//add all datanumber
									AddDnrsFromDescr(artrowtmp);

									//add to hash
									myRows.artRows.Add(artRowCount, artrowtmp);
								}
								else if(sSectionName == "TEXT")
								{
									//artrad
									artRowCount++;

									//get new artrow
									textRowType artrowtmp=new textRowType();

									artrowtmp.rowNr = artRowCount;
									
									//add all datanumber
									AddTextDnrsFromDescr(artrowtmp);

									//add to hash
									myRows.textRows.Add(artRowCount, artrowtmp);

								}

								//läs till nästa detalj
								xReader.Read();
							}

							// For a section element, the Read above has already moved one node on,
							// so the checks below run on that next node in the same pass. The
							// sectiontype element itself also passes through here, but it is
							// stored only if it too has type="data".
							if(intType == 1)
							{
								//Läs av attribut från fleralla sektioner och
								//lägg till i Hashtable

								if(sSectionType == "HUVUD")
								{
									//namn
									if(xReader.GetAttribute("type")=="data")
									{
										dnrType htmp = new PyXML2Word.FormMain.dnrType();
										// Convert.ToInt32 gives 0 when datanr is absent and throws
										// on non-numeric text; the outer catch turns that into the
										// load error message.
										htmp.dnr = Convert.ToInt32(xReader.GetAttribute("datanr"));
										htmp.id = xReader.GetAttribute("id");
										// ReadString returns the element's text and moves the
										// reader past it.
										htmp.name = xReader.ReadString();
										//
										//Lägg till 
										//
										try
										{
											// A repeated datanr makes Add throw, and the empty
											// catch keeps the first definition.
											headDnrs.Add(htmp.dnr, htmp);
										}
										catch{}
									};
								}
								else if(sSectionType == "ARTRAD")
								{
									if(xReader.GetAttribute("type")=="data")
									{
										dnrType htmp = new PyXML2Word.FormMain.dnrType();
										htmp.dnr = Convert.ToInt32(xReader.GetAttribute("datanr"));
										htmp.id = xReader.GetAttribute("id");
										htmp.name = xReader.ReadString();
										//
										//Lägg till
										//
										try
										{
											// Same first-wins rule as for the header, into this
											// load's artRowDescr.
											myRows.artRowDescr.Add(htmp.dnr, htmp);
										}
										catch{}
									};
								}
								else if(sSectionType == "TEXT")
								{
									if(xReader.GetAttribute("type")=="data")
									{
										dnrType htmp = new PyXML2Word.FormMain.dnrType();
										htmp.dnr = Convert.ToInt32(xReader.GetAttribute("datanr"));
										htmp.id = xReader.GetAttribute("id");
										htmp.name = xReader.ReadString();
										//
										//Lägg till
										//
										try
										{
											// Same first-wins rule, into textRowDescr.
											myRows.textRowDescr.Add(htmp.dnr, htmp);
										}
										catch{}
									};
								}
								else if(sSectionType == "FOT")
								{
									if(xReader.GetAttribute("type")=="data")
									{
										dnrType htmp = new PyXML2Word.FormMain.dnrType();
										htmp.dnr = Convert.ToInt32(xReader.GetAttribute("datanr"));
										htmp.id = xReader.GetAttribute("id");
										htmp.name = xReader.ReadString();
										//
										//Lägg till 
										//
										try
										{
											// Same first-wins rule, into the persistent footDnrs.
											footDnrs.Add(htmp.dnr, htmp);
										}
										catch{}
									};
								}
							}			
							else if(intType == 2)
							{
								//Läs av attribut
								if(sSectionName == "HUVUD")
								{
									//namn
									string tmpId = xReader.GetAttribute("id");
									dnrType tmpDnrs;
									// Every header definition whose id equals the element's id
									// gets its text; ids with no definition are ignored.
									foreach(int ii2 in headDnrs.Keys)
									{
										tmpDnrs = (PyXML2Word.FormMain.dnrType)headDnrs[ii2];		
										if(tmpDnrs.id == tmpId)
										{
											tmpDnrs.value = xReader.ReadString();
										}
									}				
								}
								else if(sSectionName == "ARTRAD")
								{
									// artRowCount still points at the row this section created,
									// because any later section also changes sSectionName.
									artRowType artTmp = (artRowType)myRows.artRows[artRowCount];
									string tmpId = xReader.GetAttribute("id");

									//setvalue	
									dnrType tmp;
									foreach(int jj in artTmp.dnrs.Keys)
									{
										//item
										tmp = (PyXML2Word.FormMain.dnrType)artTmp.dnrs[jj];		

										//check id
										if(tmp.id == tmpId)
										{
											//set
											tmp.value = xReader.ReadString();
										}			
									}
								}
								else if(sSectionName == "TEXT")
								{
									//textrad
									textRowType txtTmp = (textRowType)myRows.textRows[artRowCount];									
									//namn
									string tmpId = xReader.GetAttribute("id");

									//setvalue	
									dnrType tmp;
									// Values go to the text row just opened, matched by id exactly
									// as for article rows.
									foreach(int jj in txtTmp.dnrs.Keys)
									{
										//item
										tmp = (PyXML2Word.FormMain.dnrType)txtTmp.dnrs[jj];		

										//check id
										if(tmp.id == tmpId)
										{
											//set
											tmp.value = xReader.ReadString();
										}			
									}
								}
								else if(sSectionName == "FOT")
								{
									//fotrad
									string tmpId = xReader.GetAttribute("id");
									dnrType tmp;
									// Footer values are matched by id against footDnrs, like the
									// header.
									foreach(int jj in footDnrs.Keys)
									{
										tmp = (PyXML2Word.FormMain.dnrType)footDnrs[jj];
										if(tmp.id == tmpId)
										{
											tmp.value = xReader.ReadString();
										}
									}
								}
							}
							break;
						// Attribute, text and end nodes need no handling; element text was already
						// taken by ReadString.
						case XmlNodeType.Attribute: // Node is a attribute.
							break;
						case XmlNodeType.Text: //Display the text in each element.
							break;
						case XmlNodeType.EndElement: //Display the end of the element.
							break;
					}
				}
			}
			catch
			{
				// On any failure the message is shown and whatever was loaded up to that point is
				// kept.
				MessageBox.Show("Fel vid inläsning av XML. Kontrollera sökvägen som skickats in.");
			}
			finally
			{
				if (xReader != null)
					xReader.Close();
			}
			return 1;
		}
		#endregion

		#region OpenTemplate
		/// <summary>
		/// Opens the template file itself, not a copy, in a new, visible Word instance. It first
		/// loads the XML so the field dialog has data, then stores the caption of the Word window
		/// showing the template in WordDlgCaption. Returns false after a message if opening fails
		/// or no such window is found.
		/// </summary>
		public bool OpenTemplate()
		{
			try
			{
				// Loading first means headDnrs, footDnrs and myRows are filled before the
				// toolbar's field button can pass them on.
				LoadXMLFromFile("oj");

				//Var ligger wordobjektet?
				wordType = System.Type.GetTypeFromProgID("Word.Application");

				//Hur få access till Word
				wordApplication = Activator.CreateInstance(wordType);

				//Hur få access till undermetoden(er) (kollektionen) documents
				object bladtmp = wordType.InvokeMember("Documents", System.Reflection.BindingFlags.GetProperty, null, wordApplication, null);

				//Hur få access till open-kommandot
				bladtmp.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, bladtmp, new object[]{pCl.gsWordTemplateName});

				//Hur få access till ActiveDocument
				document = wordType.InvokeMember("ActiveDocument", System.Reflection.BindingFlags.GetProperty, null, wordApplication, null);

				//Hur få access till FormFields i ActiveDocument
				formFields = document.GetType().InvokeMember("Formfields", System.Reflection.BindingFlags.GetProperty, null, document, null);

				//Hur få access till Namnet i ActiveDocument
				object namestmp = document.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, document, null);

				//Läs av namnet
				sDocName = (string) namestmp;

				//Öppna
				wordType.InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, wordApplication, new object[]{true});

				//Hur få access till Activate i ActiveDocument
				wordApplication.GetType().InvokeMember("Activate", System.Reflection.BindingFlags.InvokeMethod, null, wordApplication, null);

				//Spara ner vilket dokument/mall som används

				#region "identifiera fönster"

				//Spara namnet
				sDocBaseName = sDocName;			

				//ta bort ändelser
				int iPos = sDocBaseName.IndexOf(".");
				// Cuts at the first dot: "Mall.dot" gives "Mall" and "a.b.dotx" gives "a". A name
				// starting with a dot is kept whole.
				if(iPos>0)
				{
					sDocBaseName = sDocBaseName.Substring(0,iPos);	
				}

				WordDlgCaption = "";
				// The callback runs synchronously for each top-level window and stops at the first
				// title containing both WORD_CAPTION and sDocBaseName, so WordDlgCaption is set
				// before EnumWindows returns.
				WinApi.NativeMethods.EnumWindows( new WinApi.NativeMethods.IECallBack( FormMain.EnumWindowCallBack ), 0);

				// An empty caption means no window matched, and the timer would have nothing to
				// watch.
				if(WordDlgCaption == "")
				{
					MessageBox.Show("Kunde inte öppna/identifiera Word-mall");
					return false;
				}
				#endregion

				return true;
			}
			catch
			{
				MessageBox.Show("Kunde inte öppna mall");
				return false;
			}
		}
		#endregion


		#region "CopyXML2Word"
		/// <summary>
		/// Copycopy_it
		/// </summary>
		public int CopyXML2Word()
		{
			// Documents.Add with the template path creates a new document based on it, leaving the
			// template file unchanged. If this block fails, only a message is shown and the method
			// goes on. Without a document the second block then fails and returns 0.
			try
			{
				//Var ligger wordobjektet?
				wordType = System.Type.GetTypeFromProgID("Word.Application");

				//Hur få access till objektet?
				wordApplication = Activator.CreateInstance(wordType); 

				//Leta upp undermetoden (gruppen) Dokument
				object bladtmp = wordType.InvokeMember("Documents", System.Reflection.BindingFlags.GetProperty, null, wordApplication, null);

				//Lägg till
				bladtmp.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, bladtmp, new object[]{pCl.gsWordTemplateName,false,0,true});

				//Leta upp i objekthierarkin i vad som är aktivt
				document = wordType.InvokeMember("ActiveDocument", System.Reflection.BindingFlags.GetProperty, null, wordApplication, null);

				//Hämta information om namnet
				object namestmp = document.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, document, null);

				//Spara namnet
				sDocName = (string) namestmp;

				//Leta upp i objekthierarkin, Selection
				wordSelection =  wordType.InvokeMember("Selection", System.Reflection.BindingFlags.GetProperty, null, wordApplication, null);

				//Hämta ut Range ur selection
				selRange = wordSelection.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, wordSelection, null);

			}
			catch(System.Exception myError)
			{
				MessageBox.Show("Kunde inte skapa word-dokument. Kontrollera sökvägen till mallen som skickats in.\n(Felmeddelande:" + myError.Message + ")");
			}


			//Läs in ERC-fil
			LoadXMLFromFile("oj");


			// Form field names are split on '_': the second part names the section and the third
			// the datanr. For example, in "F_ARTRAD_5" the second part is ARTRAD and the third is
			// 5. Header and footer field names are collected for direct filling. ARTRAD and TEXT
			// fields become column-to-datanr maps, read from rows 2 and 3 of the first table.
			try
			{
				//Leta upp i objekthierarkin, Formfields
				formFields =  document.GetType().InvokeMember("Formfields", System.Reflection.BindingFlags.GetProperty, null, document, null);

				//Hur många fält finns det?
				object count = formFields.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, formFields, null);

				//convert to int
				int fieldCount = (int)count;

				//Föra över data från XMLFilen
				string sFieldId;
				
				//Splitting the name
				string[] field;
				char[] splitter = {'_'}; 

				//Name on the text
				string sTextField;

				#region "define empty arrays for saveing rownumbers"
				//arraylist to store fields in
				ArrayList headDnrFields = new ArrayList();
				ArrayList footDnrFields = new ArrayList();

				//Värden för row 2	
				Hashtable artNameFields = new Hashtable();

				//Values er rad 3
				Hashtable textFields = new Hashtable();
				#endregion

				//Get the number of columns from 1st table (table created at the end)
				object tables = document.GetType().InvokeMember("Tables", System.Reflection.BindingFlags.GetProperty, null, document, null);
				// If the document has no table, Item(1) fails and the outer catch returns 0.
				object firstTable = tables.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, tables, new object[]{1});
				object columns = firstTable.GetType().InvokeMember("Columns", System.Reflection.BindingFlags.GetProperty, null, firstTable, null);
				object columnsCnt = columns.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, columns, null);
				int columnCnt = (int)columnsCnt;

				//loopa igenom alla fält i mallen FormFields
				for(int iC=1;iC<=fieldCount;iC++)
				{
					//Leta reda på alla Formfält i objekthierarkin, Formfields
					object field1 =  formFields.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, formFields, new object[]{iC});

					//Hämta informationen i punkten, Formfields.result
					object tmp =  field1.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, field1, null);

					sFieldId	 = (string)tmp;

					//dela upp i name och id
					field		 = sFieldId.Split(splitter);

					//texten som vi ska arbeta med
					sTextField   = field[1];

					// A field name without '_' leaves field[1] out of range and ends the method in
					// the outer catch; second parts other than the four cases are skipped.
					switch(sTextField)
					{
						case "HUVUD": //Huvudrad ???
							headDnrFields.Add(sFieldId);
							break;
						case "ARTRAD": //Artikelrad ???
							/*
							 * kontrollera först om fältet finns i den tabell som ska genereras nedan/sist,
							 * För att få rätt kolumn!
							 */
							object whichcell = field1.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, field1, null);

							// ixColumn stays 0 unless the field's range lies inside one of the row
							// 2 cells; the loop condition stops at the first hit. A field
							// "F_ARTRAD_5" in cell (2,3) maps column 3 to datanr 5. A second
							// ARTRAD field in the same column makes the Add throw and the method
							// return 0.
							Int32 ixColumn = 0;
							bool bFoundColumn = false;

							//kontrollera i vilken column formfältet finns i
							for(int iC2=1;bFoundColumn == false && iC2<=columnCnt;iC2++)
							{
								bFoundColumn = false;
								object columnS =  firstTable.GetType().InvokeMember("Cell", System.Reflection.BindingFlags.InvokeMethod, null, firstTable, new object[]{2, iC2});
								object rangeS = columnS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, columnS, null);
								object rangeTmp = whichcell.GetType().InvokeMember("InRange", System.Reflection.BindingFlags.InvokeMethod, null, whichcell, new object[]{rangeS});
								bool inColumn = (bool) rangeTmp;

								if(inColumn)
								{
									//save this column
									ixColumn = iC2;
									bFoundColumn = true;
								}
								else
								{
									ixColumn = 0;
								}
							}

							//formfält finns på en rad
							if(ixColumn != 0)
							{
								//ix
								artNameFields.Add(Convert.ToInt32(ixColumn), Convert.ToInt32(field[2]));
							}

							break;
						case "TEXT": //Gruppsummering
							/*
							 * kontrollera först om fältet finns i den tabell som ska genereras nedan/sist,
							 * För att få rätt kolumn!
							 */
							object whichcell2 = field1.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, field1, null);

							// Same column search as for ARTRAD, but over row 3, filling
							// textFields.
							Int32 ixColumn2 = 0;
							bool bFoundColumn2 = false;

							//kontrollera i vilken column formfältet finns i
							for(int iC2=1;bFoundColumn2 == false && iC2<=columnCnt;iC2++)
							{
								bFoundColumn2 = false;
								object columnS =  firstTable.GetType().InvokeMember("Cell", System.Reflection.BindingFlags.InvokeMethod, null, firstTable, new object[]{3, iC2});
								object rangeS = columnS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null,columnS, null);
								object rangeTmp = whichcell2.GetType().InvokeMember("InRange", System.Reflection.BindingFlags.InvokeMethod, null, whichcell2, new object[]{rangeS});
								bool inColumn = (bool) rangeTmp;

								if(inColumn)
								{
									//save this column
									ixColumn2 = iC2;
									bFoundColumn2 = true;
								}
								else
								{
									ixColumn2 = 0;
								}
							}

							//formfält finns på en rad
							if(ixColumn2 != 0)
							{
								//ix
								textFields.Add(Convert.ToInt32(ixColumn2), Convert.ToInt32(field[2]));
							}



							break;
						case "FOT": //Sidfot ???
							footDnrFields.Add(sFieldId);
							break;
					}
				}

				//Ska data skrivas in i någon kolumn (ur huvudsektionen) som skrivits i formfält
				for(int tmpC2=0;tmpC2<headDnrFields.Count;tmpC2++)
				{
					try
					{
						// Each header field is filled on its own. A datanr missing from headDnrs
						// gives a null entry whose value read throws, and the empty catch leaves
						// that field as it was.
						string sFieldName2 = (string)headDnrFields[tmpC2];
						string[] field2;
						char[] splitter2 = {'_'}; 
						field2		 = sFieldName2.Split(splitter2);
						int dataNr	 = Convert.ToInt32(field2[2]);

						//hämta namnet i headDnrs
						dnrType tmp2 = (dnrType)headDnrs[dataNr];

						//hämta value
						string getVal = tmp2.value;


						//hämta namnet på formfältet
						object NamePos =  formFields.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, formFields, new object[]{sFieldName2});
						object whichCellR =  NamePos.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, NamePos, null);

						//fyll i med namnet som ska finnas i rutan
						whichCellR.GetType().InvokeMember("Text", System.Reflection.BindingFlags.SetProperty, null, whichCellR,  new object[]{getVal});
					}
					catch{}
				}
			
				//Ska data skrivas in i någon kolumn (ur fotsektionen) som skrivits i formfält
				for(int tmpC2=0;tmpC2<footDnrFields.Count;tmpC2++)
				{
					try
					{
						// Footer fields follow the same steps, against footDnrs.
						string sFieldName2 = (string)footDnrFields[tmpC2];
						string[] field2;
						char[] splitter2 = {'_'}; 
						field2		 = sFieldName2.Split(splitter2);
						int dataNr	 = Convert.ToInt32(field2[2]);

						//hämta namnet i footDnrs
						dnrType tmp2 = (dnrType)footDnrs[dataNr];

						//hämta value
						string getVal = tmp2.value;


						//hämta namnet på formfältet
						object NamePos =  formFields.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, formFields, new object[]{sFieldName2});
						object whichCellR =  NamePos.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, NamePos, null);

						//fyll i med namnet som ska finnas i rutan
						whichCellR.GetType().InvokeMember("Text", System.Reflection.BindingFlags.SetProperty, null, whichCellR,  new object[]{getVal});
					}
					catch{}
				}

				//hämta första tabellen
				object tablestmp = document.GetType().InvokeMember("Tables", System.Reflection.BindingFlags.GetProperty, null, document, null);
				// The same first table the column count and column maps came from.
				object tabletmp = tablestmp.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, tablestmp, new object[]{1});


				//skaffa access till Rows i tabellen
				object rows1 = tabletmp.GetType().InvokeMember("Rows", System.Reflection.BindingFlags.GetProperty, null, tabletmp, null);

				/*
				 * Lägg till x rad
				 */
				for(int iC=0;iC<artRowCount;iC++)
				{
					//Lägg till 1 rad
					tablestmp.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, rows1, new object[]{System.Type.Missing});
				}

				//ta bort onödig rad 2
				object Row1 = rows1.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, rows1, new object[]{2});
				// One row is appended at the end of the table per ARTRAD or TEXT section. Row 2 is
				// then deleted twice, which removes the two rows that sat below row 1 before the
				// append: the rows 2 and 3 the column maps were read from. With three sections, a
				// 3-row table grows to 6 and ends at 4, with the added rows now at rows 2 to 4.
				Row1.GetType().InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, Row1, null);
				
				Row1 = rows1.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, rows1, new object[]{2});
				Row1.GetType().InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, Row1, null);

				#region "ArtRow"
				//fyll i alla artikelrader, ta hänsyn till fälten som eventuellt fanns i toppsektionen i artrad-sektion!
				for(int iArt=1;iArt<=artRowCount;iArt++)
				{
					// Table row iArt+1 holds section iArt. For a number that belongs to a TEXT
					// section, artRows gives null, so every column access below throws into the
					// inner catch and the row is left to the text loop.
					try
					{
						//rad att korsa
						artRowType tmpArt = (artRowType)myRows.artRows[iArt];

						//flytta alla kolumner vi ska
						for(int ix=1;ix<=columnCnt;ix++)
						{
							// A column with no ARTRAD field has no entry, so unboxing the null
							// throws and that cell stays empty. With the map {3→5}, section 1
							// writes its dnrs[5].value into cell (2,3).
							try
							{
								//hur ska kolum xfyllas
								int getKolnr = (int)artNameFields[ix];

								//hämta rätt data
								dnrType tmpDnr = (dnrType)tmpArt.dnrs[getKolnr];

								//hämta i vilken cell namnet ska skrivas in i (tabellen i word)ff
								object OneCell =  tabletmp.GetType().InvokeMember("Cell", System.Reflection.BindingFlags.InvokeMethod, null, tabletmp, new object[]{iArt+1, ix});
								object OneCellRange =  OneCell.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, OneCell, null);
								

								//fyll i med namnet som ska finnas i rutan
								OneCellRange.GetType().InvokeMember("Text", System.Reflection.BindingFlags.SetProperty, null, OneCellRange,  new object[]{tmpDnr.value});
							}
							catch{}
						}
					}
					catch{}
				}
				#endregion
				
				#region "Textrad"
				//fyll i alla artikelrader, ta hänsyn till fälten som eventuellt fanns i toppsektionen i artrad-sektion!
				for(int iArt=1;iArt<=artRowCount;iArt++)
				{
					// Same fill for TEXT sections using textFields; row numbers that belong to
					// articles are skipped the same way.
					try
					{
						//rad att korsa
						textRowType tmpArt = (textRowType)myRows.textRows[iArt];

						//flytta alla kolumner vi ska
						for(int ix=1;ix<=columnCnt;ix++)
						{
							try
							{
								//hur ska kolum xfyllas
								int getKolnr = (int)textFields[ix];

								//hämta rätt data
								dnrType tmpDnr = (dnrType)tmpArt.dnrs[getKolnr];

								//hämta i vilken cell namnet ska skrivas in i (tabellen i word)ff
								object OneCell =  tabletmp.GetType().InvokeMember("Cell", System.Reflection.BindingFlags.InvokeMethod, null, tabletmp, new object[]{iArt+1, ix});
								object OneCellRange =  OneCell.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, OneCell, null);
								

								//fyll i med namnet som ska finnas i rutan
								OneCellRange.GetType().InvokeMember("Text", System.Reflection.BindingFlags.SetProperty, null, OneCellRange,  new object[]{tmpDnr.value});
							}
							catch{}
						}
					}
					catch{}
				}
				#endregion

				//Visa
				wordType.InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, wordApplication, new object[]{true});

				//Hur får man access till undermetoden (kommandot) för att göra Wordobjektet synligt
				wordApplication.GetType().InvokeMember("Activate", System.Reflection.BindingFlags.InvokeMethod, null, wordApplication, null);

				//Spara dokument
				if(pCl.gsWordDocFileName != "")
				{
					// Missing folders in the output path are created first. A failed save only
					// shows a message, and the method still returns 1.
					try
					{
						FileInfo myFi = new FileInfo(pCl.gsWordDocFileName);
						if(!myFi.Directory.Exists)
						{
							myFi.Directory.Create();
						}
						document.GetType().InvokeMember("SaveAs", System.Reflection.BindingFlags.InvokeMethod, null, document, new object[]{pCl.gsWordDocFileName});
					}
					catch(Exception myError)
					{
						MessageBox.Show("Kunde inte spara dokument, kontrollera filnamnet '" + pCl.gsWordDocFileName + "'.\n(Felmeddelande: " + myError.Message + ")");
					}
				}
			}
			catch
			{
				MessageBox.Show("Fel vid inläsning av XML till Word-dokumentet");
				// 0 is returned only from here, when something in the fill block failed.
				return 0;
			}

			return 1;
		}
		#endregion		
		#endregion


		#region "SPECIAL!"
		#region "Global variables"
		/// <summary>
		/// A window title must contain this as well as sDocBaseName to count as the template's
		/// window.
		/// </summary>
		public const string WORD_CAPTION = "Microsoft Word";
		/// <summary>
		/// Static so the static callback can set it; the timer later passes it to FindWindow as an
		/// exact title.
		/// </summary>
		public static string WordDlgCaption;
		/// <summary>
		/// Set by OpenTemplate or CopyXML2Word; btnDelete_Click needs it to fetch the selection.
		/// </summary>
		private System.Type wordType;
		#endregion
		/*
		 * Window reader and setter
		 *--------------------------------*/
		private static bool EnumWindowCallBack(int hwnd, int lParam) 
		{
			// The buffer limits the copied title to 512 characters including the terminator, so a
			// longer title is cut.
			System.Text.StringBuilder sb= new System.Text.StringBuilder(512);
			WinApi.NativeMethods.GetWindowText(hwnd, sb ,sb.Capacity);
            
			//Her skal det søkes etter vinduet
			if(sb.ToString().IndexOf(WORD_CAPTION)==-1 || sb.ToString().IndexOf(sDocBaseName)==-1)
			{
				// A title lacking either substring is skipped, and true keeps the enumeration
				// going.
				return true;
			}
			else
			{
				// The first matching title wins, and false stops EnumWindows.
				WordDlgCaption = sb.ToString();
				return false ;
			}

		}
		#endregion

		private void FormMain_Load(object sender, System.EventArgs e)
		{

		}
		
		#region  delete
		//---------------------------------------
		//---------------------------------------		
		/*
		 * Användaren stänger och tar inte skapa/redigera mallen
		 *------------------------------------------*/
		private void FormMain_Shown(object sender, System.EventArgs e)
		{
			// The progress bar that StartUpSession opened closes once the toolbar shows.
			m_CommonClass.StopProgressBar();
			timer1.Enabled = true;
		}


		private void button2_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Both wordApplication and document must already be set by OpenTemplate or CopyXML2Word.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			wordApplication.GetType().InvokeMember("Activate", System.Reflection.BindingFlags.InvokeMethod, null, wordApplication, null);
			document.GetType().InvokeMember("Activate", System.Reflection.BindingFlags.InvokeMethod, null, document, null);
		}
		#region "Menystrip!"

		private void helpToolStripButton_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Hjälp");
		}
		#endregion
		private void FormMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			// Only the reference is dropped; this does not close the Word instance.
			wordApplication =null;

			//uppdatera
			Application.DoEvents();


			Close();
		}

		private void FormMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		private void toolStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{

		}

		private void toolStripButton2_Click(object sender, System.EventArgs e)
		{			
			Close();
		}

		private void btnField_Click(object sender, System.EventArgs e)
		{
			// The field dialog is shown modally, so the toolbar waits until it closes.
			m_CommonClass.OpenFormFieldsDialog();
		}

		private void btnQuit_Click(object sender, System.EventArgs e)
		{
			// Closing the toolbar leaves Word and the document open; nothing in this form quits
			// Word.
			Close();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Whatever is selected in the document at that moment is deleted.
			m_CommonClass.DeleteSelection();
		}
		#region "Image hantering"

		/// <summary>
		/// Each button shows its _2 bitmap while the pointer is over it and its _1 bitmap after it
		/// leaves.
		/// </summary>
		private void btnQuit_MouseEnter(object sender, System.EventArgs e)
		{
			btnQuit.BackgroundImage = bmp4_2;
		}

		private void btnQuit_MouseLeave(object sender, System.EventArgs e)
		{
			btnQuit.BackgroundImage = bmp4_1;
		}

		private void btnHelp_MouseEnter(object sender, System.EventArgs e)
		{
			btnHelp.BackgroundImage = bmp3_2;
		}

		private void btnHelp_MouseLeave(object sender, System.EventArgs e)
		{
			btnHelp.BackgroundImage = bmp3_1;
		}

		private void btnDelete_MouseEnter(object sender, System.EventArgs e)
		{
			btnDelete.BackgroundImage = bmp2_2;
		}

		private void btnDelete_MouseLeave(object sender, System.EventArgs e)
		{						
			btnDelete.BackgroundImage = bmp2_1;
		}

		private void btnField_MouseEnter(object sender, System.EventArgs e)
		{
			btnField.BackgroundImage = bmp1_2;
		}

		private void btnField_MouseLeave(object sender, System.EventArgs e)
		{
			btnField.BackgroundImage = bmp1_1;
		}
		#endregion

		private void btnHelp_Click(object sender, EventArgs e)
		{
			// The help window is modal.
			FormHelp formHelp = new FormHelp();
			formHelp.ShowDialog();
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			try
			{
			
				// The lookup needs exactly the caption that CommonClass found. When no window
				// matches, because the document was closed or its title changed, the toolbar
				// closes itself.
				int hwnd = m_CommonClass.FindWindow();
				// Any exception is swallowed, so a failed lookup never stops the timer.
				if(hwnd == 0)
				{
					Close();
				}
			}
			catch{}
		}

		private void btnField_Enter(object sender, EventArgs e)
		{
		
		}
		#endregion
	}
}
