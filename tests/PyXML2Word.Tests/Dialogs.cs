using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PyXML2Word.Tests
{
    /// <summary>
    /// Runs a job on the test's thread and answers each form that opens meanwhile, as a user would:
    /// its text (caption, controls, the message of a message box) is kept, then the handler acts on
    /// it, or it is closed. The progress bar is left to the program.
    /// </summary>
    public class Dialogs
    {
        public readonly List<string> Seen = new List<string>();

        public static Dialogs Run(Action job, Func<Form, bool> handler = null)
        {
            Dialogs dialogs = new Dialogs();
            Exception failure = null;
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer timer = new Timer { Interval = 150 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (before.Contains(form) || !form.Visible || form is FormProgressBar)
                        continue;
                    before.Add(form);
                    dialogs.Seen.Add(TextOf(form));
                    // The answer comes from the form's message loop, so that a dialog that it
                    // opens is answered in its turn.
                    form.BeginInvoke((Action)delegate
                    {
                        try
                        {
                            if (handler == null || !handler(form))
                                form.Close();
                        }
                        catch (Exception e)
                        {
                            failure = failure ?? e;
                            form.Close();
                        }
                    });
                }
            };
            timer.Start();
            try
            {
                job();
            }
            finally
            {
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("Fel i en dialog", failure);
            return dialogs;
        }

        public string All
        {
            get { return string.Join("\n----\n", Seen); }
        }

        public static string TextOf(Control control)
        {
            List<string> texts = new List<string> { control.Text };
            for (Type t = control.GetType(); t.Assembly != typeof(Form).Assembly || !t.IsPublic; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(string))
                        texts.Add((string)f.GetValue(control));
            foreach (Control child in control.Controls)
                texts.Add(TextOf(child));
            if (control is ListView)
                foreach (ListViewItem item in ((ListView)control).Items)
                    texts.AddRange(item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
            return string.Join("\n", texts.Where(s => !string.IsNullOrEmpty(s)));
        }

        public static Control Find(Control parent, string text)
        {
            foreach (Control child in parent.Controls)
            {
                if (child.Text == text)
                    return child;
                Control found = Find(child, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void Click(Form form, string buttonText)
        {
            ((Button)Find(form, buttonText)).PerformClick();
        }

        /// <summary>A file of example/, the README's example input.</summary>
        public static string Example(string name)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Dialogs).Assembly.Location), "../../../../../example", name));
        }

        /// <summary>Closes the office program's windows whose titles match, as their user would.</summary>
        public static void CloseWindows(string title)
        {
            Process.Start(new ProcessStartInfo("xdotool", "search --name \"" + title + "\" windowkill %@") { UseShellExecute = false }).WaitForExit();
        }
    }
}
