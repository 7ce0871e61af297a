using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PyXML2Word.Tests
{
    /// <summary>Jobs 1, 2, 7 and 8: the start of a session as Program.Main runs it.</summary>
    public class StartTests : IDisposable
    {
        private readonly string ini = Path.Combine(Application.StartupPath, "pyxml2wd.ini");

        public StartTests()
        {
            Dispose();
        }

        /// <summary>A new process's start: no ini file and CommonClass's static state unset.</summary>
        public void Dispose()
        {
            File.Delete(ini);
            typeof(CommonClass).GetField("standalone", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(CommonClass).GetField("inParsFriendlyString", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
            CommonClass.doLog = false;
        }

        [Fact]
        public void NoArgumentsOrHelpShowsTheParameters()
        {
            foreach (string[] args in new[] { new string[0], new[] { "a.xml", "-h" } })
            {
                Dispose();
                bool go = true;
                Dialogs d = Dialogs.Run(() => go = new CommonClass().DoInitialStuffAndThenContinue(args));
                Assert.False(go);
                Assert.Single(d.Seen);
                Assert.StartsWith("Pyramid\n", d.All);
                Assert.Contains("6. Sökväg till mapp för bilder", d.All);
                Assert.Contains(args.Length == 0 ? "<Tom input-sträng>" : "a.xml\n-h", d.All);
            }
        }

        [Fact]
        public void MissingTemplateOrXmlPathStops()
        {
            bool go = true;
            Dialogs d = Dialogs.Run(() => go = new CommonClass().DoInitialStuffAndThenContinue(new[] { "order.xml" }));
            Assert.False(go);
            Assert.Contains("Sökväg till Word-mall saknas. Bearbetning avbruten. (097).", d.All);
            Assert.Contains("Programmet hanterar följande input-parametrar", d.All);

            d = Dialogs.Run(() => go = new CommonClass().DoInitialStuffAndThenContinue(new[] { "", "mall.dot" }));
            Assert.False(go);
            Assert.Contains("(096)", d.All);
        }

        [Fact]
        public void StandaloneIniGivesTheArgumentsAfterTheDebugBox()
        {
            File.WriteAllText(ini, "[startup]\r\ndebug = 1\r\nlog=1\r\nstandalone=1\r\nxmlpath=c:\\data\\order.xml\r\n" +
                "templatepath=mall.dot\r\ndocumentpath=ut.doc\r\nedit=1\r\nopenoffice=1\r\nbmppath=bilder/\r\n[other]\r\nxmlpath=fel.xml\r\n");
            CommonClass p = new CommonClass();
            bool go = false;
            Dialogs d = Dialogs.Run(() => go = p.DoInitialStuffAndThenContinue(new[] { "ignored.xml" }));

            Assert.True(go);
            Assert.Single(d.Seen);
            Assert.StartsWith("Pyramid\nDebug mode. Tryck OK för att fortsätta.", d.All);
            Assert.True(CommonClass.doLog);
            CommonClass.ProgramInputArgs a = p.programInputArgs;
            Assert.Equal(new object[] { "c:\\data\\order.xml", "mall.dot", "ut.doc", true, true, "bilder/" },
                new object[] { a.gsXMLFileName, a.gsWordTemplateName, a.gsWordDocFileName, a.gbEditTemplate, a.gbOpenOffice, a.gsBmpPath });
        }

        [Fact]
        public void MissingXmlShowsTheExceptionBoxThatCopiesItsText()
        {
            CommonClass p = new CommonClass();
            string xml = Path.Combine(Application.StartupPath, "saknas.xml");
            Dialogs.Run(() => Assert.True(p.DoInitialStuffAndThenContinue(new[] { xml, "mall.dot", "-", "EDIT" })));
            string copied = null;
            Dialogs d = Dialogs.Run(p.StartUpSession, form =>
            {
                if (!(form is ExceptionBox))
                    return false;
                Dialogs.Click(form, "Kopiera till Urklipp");
                copied = Clipboard.GetText();
                Dialogs.Click(form, "OK");
                return true;
            });

            Assert.Contains("Fel vid inläsning av XML. Kontrollera sökvägen som skickats in. (052)", copied);
            Assert.Contains("Editera mall: Ja\nMallnamn: mall.dot\nXML-fil: " + xml, copied);
            Assert.Contains("FileNotFoundException", copied);
            Assert.Contains(copied, d.All);
        }
    }
}
