/*
 * The window of a stand-in office program. It runs as a process of its own, so that it stays open
 * after the program that drives the stand-in ends, until the user closes it, as the office
 * program's window does. The stand-in writes the title and the text to a file that the window
 * reads again whenever it changes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OfficeDocument
{
    /// <summary>The stand-in's side of one document window.</summary>
    public class WindowProcess
    {
        private string file;
        private Process process;

        /// <summary>Shows the window, or brings it up to date, with title and text.</summary>
        public void Show(string title, string text)
        {
            if (file == null)
                file = Path.GetTempFileName();
            File.WriteAllText(file + ".ny", title + "\n" + text);
            File.Copy(file + ".ny", file, true);
            if (process != null)
                return;
            process = Process.Start(new ProcessStartInfo("mono",
                "\"" + typeof(DocumentWindow).Assembly.Location + "\" \"" + file + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // The window has been shown when it says so.
            process.StandardOutput.ReadLine();
        }
    }

    public class DocumentWindow : Form
    {
        private readonly string file;
        private readonly TextBox textBox = new TextBox();
        private readonly Timer timer = new Timer();
        private string read;

        private DocumentWindow(string file)
        {
            this.file = file;
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.Dock = DockStyle.Fill;
            textBox.Font = new Font(FontFamily.GenericMonospace, 10);
            Controls.Add(textBox);
            ClientSize = new Size(760, 520);
            ShowFile(null, EventArgs.Empty);
            timer.Interval = 200;
            timer.Tick += ShowFile;
            timer.Start();
            Shown += delegate { Console.WriteLine("shown"); Console.Out.Flush(); };
        }

        private void ShowFile(object sender, EventArgs e)
        {
            try
            {
                string now = File.ReadAllText(file);
                if (now == read)
                    return;
                read = now;
                string[] content = now.Split(new[] { '\n' }, 2);
                Text = content[0];
                textBox.Text = content[1].Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                textBox.Select(0, 0);
            }
            catch (IOException)
            {
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new DocumentWindow(args[0]));
        }
    }
}
