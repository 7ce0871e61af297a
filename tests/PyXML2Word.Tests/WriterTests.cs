using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PyXML2Word.Tests
{
    /// <summary>Jobs 4 and 6 with OpenOffice/LibreOffice Writer (its stand-in), and the rules of OpenOfficeWriter.cs they rest on.</summary>
    public class WriterTests : OfficeTests
    {
        public WriterTests() : base(" - LibreOffice Writer$")
        {
        }

        [Fact]
        public void FillSavesTheExampleAsMsWord97()
        {
            string document = Path.Combine(folder, "dokument", "offert.docx");
            CommonClass p = Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.ott"), document, "-", "O", Dialogs.Example("bilder") + "/");
            Dialogs d = Dialogs.Run(p.StartUpSession);

            Assert.Empty(d.Seen);
            Assert.False(File.Exists(document));
            Assert.Equal(
                "Offert\n\n" +
                "[bild: logo.png]\n" +
                "Kund: Byggmästarna i Umeå AB\n" +
                "| Vår referens | Anna Berg |\n" +
                "Offert 1089 den 2026-12-18. Offerten gäller till och med 2027-01-31.\n" +
                "| Artikel | Benämning | Antal | Belopp |\n" +
                "| 10-200 | Skruv 4x40 | 500 | 450,00 |\n" +
                "|  | Leverans vecka 3 |  |  |\n" +
                "| 10-310 | Spik 2,8x75 | 2000 | 1 180,00 |\n" +
                "| 22-015 | Vinkelbeslag | 40 | 396,00 |\n" +
                "|  | Fri frakt över 2 000 kr |  |  |\n" +
                "Summa: 2 026,00 kr\n" +
                "Betalningsvillkor: 30 dagar netto\n\n" +
                "Tack för förfrågan!", View(Path.ChangeExtension(document, ".doc")));
        }

        [Fact]
        public void OnlyRowTwoAndThreeOfTheFirstArticleTableHoldArticleAndTextColumns()
        {
            Directory.CreateDirectory(folder);
            string template = Path.Combine(folder, "mall.odt"), document = Path.Combine(folder, "ut.odt");
            File.WriteAllText(template, "<document><header/><table><row><cell><field name=\"PYOF_ARTRAD_201_1\"/></cell><cell>Rubrik</cell></row>" +
                "<row><cell/><cell><field name=\"PYOF_ARTRAD_200_1\"/></cell></row><row><cell><field name=\"PYOF_TEXT_300_1\"/></cell><cell/></row></table>" +
                "<table><row><cell><field name=\"PYOF_ARTRAD_202_1\"/></cell><cell>[D100][D202]</cell></row></table><footer/></document>");
            Dialogs d = Dialogs.Run(Start(Dialogs.Example("offert.xml"), template, document, "-", "O").StartUpSession);

            Assert.Empty(d.Seen);
            Assert.Equal("\n\n| {PYOF_ARTRAD_201_1} | Rubrik |\n|  | 10-200 |\n| Leverans vecka 3 |  |\n|  | 10-310 |\n|  | 22-015 |\n" +
                "| Fri frakt över 2 000 kr |  |\n| {PYOF_ARTRAD_202_1} | 1089 |\n\n", View(document));
        }

        [Fact]
        public void EditTemplateBehindTheToolbar()
        {
            CommonClass p = Start(Dialogs.Example("offert.xml"), Dialogs.Example("mall.ott"), "-", "EDIT", "O");
            bool[] names = null;
            Dialogs d = Dialogs.Run(p.StartUpSession, form =>
            {
                if (form is FormMain)
                {
                    Dialogs.Click(form, "Fält   ");
                    names = new[] { p.GetOpenOffice.FormNameExists("PYOF_HUVUD_101_2"), p.GetOpenOffice.FormNameExists("PYOF_HUVUD_101_3") };
                    Dialogs.Click(form, " Ta bort");
                    Dialogs.CloseWindows("^mall.ott - LibreOffice Writer$");
                    return true;
                }
                if (form is FormFields)
                {
                    ListView list = (ListView)form.Controls.Find("listHead", true)[0];
                    list.Items[1].Selected = true;
                    Dialogs.Click(form, "Infoga");
                    Dialogs.Click(form, "Infoga");
                    Dialogs.Click(form, "Stäng");
                    return true;
                }
                return false;
            });

            Assert.Equal(new[] { true, true }, names);
            Assert.Equal(3, d.Seen.Count);
            Assert.StartsWith(":-)\nÄnnu ej implementerat!\n", d.Seen[2]);
            Assert.Equal(0, p.FindWindow());
        }
    }
}
