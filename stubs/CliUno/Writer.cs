/*
 * A plain stand-in of OpenOffice/LibreOffice Writer behind the UNO types of Types.cs, not a
 * rebuilt Writer: what OpenOfficeWriter.cs reaches. Documents are files in the plain format of
 * OfficeDocument.Document: a field is an Input field whose Hint is its name and whose Content is
 * its text; tables are Table1, Table2, ... in document order, their cells A1, B1, ... (column
 * letter, row number). The view cursor stands at the end of the body, outside tables. A loaded
 * document is shown in a window titled "<file name> - LibreOffice Writer".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using uno;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.table;
using unoidl.com.sun.star.text;
using unoidl.com.sun.star.ucb;
using unoidl.com.sun.star.util;
using Model = OfficeDocument;

namespace CliUno
{
    /// <summary>Properties by name; an unknown one is an error.</summary>
    public class Properties : XPropertySet, XPropertySetInfo
    {
        protected readonly Dictionary<string, Any> Values = new Dictionary<string, Any>();

        public virtual Any getPropertyValue(string name)
        {
            // An unknown name throws ArgumentException here, where real UNO property sets throw
            // UnknownPropertyException.
            if (!Values.ContainsKey(name))
                throw new ArgumentException("Okänd egenskap: " + name);
            return Values[name];
        }

        public virtual void setPropertyValue(string name, Any value)
        {
            // Any name is accepted and stored, while a real property set throws
            // UnknownPropertyException for a name it does not have.
            Values[name] = value;
        }

        public XPropertySetInfo getPropertySetInfo()
        {
            return this;
        }

        public Property[] getProperties()
        {
            return Values.Select(v => new Property { Name = v.Key, Type = v.Value.Type }).ToArray();
        }
    }

    public class Context : unoidl.com.sun.star.uno.XComponentContext, XMultiComponentFactory, XMultiServiceFactory, XFileIdentifierConverter, XComponentLoader
    {
        public XMultiComponentFactory getServiceManager()
        {
            return this;
        }

        public object createInstance(string serviceName)
        {
            if (serviceName == "com.sun.star.frame.Desktop")
                return this;
            if (serviceName == "com.sun.star.util.PathSettings")
                return new Properties();
            throw new ArgumentException("Okänd tjänst: " + serviceName);
        }

        public object createInstanceWithContext(string serviceName, unoidl.com.sun.star.uno.XComponentContext context)
        {
            return serviceName == "com.sun.star.ucb.FileContentProvider" ? this : createInstance(serviceName);
        }

        public string getFileURLFromSystemPath(string basePath, string systemPath)
        {
            return new Uri(Path.GetFullPath(systemPath)).AbsoluteUri;
        }

        public string getSystemPathFromFileURL(string url)
        {
            return new Uri(url).LocalPath;
        }

        /// <summary>Loads a document; a file that does not exist is an error.</summary>
        public XComponent loadComponentFromURL(string url, string targetFrameName, int searchFlags, PropertyValue[] arguments)
        {
            // The target frame, search flags and load arguments such as Hidden are ignored here;
            // Writer honours Hidden and then opens no visible window.
            return new TextDocument(getSystemPathFromFileURL(url));
        }
    }

    public class TextDocument : XComponent, XTextDocument, XModel, XController, XFrame, XTextViewCursorSupplier,
        XTextFieldsSupplier, XTextTablesSupplier, XMultiServiceFactory, XReplaceable, XStorable, XServiceInfo
    {
        internal readonly Model.Document Content;
        private readonly Model.WindowProcess window = new Model.WindowProcess();
        private readonly Dictionary<Model.Line, Cell> cells = new Dictionary<Model.Line, Cell>();
        private readonly Dictionary<Model.Field, InputField> fields = new Dictionary<Model.Field, InputField>();
        private string name;
        internal readonly BodyText Body;

        internal TextDocument(string path)
        {
            Content = Model.Document.Load(path);
            name = Path.GetFileName(path);
            Body = new BodyText(this);
            Changed();
        }

        internal void Changed()
        {
            window.Show(name + " - LibreOffice Writer", Content.View);
        }

        /// <summary>Each cell is the same object whenever it is asked for.</summary>
        internal Cell CellOf(Model.Line line)
        {
            if (!cells.ContainsKey(line))
                cells[line] = new Cell(this, line);
            return cells[line];
        }

        internal InputField FieldOf(Model.Field field)
        {
            if (!fields.ContainsKey(field))
                fields[field] = new InputField(this, field);
            return fields[field];
        }

        /// <summary>Every line of the document: header, body with its tables, footer.</summary>
        internal IEnumerable<Model.Line> Lines
        {
            get { return new[] { Content.Header }.Concat(Content.BodyLines).Concat(new[] { Content.Footer }); }
        }

        public XText getText()
        {
            return Body;
        }

        public XController getCurrentController()
        {
            return this;
        }

        public XFrame getFrame()
        {
            return this;
        }

        /// <summary>
        /// Does nothing in this stub; a real frame is brought to the front.
        /// </summary>
        public void activate()
        {
        }

        public XTextViewCursor getViewCursor()
        {
            // Each call gives a new cursor at the end of the body, while Writer hands back its one
            // view cursor, which follows the selection.
            return new ViewCursor(this);
        }

        public XNameAccess getTextFieldMasters()
        {
            // Always empty in this stub, unlike Writer, which lists the field masters of the
            // document.
            return new Names(new Dictionary<string, Any>());
        }

        public XEnumerationAccess getTextFields()
        {
            return new Enumeration(Lines.SelectMany(l => l.Inlines.OfType<Model.Field>()).Select(f => new Any(FieldOf(f))).ToList());
        }

        public XNameAccess getTextTables()
        {
            Dictionary<string, Any> tables = new Dictionary<string, Any>();
            foreach (Model.Table table in Content.Tables)
                tables.Add("Table" + (tables.Count + 1), new Any(new TextTable(this, table)));
            return new Names(tables);
        }

        public object createInstance(string serviceName)
        {
            if (serviceName == "com.sun.star.text.textfield.Input")
                return new InputField(this, new Model.Field());
            if (serviceName == "com.sun.star.text.GraphicObject")
                return new GraphicObject();
            if (serviceName == "com.sun.star.drawing.BitmapTable")
                return new Names(new Dictionary<string, Any>());
            throw new ArgumentException("Okänd tjänst: " + serviceName);
        }

        public XReplaceDescriptor createReplaceDescriptor()
        {
            return new ReplaceDescriptor();
        }

        /// <summary>Replaces in the text of the body and its tables, plain or as a regular expression.</summary>
        public int replaceAll(XSearchDescriptor descriptor)
        {
            ReplaceDescriptor d = (ReplaceDescriptor)descriptor;
            Regex find = new Regex((bool)d.getPropertyValue("SearchRegularExpression").Value ? d.Search : Regex.Escape(d.Search), RegexOptions.IgnoreCase);
            int count = 0;
            foreach (Model.Run run in Content.BodyLines.SelectMany(l => l.Inlines.OfType<Model.Run>()))
            {
                count += find.Matches(run.Text).Count;
                // The replacement is inserted literally, so references such as $1 are not
                // expanded, unlike Writer in regular-expression mode.
                run.Text = find.Replace(run.Text, m => d.Replace ?? "");
            }
            Changed();
            return count;
        }

        public void storeAsURL(string url, PropertyValue[] arguments)
        {
            string path = new Uri(url).LocalPath;
            // The arguments, FilterName included, are ignored and the plain format is always
            // written, whereas Writer chooses the file format from FilterName.
            Content.Save(path);
            name = Path.GetFileName(path);
            Changed();
        }

        public bool supportsService(string serviceName)
        {
            // Only this one name is reported, though a real Writer document also supports further
            // services such as com.sun.star.document.OfficeDocument.
            return serviceName == "com.sun.star.text.TextDocument";
        }
    }

    public class Names : XNameContainer
    {
        private readonly Dictionary<string, Any> elements;

        internal Names(Dictionary<string, Any> elements)
        {
            this.elements = elements;
        }

        public Any getByName(string name)
        {
            return elements[name];
        }

        public string[] getElementNames()
        {
            return elements.Keys.ToArray();
        }

        public bool hasByName(string name)
        {
            return elements.ContainsKey(name);
        }

        public void insertByName(string name, Any element)
        {
            elements.Add(name, element);
        }
    }

    public class Enumeration : XEnumerationAccess, XEnumeration
    {
        private readonly List<Any> elements;
        private int next;

        internal Enumeration(List<Any> elements)
        {
            this.elements = elements;
        }

        public XEnumeration createEnumeration()
        {
            return new Enumeration(elements);
        }

        public bool hasMoreElements()
        {
            return next < elements.Count;
        }

        public Any nextElement()
        {
            return elements[next++];
        }
    }

    /// <summary>A place in a line (null: the end of the body, where the view cursor stands).</summary>
    public class Cursor : Properties, XTextViewCursor
    {
        protected readonly TextDocument Document;
        internal Model.Line Line;
        internal int Index;

        internal Cursor(TextDocument document, Model.Line line, int index)
        {
            Document = document;
            Line = line;
            Index = index;
        }

        internal void Insert(Model.Inline inline)
        {
            Model.Line line = Line ?? Document.Content.LastParagraph;
            line.Inlines.Insert(Line == null ? line.Inlines.Count : Index, inline);
            Document.Changed();
        }

        public void gotoRange(XTextRange range, bool expand)
        {
            // The expand flag is ignored, so no range is ever selected; Writer extends the
            // selection when it is true.
            Cursor at = (Cursor)range;
            Line = at.Line;
            Index = at.Index;
        }

        public virtual XText getText()
        {
            return Line == null ? Document.Body : (XText)Document.CellOf(Line);
        }

        public XTextRange getStart()
        {
            return this;
        }

        public virtual string getString()
        {
            // Always empty here, while a real cursor returns the text it spans.
            return "";
        }

        public virtual void setString(string text)
        {
            Insert(new Model.Run { Text = text });
        }
    }

    public class ViewCursor : Cursor
    {
        internal ViewCursor(TextDocument document) : base(document, null, 0)
        {
            Values["Cell"] = new Any(null);
        }
    }

    /// <summary>The place of a field; setString replaces the field by the text.</summary>
    public class FieldAnchor : Cursor
    {
        private readonly Model.Field field;

        internal FieldAnchor(TextDocument document, Model.Line line, Model.Field field)
            : base(document, line, line.Inlines.IndexOf(field))
        {
            this.field = field;
            bool inTable = document.Content.Tables.Any(t => t.Rows.Any(r => r.Cells.Contains(line)));
            Values["Cell"] = new Any(inTable ? document.CellOf(line) : null);
        }

        public override string getString()
        {
            return field.Text;
        }

        public override void setString(string text)
        {
            Line.Inlines[Line.Inlines.IndexOf(field)] = new Model.Run { Text = text };
            Document.Changed();
        }
    }

    public class InputField : Properties, XTextField, XServiceInfo
    {
        private readonly TextDocument document;
        internal readonly Model.Field Field;

        internal InputField(TextDocument document, Model.Field field)
        {
            this.document = document;
            Field = field;
        }

        public override Any getPropertyValue(string name)
        {
            return name == "Hint" ? new Any(Field.Name) : name == "Content" ? new Any(Field.Text) : base.getPropertyValue(name);
        }

        public override void setPropertyValue(string name, Any value)
        {
            if (name == "Hint")
                Field.Name = (string)value.Value;
            else if (name == "Content")
                Field.Text = (string)value.Value;
            else
                base.setPropertyValue(name, value);
        }

        public XTextRange getAnchor()
        {
            return new FieldAnchor(document, document.Lines.First(l => l.Inlines.Contains(Field)), Field);
        }

        public bool supportsService(string serviceName)
        {
            return serviceName == "com.sun.star.text.textfield.Input";
        }
    }

    public class GraphicObject : Properties, XTextContent
    {
        public XTextRange getAnchor()
        {
            // Null in this stub; in Writer an inserted graphic reports its anchor range.
            return null;
        }

        internal Model.Picture Picture
        {
            get
            {
                string url = (string)getPropertyValue("GraphicURL").Value;
                return new Model.Picture { Source = url.StartsWith("file:///") ? url.Substring("file:///".Length) : url };
            }
        }
    }

    /// <summary>Inserts fields and pictures at a cursor.</summary>
    public abstract class Text : Cursor, XText
    {
        protected Text(TextDocument document, Model.Line line) : base(document, line, 0)
        {
        }

        public XTextCursor createTextCursor()
        {
            return new Cursor(Document, Line, 0);
        }

        public void insertTextContent(XTextRange range, XTextContent content, bool absorb)
        {
            ((Cursor)range).Insert(content is InputField ? (Model.Inline)((InputField)content).Field : ((GraphicObject)content).Picture);
        }
    }

    public class BodyText : Text
    {
        internal BodyText(TextDocument document) : base(document, null)
        {
        }
    }

    public class Cell : Text, XCell
    {
        internal Cell(TextDocument document, Model.Line line) : base(document, line)
        {
        }

        public override XText getText()
        {
            return this;
        }

        public override Any getPropertyValue(string name)
        {
            if (name != "CellName")
                return base.getPropertyValue(name);
            foreach (Model.Table table in Document.Content.Tables)
                for (int r = 0; r < table.Rows.Count; r++)
                    if (table.Rows[r].Cells.Contains(Line))
                        return new Any(TextTable.CellName(table.Rows[r].Cells.IndexOf(Line), r));
            return base.getPropertyValue(name);
        }

        public override string getString()
        {
            return Line.Text;
        }

        public override void setString(string text)
        {
            Line.Text = text;
            Document.Changed();
        }
    }

    public class TextTable : XTextTable, XCellRange, XTableRows, XTableColumns
    {
        private readonly TextDocument document;
        private readonly Model.Table table;

        internal TextTable(TextDocument document, Model.Table table)
        {
            this.document = document;
            this.table = table;
        }

        internal static string CellName(int column, int row)
        {
            return (char)('A' + column) + (row + 1).ToString();
        }

        public XTextRange getAnchor()
        {
            // Null in this stub; in Writer an inserted table reports its anchor range.
            return null;
        }

        public string[] getCellNames()
        {
            return table.Rows.SelectMany((row, r) => row.Cells.Select((cell, c) => CellName(c, r))).ToArray();
        }

        public XCell getCellByName(string cellName)
        {
            return getCellByPosition(cellName[0] - 'A', int.Parse(cellName.Substring(1)) - 1);
        }

        public XCell getCellByPosition(int column, int row)
        {
            return document.CellOf(table.Rows[row].Cells[column]);
        }

        public XTableRows getRows()
        {
            return this;
        }

        public XTableColumns getColumns()
        {
            return this;
        }

        int XTableRows.getCount()
        {
            return table.Rows.Count;
        }

        int XTableColumns.getCount()
        {
            return table.Rows.Max(r => r.Cells.Count);
        }

        /// <summary>Empty rows like the one before index.</summary>
        public void insertByIndex(int index, int count)
        {
            int cells = table.Rows[Math.Max(index - 1, 0)].Cells.Count;
            for (int i = 0; i < count; i++)
            {
                Model.Row row = new Model.Row();
                for (int c = 0; c < cells; c++)
                    row.Cells.Add(new Model.Line());
                table.Rows.Insert(index, row);
            }
            document.Changed();
        }

        public void removeByIndex(int index, int count)
        {
            table.Rows.RemoveRange(index, count);
            document.Changed();
        }
    }

    public class ReplaceDescriptor : Properties, XReplaceDescriptor
    {
        internal string Search = "";
        internal string Replace = "";

        internal ReplaceDescriptor()
        {
            // Only this search property is known at first; others such as SearchCaseSensitive can
            // be set but replaceAll ignores them and always matches case-insensitively, unlike
            // Writer.
            Values["SearchRegularExpression"] = new Any(false);
        }

        public void setSearchString(string searchString)
        {
            Search = searchString;
        }

        public void setReplaceString(string replaceString)
        {
            Replace = replaceString;
        }
    }
}
