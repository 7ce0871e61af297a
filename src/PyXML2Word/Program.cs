/*
 * Entry point that enables visual styles, creates the shared CommonClass, and starts the session
 * only when its initial handling of the command-line arguments returns true.
 */
using System;
using System.Windows.Forms;
namespace PyXML2Word
{
    static class Program
    {
        /// <summary>
        /// Windows Forms dialogs and the clipboard require a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CommonClass p = new CommonClass();

            if (p.DoInitialStuffAndThenContinue(args))
                p.StartUpSession();
        }
    }
}
