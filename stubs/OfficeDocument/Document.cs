/*
 * The plain document format that the Word and Writer stand-ins share, whatever a file's extension:
 *   <document><header>Offert [D100]</header>
 *     <p>Kund: <field name="PYOF_HUVUD_101_1">text</field> <picture src="logo.png"/></p>
 *     <table><row><cell>Artikel</cell></row></table>
 *     <footer>...<textbox>[D401]</textbox></footer></document>
 * The header, the footer, each paragraph and each cell hold a line of text runs, fields,
 * pictures and text boxes, a text box holding a line of its own; the body holds paragraphs and
 * tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace OfficeDocument
{
    public abstract class Inline
    {
    }

    public class Run : Inline
    {
        public string Text;
    }

    public class Field : Inline
    {
        public string Name;
        public string Text = "";
    }

    public class Picture : Inline
    {
        public string Source;
    }

    /// <summary>A text box, whose text is not part of the line that holds it.</summary>
    public class Frame : Inline
    {
        public Line Content;
    }

    /// <summary>A header, footer, paragraph, cell or text box: a line of inlines.</summary>
    public class Line
    {
        public List<Inline> Inlines = new List<Inline>();

        public string Text
        {
            get
            {
                StringBuilder text = new StringBuilder();
                foreach (Inline inline in Inlines)
                {
                    if (inline is Run)
                        text.Append(((Run)inline).Text);
                    else if (inline is Field)
                        text.Append(((Field)inline).Text);
                }
                return text.ToString();
            }
            set
            {
                Inlines.Clear();
                if (!string.IsNullOrEmpty(value))
                    Inlines.Add(new Run { Text = value });
            }
        }

        /// <summary>The line as the document window shows it: an empty field by its name.</summary>
        public string View
        {
            get
            {
                return string.Concat(Inlines.Select(i => i is Run ? ((Run)i).Text
                    : i is Field ? (((Field)i).Text == "" ? "{" + ((Field)i).Name + "}" : ((Field)i).Text)
                    : i is Frame ? "[textruta: " + ((Frame)i).Content.View + "]"
                    : "[bild: " + Path.GetFileName(((Picture)i).Source) + "]"));
            }
        }
    }

    public class Row
    {
        public List<Line> Cells = new List<Line>();
    }

    public class Table
    {
        public List<Row> Rows = new List<Row>();
    }

    public class Document
    {
        public Line Header = new Line();
        public Line Footer = new Line();
        /// <summary>Paragraphs (Line) and tables (Table) in order.</summary>
        public List<object> Body = new List<object>();

        public IEnumerable<Table> Tables
        {
            get { return Body.OfType<Table>(); }
        }

        /// <summary>The lines of the body in document order, table cells row by row.</summary>
        public IEnumerable<Line> BodyLines
        {
            get
            {
                foreach (object block in Body)
                {
                    if (block is Line)
                        yield return (Line)block;
                    else
                        foreach (Row row in ((Table)block).Rows)
                            foreach (Line cell in row.Cells)
                                yield return cell;
                }
            }
        }

        /// <summary>The paragraph at the end of the body, where the insertion point stands.</summary>
        public Line LastParagraph
        {
            get
            {
                if (!(Body.LastOrDefault() is Line))
                    Body.Add(new Line());
                return (Line)Body.Last();
            }
        }

        public static Document Load(string path)
        {
            XElement root = XDocument.Load(path, LoadOptions.PreserveWhitespace).Root;
            Document document = new Document();
            foreach (XElement element in root.Elements())
            {
                if (element.Name == "header")
                    document.Header = ReadLine(element);
                else if (element.Name == "footer")
                    document.Footer = ReadLine(element);
                else if (element.Name == "p")
                    document.Body.Add(ReadLine(element));
                else if (element.Name == "table")
                {
                    Table table = new Table();
                    foreach (XElement row in element.Elements("row"))
                    {
                        Row r = new Row();
                        r.Cells.AddRange(row.Elements("cell").Select(ReadLine));
                        table.Rows.Add(r);
                    }
                    document.Body.Add(table);
                }
            }
            return document;
        }

        private static Line ReadLine(XElement element)
        {
            Line line = new Line();
            foreach (XNode node in element.Nodes())
            {
                XElement e = node as XElement;
                if (node is XText)
                    line.Inlines.Add(new Run { Text = ((XText)node).Value });
                else if (e != null && e.Name == "field")
                    line.Inlines.Add(new Field { Name = (string)e.Attribute("name"), Text = e.Value });
                else if (e != null && e.Name == "picture")
                    line.Inlines.Add(new Picture { Source = (string)e.Attribute("src") });
                else if (e != null && e.Name == "textbox")
                    line.Inlines.Add(new Frame { Content = ReadLine(e) });
            }
            return line;
        }

        public void Save(string path)
        {
            // One block, and one row, a line; the text of a line is kept as it is.
            XElement root = new XElement("document", "\n  ", WriteLine("header", Header));
            foreach (object block in Body)
            {
                root.Add("\n  ");
                if (block is Line)
                    root.Add(WriteLine("p", (Line)block));
                else
                    root.Add(new XElement("table", ((Table)block).Rows.Select(r => new object[] { "\n    ",
                        new XElement("row", r.Cells.Select(c => WriteLine("cell", c))) }), "\n  "));
            }
            root.Add("\n  ", WriteLine("footer", Footer), "\n");
            root.Save(path, SaveOptions.DisableFormatting);
        }

        private static XElement WriteLine(string name, Line line)
        {
            return new XElement(name, line.Inlines.Select(i => i is Run ? new XText(((Run)i).Text)
                : i is Field ? new XElement("field", new XAttribute("name", ((Field)i).Name), ((Field)i).Text)
                : i is Frame ? WriteLine("textbox", ((Frame)i).Content)
                : (object)new XElement("picture", new XAttribute("src", ((Picture)i).Source))));
        }

        /// <summary>The document as plain text, as its window shows it.</summary>
        public string View
        {
            get
            {
                List<string> lines = new List<string> { Header.View, "" };
                foreach (object block in Body)
                {
                    if (block is Line)
                        lines.Add(((Line)block).View);
                    else
                        lines.AddRange(((Table)block).Rows.Select(r => "| " + string.Join(" | ", r.Cells.Select(c => c.View)) + " |"));
                }
                lines.Add("");
                lines.Add(Footer.View);
                return string.Join(Environment.NewLine, lines);
            }
        }
    }
}
