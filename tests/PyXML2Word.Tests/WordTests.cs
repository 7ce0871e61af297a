using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PyXML2Word.MsOffice;
using Xunit;

namespace PyXML2Word.Tests
{
    /// <summary>Jobs 3, 5 and 8 with MS Word (its stand-in), and the rules of Word.cs they rest on.</summary>
    public class WordTests : OfficeTests
    {
        public WordTests() : base(" - Microsoft Word$")
        {
        }

        /// <summary>The title of Word's window that matches pattern, once it does (a window takes a moment).</summary>
        private static string WordWindow(string pattern)
        {
            string found = null;
            for (int i = 0; i < 25 && found == null; i++)
            {
                System.Threading.Thread.Sleep(200);
                WinApi.NativeMethods.EnumWindows((hwnd, lParam) =>
                {
                    StringBuilder title = new StringBuilder(512);
                    WinApi.NativeMethods.GetWindowText(hwnd, title, title.Capacity);
                    if (System.Text.RegularExpressions.Regex.IsMatch(title.ToString(), pattern))
                        found = title.ToString();
                    return found == null;
                }, 0);
            }
            return found;
        }

        internal const string FilledExample =
            "Offert 1089 den 2026-12-18\n\n" +
            "[bild: logo.png]\n" +
            "Kund: Byggmästarna i Umeå AB\n" +
            "| Vår referens | Anna Berg |\n" +
            "Offerten gäller till och med 2027-01-31.\n" +
            "| Artikel | Benämning | Antal | Belopp |\n" +
            "| 10-200 | Skruv 4x40 | 500 | 450,00 |\n" +
            "|  | Leverans vecka 3 |  |  |\n" +
            "| 10-310 | Spik 2,8x75 | 2000 | 1 180,00 |\n" +
            "| 22-015 | Vinkelbeslag | 40 | 396,00 |\n" +
            "|  | Fri frakt över 2 000 kr |  |  |\n" +
            "Summa: 2 026,00 kr\n\n" +
            "Betalningsvillkor: 30 dagar netto";

        [Fact]
        public void FillSavesTheExampleAndShowsItInWord()
        {
            string document = Path.Combine(folder, "dokument", "offert.doc");
            CommonClass p = Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.dot"), document, "-", "-", Dialogs.Example("bilder") + "/");
            Dialogs d = Dialogs.Run(p.StartUpSession);

            Assert.Empty(d.Seen);
            Assert.Equal(FilledExample, View(document));
            Assert.Contains("<p><picture src=\"" + Dialogs.Example("bilder") + "/logo.png\" /></p>", File.ReadAllText(document));
            Assert.DoesNotContain("<field", File.ReadAllText(document));
            Assert.NotNull(WordWindow("^offert.doc - Microsoft Word$"));

            Dialogs.CloseWindows(" - Microsoft Word$");
            Dialogs.Run(Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.dot")).StartUpSession);
            Assert.NotNull(WordWindow("^Dokument[0-9]+ - Microsoft Word$"));
        }

        [Fact]
        public void WithoutAnArticleTableFieldsAndTextsAreStillFilled()
        {
            Directory.CreateDirectory(folder);
            string[] templates =
            {
                "<document><header>[D100] [d102]<textbox>[D101][D12345]</textbox></header><p><field name=\"PYOF_HUVUD_101_1\"/>;<field name=\"PYOF_FOT_401_2\"/>;" +
                    "<field name=\"XYOF_HUVUD_101_1\"/>;<field name=\"PYOF_HUVUD_X_1\"/>;<field name=\"PYOF_HUVUD_999_1\">kvar</field></p>" +
                    "<footer>[D401][D12345]</footer></document>",
                "<document><p>[D103]</p><table><row><cell><field name=\"PYOF_FOT_400_1\"/></cell><cell>[D100]</cell></row></table><footer/></document>"
            };
            string[] filled =
            {
                "1089 2026-12-18[textruta: Byggmästarna i Umeå AB]\n\nByggmästarna i Umeå AB;30 dagar netto;{XYOF_HUVUD_101_1};{PYOF_HUVUD_X_1};kvar\n\n30 dagar netto",
                "\n\nAnna Berg\n| 2 026,00 | 1089 |\n\n"
            };
            for (int i = 0; i < templates.Length; i++)
            {
                string template = Path.Combine(folder, "mall" + i + ".dot"), document = Path.Combine(folder, "ut" + i + ".doc");
                File.WriteAllText(template, templates[i]);
                Dialogs d = Dialogs.Run(Start(Dialogs.Example("offert.xml"), template, document).StartUpSession);
                Assert.Empty(d.Seen);
                Assert.Equal(filled[i], View(document));
            }
        }

        [Fact]
        public void MissingTemplateShowsError093()
        {
            Dialogs d = Dialogs.Run(Start(Dialogs.Example("offert.xml"), Path.Combine(folder, "saknas.dot"), Path.Combine(folder, "ut.doc")).StartUpSession);
            Assert.Single(d.Seen);
            Assert.Contains("Kunde inte skapa word-dokument. Kontrollera sökvägen till mallen som skickats in. (093)", d.All);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void EditTemplateBehindTheToolbar()
        {
            // The help text lies beside the program, which here is the test host.
            string helpFile = Path.Combine(Application.StartupPath, "xmlhelp.rtf");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(WordTests).Assembly.Location), "xmlhelp.rtf"), helpFile, true);
            CommonClass p = Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.dot"), "-", "EDIT");
            Word word = null;
            string help = null;
            Dialogs d = Dialogs.Run(p.StartUpSession, form =>
            {
                if (form is FormMain)
                {
                    word = p.GetMsWord;
                    Dialogs.Click(form, "Fält   ");
                    Assert.True(word.FormNameExists("PYOF_HUVUD_101_2"));
                    Assert.True(word.FormNameExists("PYOF_HUVUD_101_3"));
                    Dialogs.Click(form, " Ta bort");
                    Assert.False(word.FormNameExists("PYOF_HUVUD_101_3"));
                    Dialogs.Click(form, "Hjälp");
                    Dialogs.Click(form, "  Avsluta");
                    return true;
                }
                if (form is FormFields)
                {
                    Dialogs.Click(form, "Infoga");
                    ListView list = (ListView)form.Controls.Find("listHead", true)[0];
                    list.Items[1].Selected = true;
                    Dialogs.Click(form, "Infoga");
                    Dialogs.Click(form, "Infoga");
                    Dialogs.Click(form, "Stäng");
                    return true;
                }
                help = Dialogs.TextOf(form);
                Dialogs.Click(form, "Ok");
                return true;
            });

            Assert.Equal(3, d.Seen.Count);
            Assert.Contains("Huvud\n100\nOffertnummer\n101\nKundnamn\n102\nOffertdatum\n103\nVår referens\n104\nLogotyp\n", d.Seen[1]);
            Assert.Contains("Artikelrad\n200\nArtikelnummer\n201\nBenämning\n202\nAntal\n203\nBelopp\n", d.Seen[1]);
            Assert.StartsWith("Pyramid - Hjälp", help);
            Assert.Contains("Ta bort tar bort det som är markerat i dokumentet.", help);
            File.Delete(helpFile);
            Assert.NotEqual(0, p.FindWindow());

            // Closing Word's window closes the toolbar too.
            p = Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.dot"), "-", "EDIT");
            d = Dialogs.Run(p.StartUpSession, form =>
            {
                Dialogs.CloseWindows("^mall.dot - Microsoft Word$");
                return true;
            });
            Assert.Single(d.Seen);
            Assert.Equal(0, p.FindWindow());
        }
    }
}
