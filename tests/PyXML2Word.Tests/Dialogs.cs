using System;
using System.Collections.Generic;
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
    /// it, or it is closed.
    /// </summary>
    public class Dialogs
    {
        public readonly List<string> Seen = new List<string>();

        public static Dialogs Run(Action job, Func<Form, bool> handler = null)
        {
            Dialogs dialogs = new Dialogs();
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer timer = new Timer { Interval = 150 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (before.Contains(form) || !form.Visible)
                        continue;
                    dialogs.Seen.Add(TextOf(form));
                    if (handler == null || !handler(form))
                    {
                        before.Add(form);
                        form.Close();
                    }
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
    }
}
