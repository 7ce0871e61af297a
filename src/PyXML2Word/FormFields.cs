/*
 * Shows a tool window where the user picks a numbered data field from one of four tabs (head,
 * article row, text row, foot) and inserts it into the open document. The lists are filled on Load
 * from collections held by the shared CommonClass, keyed by data number, with each value cast to
 * CommonClass.dnrType to read its name. Pressing Insert or double-clicking a row builds a field
 * name from a tab prefix and the number. CommonClass then picks a numbered suffix and inserts the
 * field, and any failure is reported through CommonClass.ShowErrorBox. The window is TopMost, so
 * it stays above other windows while the user works in the document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PyXML2Word
{
    public class FormFields : Form
    {
        private Button btnInsert;
        private Button btnClose;
        private TabPage tabFoot;
        private TabPage tabHead;
        private ListView listHead;
        private TabControl tabControl1;
        private ListView listFoot;
        private TabPage tabArticle;
        private ListView listArticle;
        private TabPage tabText;
        private ListView listText;
        /// <summary>
        /// Shared application object that supplies the field lists and performs the insertion; it
        /// is set once by the constructor and must be present before Load runs, since FormFields_Load
        /// reads it.
        /// </summary>
        private CommonClass m_CommonClass;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFields));
            this.btnInsert = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.tabFoot = new System.Windows.Forms.TabPage();
            this.listFoot = new System.Windows.Forms.ListView();
            this.tabHead = new System.Windows.Forms.TabPage();
            this.listHead = new System.Windows.Forms.ListView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabArticle = new System.Windows.Forms.TabPage();
            this.listArticle = new System.Windows.Forms.ListView();
            this.tabText = new System.Windows.Forms.TabPage();
            this.listText = new System.Windows.Forms.ListView();
            this.tabFoot.SuspendLayout();
            this.tabHead.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabArticle.SuspendLayout();
            this.tabText.SuspendLayout();
            this.SuspendLayout();
            //
            // btnInsert
            //
            this.btnInsert.Location = new System.Drawing.Point(164, 351);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new System.Drawing.Size(75, 23);
            this.btnInsert.TabIndex = 1;
            this.btnInsert.Text = "Infoga";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new EventHandler(btnInsert_Click);
            //
            // btnClose
            //
            this.btnClose.Location = new System.Drawing.Point(245, 351);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Stäng";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(btnClose_Click);
            //
            // tabFoot
            //
            this.tabFoot.Controls.Add(this.listFoot);
            this.tabFoot.Location = new System.Drawing.Point(4, 22);
            this.tabFoot.Name = "tabFoot";
            this.tabFoot.Padding = new System.Windows.Forms.Padding(3);
            this.tabFoot.Size = new System.Drawing.Size(303, 311);
            this.tabFoot.TabIndex = 1;
            this.tabFoot.Text = "Fot";
            this.tabFoot.UseVisualStyleBackColor = true;
            //
            // listFoot
            //
            this.listFoot.GridLines = true;
            this.listFoot.Location = new System.Drawing.Point(6, 6);
            this.listFoot.MultiSelect = false;
            this.listFoot.Name = "listFoot";
            this.listFoot.ShowGroups = false;
            this.listFoot.Size = new System.Drawing.Size(289, 299);
            this.listFoot.TabIndex = 1;
            this.listFoot.UseCompatibleStateImageBehavior = false;
            this.listFoot.View = System.Windows.Forms.View.Details;
            //
            // tabHead
            //
            this.tabHead.Controls.Add(this.listHead);
            this.tabHead.Location = new System.Drawing.Point(4, 22);
            this.tabHead.Name = "tabHead";
            this.tabHead.Padding = new System.Windows.Forms.Padding(3);
            this.tabHead.Size = new System.Drawing.Size(303, 311);
            this.tabHead.TabIndex = 0;
            this.tabHead.Text = "Huvud";
            this.tabHead.UseVisualStyleBackColor = true;
            //
            // listHead
            //
            this.listHead.GridLines = true;
            this.listHead.Location = new System.Drawing.Point(6, 6);
            this.listHead.MultiSelect = false;
            this.listHead.Name = "listHead";
            this.listHead.ShowGroups = false;
            this.listHead.Size = new System.Drawing.Size(289, 299);
            this.listHead.TabIndex = 0;
            this.listHead.UseCompatibleStateImageBehavior = false;
            this.listHead.View = System.Windows.Forms.View.Details;
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabHead);
            this.tabControl1.Controls.Add(this.tabArticle);
            this.tabControl1.Controls.Add(this.tabText);
            this.tabControl1.Controls.Add(this.tabFoot);
            this.tabControl1.Location = new System.Drawing.Point(9, 9);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(311, 337);
            this.tabControl1.TabIndex = 3;
            //
            // tabArticle
            //
            this.tabArticle.Controls.Add(this.listArticle);
            this.tabArticle.Location = new System.Drawing.Point(4, 22);
            this.tabArticle.Name = "tabArticle";
            this.tabArticle.Size = new System.Drawing.Size(303, 311);
            this.tabArticle.TabIndex = 2;
            this.tabArticle.Text = "Artikelrad";
            this.tabArticle.UseVisualStyleBackColor = true;
            //
            // listArticle
            //
            this.listArticle.GridLines = true;
            this.listArticle.Location = new System.Drawing.Point(6, 6);
            this.listArticle.MultiSelect = false;
            this.listArticle.Name = "listArticle";
            this.listArticle.ShowGroups = false;
            this.listArticle.Size = new System.Drawing.Size(289, 299);
            this.listArticle.TabIndex = 1;
            this.listArticle.UseCompatibleStateImageBehavior = false;
            this.listArticle.View = System.Windows.Forms.View.Details;
            //
            // tabText
            //
            this.tabText.Controls.Add(this.listText);
            this.tabText.Location = new System.Drawing.Point(4, 22);
            this.tabText.Name = "tabText";
            this.tabText.Size = new System.Drawing.Size(303, 311);
            this.tabText.TabIndex = 3;
            this.tabText.Text = "Textrad";
            this.tabText.UseVisualStyleBackColor = true;
            //
            // listText
            //
            this.listText.GridLines = true;
            this.listText.Location = new System.Drawing.Point(7, 6);
            this.listText.MultiSelect = false;
            this.listText.Name = "listText";
            this.listText.ShowGroups = false;
            this.listText.Size = new System.Drawing.Size(289, 299);
            this.listText.TabIndex = 2;
            this.listText.UseCompatibleStateImageBehavior = false;
            this.listText.View = System.Windows.Forms.View.Details;
            //
            // FormFields
            //
            this.BackColor = System.Drawing.Color.LightGray;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(331, 378);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnInsert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormFields";
            this.Text = " Pyramid - Infoga fält ";
            this.TopMost = true;
            this.Load += new EventHandler(FormFields_Load);
            this.tabFoot.ResumeLayout(false);
            this.tabHead.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabArticle.ResumeLayout(false);
            this.tabText.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public FormFields(CommonClass commonClass)
        {
            InitializeComponent();
            this.m_CommonClass = commonClass;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each list gets its own header objects and a 300-pixel second column. Keys are copied
        /// into an int array and sorted, so rows appear in numeric order, such as 2, 10, 100 rather
        /// than the string order 10, 100, 2. The copy into int[] requires the collection keys to be
        /// ints.
        /// </summary>
        private void FormFields_Load(object sender, EventArgs e)
        {
            System.Windows.Forms.ColumnHeader colH1 = new ColumnHeader();
            System.Windows.Forms.ColumnHeader colH2 = new ColumnHeader();
            System.Windows.Forms.ColumnHeader colH3 = new ColumnHeader();
            System.Windows.Forms.ColumnHeader colH4 = new ColumnHeader();

            colH1.Text = "Datanummer";
            colH2.Text = "Benämning";
            colH3.Text = "Datanummer";
            colH4.Text = "Benämning";

            listHead.Columns.Add(colH1);
            listHead.Columns.Add(colH2);
            listHead.Columns[1].Width = 300;
            int[] headKeys = new int[m_CommonClass.headDnrs.Count];

            m_CommonClass.headDnrs.Keys.CopyTo(headKeys,0);
            Array.Sort(headKeys);
            ListViewItem item;
            for (int i = 0; i < headKeys.Length; i++)
            {
                item = listHead.Items.Add(headKeys[i].ToString());
                // The number goes in the first column and the name in the second; btnInsert_Click
                // later reads the first column's Text as the data number.
                CommonClass.dnrType dnrOut = (CommonClass.dnrType)m_CommonClass.headDnrs[headKeys[i]];
                item.SubItems.Add(dnrOut.name);
            }

            listFoot.Columns.Add(colH3);
            listFoot.Columns.Add(colH4);
            listFoot.Columns[1].Width = 300;

            int[] footKeys = new int[m_CommonClass.footDnrs.Count];
            m_CommonClass.footDnrs.Keys.CopyTo(footKeys, 0);
            Array.Sort(footKeys);
            for (int i = 0; i < footKeys.Length; i++)
            {
                item = listFoot.Items.Add(footKeys[i].ToString());
                CommonClass.dnrType dnrOut = (CommonClass.dnrType)m_CommonClass.footDnrs[footKeys[i]];
                item.SubItems.Add(dnrOut.name);
            }

            System.Windows.Forms.ColumnHeader colA1 = new ColumnHeader();
            System.Windows.Forms.ColumnHeader colA2 = new ColumnHeader();
            colA1.Text = "Datanummer";
            colA2.Text = "Benämning";
            listArticle.Columns.Add(colA1);
            listArticle.Columns.Add(colA2);
            listArticle.Columns[1].Width = 300;
            int[] articleKeys = new int[m_CommonClass.myRows.artRowDescr.Count];
            m_CommonClass.myRows.artRowDescr.Keys.CopyTo(articleKeys, 0);
            Array.Sort(articleKeys);
            for (int i = 0; i < articleKeys.Length; i++)
            {
                item = listArticle.Items.Add(articleKeys[i].ToString());
                CommonClass.dnrType dnrOut = (CommonClass.dnrType)m_CommonClass.myRows.artRowDescr[articleKeys[i]];
                item.SubItems.Add(dnrOut.name);
            }

            System.Windows.Forms.ColumnHeader colT1 = new ColumnHeader();
            System.Windows.Forms.ColumnHeader colT2 = new ColumnHeader();
            colT1.Text = "Datanummer";
            colT2.Text = "Benämning";
            listText.Columns.Add(colT1);
            listText.Columns.Add(colT2);
            listText.Columns[1].Width = 300;

            int[] textKeys = new int[m_CommonClass.myRows.textRowDescr.Count];
            m_CommonClass.myRows.textRowDescr.Keys.CopyTo(textKeys, 0);
            Array.Sort(textKeys);
            for (int i = 0; i < textKeys.Length; i++)
            {
                item = listText.Items.Add(textKeys[i].ToString());
                CommonClass.dnrType dnrOut = (CommonClass.dnrType)m_CommonClass.myRows.textRowDescr[textKeys[i]];
                item.SubItems.Add(dnrOut.name);
            }
            // Double-click handlers are attached only after all lists are filled, and all four
            // lists share one handler.
            listHead.DoubleClick += new EventHandler(this.fieldsListControl_DoubleClick);
            listFoot.DoubleClick += new EventHandler(this.fieldsListControl_DoubleClick);
            listArticle.DoubleClick += new EventHandler(this.fieldsListControl_DoubleClick);
            listText.DoubleClick += new EventHandler(this.fieldsListControl_DoubleClick);
        }

        /// <summary>
        /// Routes a double-click down the same path as the Insert button; btnInsert_Click ignores the
        /// sender and works from the selected tab and that list's selection.
        /// </summary>
        private void fieldsListControl_DoubleClick(object sender, EventArgs e)
        {
            this.btnInsert_Click(sender, e);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void listBox1_SelectedIndexChanged_1(object sender, EventArgs e)
        {
             
        }
        /// <summary>
        /// Maps the selected tab's name to a field prefix and takes the chosen row's number, so
        /// head row 12 becomes PYOF_HUVUD_12 before the suffix is added. With no row selected,
        /// SelectedItems[0] throws and the empty catch swallows it. sUse then stays empty and
        /// nothing is inserted.
        /// </summary>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            string sUse = "";
            string sDesc = "";
            string chosenTab = tabControl1.SelectedTab.Name;
            
            try
            {
                if (chosenTab == "tabHead")
                {
                    sUse = listHead.SelectedItems[0].Text;
                    sDesc = "PYOF_HUVUD_";
                }
                else if (chosenTab == "tabFoot")
                {
                    sUse = listFoot.SelectedItems[0].Text;
                    sDesc = "PYOF_FOT_";
                }
                else if (chosenTab == "tabArticle")
                {
                    sUse = listArticle.SelectedItems[0].Text;
                    sDesc = "PYOF_ARTRAD_";
                }
                else if (chosenTab == "tabText")
                {
                    sUse = listText.SelectedItems[0].Text;
                    sDesc = "PYOF_TEXT_";
                    
                }
            }
            catch
            {
            }

            if (sUse != "")
            {
                sDesc += sUse;
                try
                {
                    // The suffix is settled before insertion because AddInputFieldToDocument
                    // receives the final name; an exception from either call ends in the same
                    // error box.
                    AdjustFormFieldName(ref sDesc);
                    m_CommonClass.AddInputFieldToDocument(sDesc);
                }
                catch(Exception)
                {
                    m_CommonClass.ShowErrorBox("Kan inte lägga till fältet i markerad position. (089)");
                }

            }
        }
        /// <summary>
        /// Appends _1, _2 and so on to the name and asks CommonClass.FieldNameIsFree about
        /// each candidate, stopping at the first one for which it returns true; that candidate
        /// replaces the input through ref. For PYOF_FOT_5 the first try is PYOF_FOT_5_1, and j
        /// grows only while the call returns false.
        /// </summary>
        private void AdjustFormFieldName(ref string sIn)
        {
            // Use this method to guarantee that we have a unique form fieldname
            int j = 1;
            bool firstOKTry = false;
            string orgFieldName = "";
            while (firstOKTry == false)
            {
                orgFieldName = sIn + "_" + j.ToString();
                firstOKTry = m_CommonClass.FieldNameIsFree(orgFieldName);
                j += 1;
            }
            sIn = orgFieldName;
        }

        /// <summary>
        /// Handlers receive the sending object and a MsgArgs carrying an exception, a message and
        /// the KillProcess flag.
        /// </summary>
        public delegate void SendMessageDelegate(object sender,MsgArgs args);

        public event SendMessageDelegate SendMessage;

        // The MsgArgs class definition.
        public class MsgArgs : EventArgs
        {
            // Variables that holds the values.
            private Exception ex;
            private string msg;
            private bool killPr;

            // Constructor which takes the values.
            public MsgArgs(Exception ex,string msg, bool killPr)
            {
                // The values are assigned only here and exposed through get-only properties, so an
                // instance cannot change after construction.
                this.ex = ex;
                this.msg = msg;
                this.killPr = killPr;
            }

            // Properties that return the values.
            public Exception Ex
            {
                get
                {
                    return ex;
                }
            }

            public string Msg
            {
                get
                {
                    return msg;
                }
            }
            public bool KillProcess
            {
                get
                {
                    return killPr;
                }
            }
        }
    }
}
