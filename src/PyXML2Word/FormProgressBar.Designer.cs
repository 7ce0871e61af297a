using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace PyXML2Word
{
	public class FormProgressBar : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Timer timer1;
      	private System.ComponentModel.IContainer components = null;

		public FormProgressBar()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		private void FormProgressBar_Load(object sender, EventArgs e)
		{
		}
		
		void timer1_Tick(object sender, System.EventArgs e)
		{
            try
            {
                progressBar1.Value += 1;
                if (progressBar1.Value > 99)
                    progressBar1.Value = 0;
            }
            catch
            {
            }
		}

		void FormProgressBar_Shown(object sender, EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProgressBar));
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this.progressBar1.ForeColor = System.Drawing.Color.Blue;
			this.progressBar1.Location = new System.Drawing.Point(14, 15);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(266, 20);
			this.progressBar1.TabIndex = 0;
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(292, 71);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormProgressBar";
			this.Text = " Pyramid";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.FormProgressBar_Load);
			this.Shown += new System.EventHandler(this.FormProgressBar_Shown);
			this.ResumeLayout(false);
		}
	}
}
