/*
 * Presents an exception in a modal dialog that lists the run settings from
 * CommonClass.ProgramInputArgs, optional extra text, and a report of the exception and its inner
 * exceptions. The constructor is private, so the static Show method is the only way to create the
 * dialog. The constructor builds the whole text once into descriptionLabel. The label sits in an
 * auto-scrolling panel so long stack traces can be scrolled, and the copy button puts that same
 * text on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace PyXML2Word
{
    /// <summary>
    /// A Windows Forms based exception dialog that allows easier
    /// formatting and better message/inner exception copying than
    /// the MessageBox.
    /// </summary>
    public class ExceptionBox : Form
    {
        private Button OKButton;
        private Button copyToClipBoardButton;
        private Panel scrollPanel;
        private Label descriptionLabel;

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
            this.OKButton = new System.Windows.Forms.Button();
            this.copyToClipBoardButton = new System.Windows.Forms.Button();
            this.scrollPanel = new System.Windows.Forms.Panel();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.scrollPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // OKButton
            //
            this.OKButton.Location = new System.Drawing.Point(333, 241);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new EventHandler(OKButton_Click);
            //
            // copyToClipBoardButton
            //
            this.copyToClipBoardButton.Location = new System.Drawing.Point(12, 241);
            this.copyToClipBoardButton.Name = "copyToClipBoardButton";
            this.copyToClipBoardButton.Size = new System.Drawing.Size(113, 23);
            this.copyToClipBoardButton.TabIndex = 1;
            this.copyToClipBoardButton.Text = "Kopiera till Urklipp";
            this.copyToClipBoardButton.UseVisualStyleBackColor = true;
            this.copyToClipBoardButton.Click += new EventHandler(copyToClipBoardButton_Click);
            //
            // scrollPanel
            //
            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.BackColor = System.Drawing.Color.White;
            this.scrollPanel.Controls.Add(this.descriptionLabel);
            this.scrollPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.scrollPanel.Location = new System.Drawing.Point(0, 0);
            this.scrollPanel.Name = "scrollPanel";
            this.scrollPanel.Size = new System.Drawing.Size(420, 224);
            this.scrollPanel.TabIndex = 2;
            //
            // descriptionLabel
            //
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(12, 9);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(90, 13);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "(descriptionLabel)";
            //
            // ExceptionBox
            //
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 276);
            this.Controls.Add(this.scrollPanel);
            this.Controls.Add(this.copyToClipBoardButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new EventHandler(ExceptionBox_Load);
            this.scrollPanel.ResumeLayout(false);
            this.scrollPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components = null;

        private ExceptionBox(Exception ex, string xtraInfo, CommonClass.ProgramInputArgs programInputArgs)
        {
            // When extra info is given it is followed by a row of 125 dashes, because PadLeft pads
            // the single dash out to a total width of 125; an empty string adds nothing at all.
            string xtraInfoLine = (xtraInfo != "") ? xtraInfo + "\n" + "-".PadLeft(125,'-') + "\n": "";

            InitializeComponent();
            // The window title shows the exception's Source.
            this.Text = ex.Source;


            // Booleans are printed as Ja/Nej, and the document file name appears only when
            // gbEditTemplate is false; in template-editing mode the Dokument line stays empty.
            string res = "OpenOffice/LibreOffice: " + (programInputArgs.gbOpenOffice ? "Ja" : "Nej") + "\nEditera mall: " +
                (programInputArgs.gbEditTemplate ? "Ja" : "Nej") + "\nMallnamn: " + programInputArgs.gsWordTemplateName + "\nXML-fil: " +
                programInputArgs.gsXMLFileName + "\nDokument: " + ((!programInputArgs.gbEditTemplate) ? programInputArgs.gsWordDocFileName : "") +
                "\n\n";
                
                descriptionLabel.Text = xtraInfoLine + res + GetDescription(ex);
        }

        /// <summary>
        /// Builds the report recursively: message, type name, then fields specific to a few
        /// exception types, then one line per stack frame, then the inner exception's own report
        /// under a heading.
        /// </summary>
        private string GetDescription(Exception ex)
        {
            // Create a nice description of the exception - get
            // all the relevant information out of it into text
            string description = ex.Message + "\n" + "\n" + ex.GetType().Name + "\n";

            // Provide ErrorCode for ExternalExceptions
            ExternalException extEx = ex as ExternalException;
            if (extEx != null)
            {
                // Prints the code both as lowercase hex and as decimal, so an ErrorCode of -1
                // gives 0xffffffff (-1).
                description += "ErrorCode: 0x" + extEx.ErrorCode.ToString("x") +
                    " (" + extEx.ErrorCode.ToString() + ")\n";
            }

            // Provide FileName/FusionLog for FileNotFoundExceptions
            FileNotFoundException fnfEx = ex as FileNotFoundException;
            if (fnfEx != null)
            {
                description += "FileName: " + fnfEx.FileName + '\n';
                description += "FusionLog: " + fnfEx.FusionLog + '\n';
            }

            // Provide FileName/FusionLog for FileLoadExceptions
            FileLoadException flEx = ex as FileLoadException;
            if (flEx != null)
            {
                description += "FileName: " + flEx.FileName + '\n';
                description += "FusionLog: " + flEx.FusionLog + '\n';
            }

            // Provide ParamName for ArgumentExceptions
            ArgumentException aEx = ex as ArgumentException;
            if (aEx != null)
            {
                description += "ParamName: " + aEx.ParamName + '\n';
            }

            // Get the call stack of the exception
            description += '\n';
            // Passing true asks for file and line info; without debug symbols the file name prints
            // empty and the line number as 0, giving lines such as Main (:0).
            StackTrace stackTrace = new StackTrace(ex, true);
            if (stackTrace.FrameCount > 0)
            {
                StackFrame[] frames = stackTrace.GetFrames();
                for (int i = 0; i < frames.Length; ++i)
                {
                    StackFrame frame = frames[i];
                    string fileName = Path.GetFileName(frame.GetFileName());
                    // Mono gives no method for its wrapper frames.
                    description += string.Format("{0} ({1}:{2})\n",
                        frame.GetMethod()?.Name,
                        fileName, frame.GetFileLineNumber());
                }
            }

            // If available, get the inner exception
            if (ex.InnerException != null)
                description += "\nInre undantag:\n" + GetDescription(ex.InnerException);
            
            return description;
        }

        /// <summary>
        /// Shows the given exception in this exception dialog box.
        /// </summary>
        public static void Show(Exception ex,string extraInfo, CommonClass.ProgramInputArgs programInputArgs)
        {
            // ShowDialog blocks the caller until the user presses OK or closes the window.
            using (ExceptionBox dialog = new ExceptionBox(ex, extraInfo, programInputArgs))
                dialog.ShowDialog();
        }
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void copyToClipBoardButton_Click(object sender, EventArgs e)
        {
            // Copies exactly the label text, so the extra info, settings and every nested
            // exception report end up on the clipboard together.
            Clipboard.SetDataObject(descriptionLabel.Text);
        }
        private void ExceptionBox_Load(object sender, EventArgs e)
        {

        }
    }
}
