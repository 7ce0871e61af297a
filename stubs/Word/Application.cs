/*
 * Stand-in for MS Word's automation objects, which this machine lacks: a plain stand-in, not a
 * rebuilt Word. Interaction.CreateObject("Word.Application") makes the Application below. Its
 * members are named and shaped as MsOffice/Word.cs calls them by reflection, and there are only
 * those that the program's jobs reach. Documents are files in the plain format of
 * OfficeDocument.Document; the selection is the insertion point at the end of the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Model = OfficeDocument;

namespace WordStandIn
{
    [ProgId("Word.Application")]
    public class Application
    {
        private static int created;
        private readonly Model.WindowProcess window = new Model.WindowProcess();
        private bool visible;
        internal Document Active;

        public Documents Documents
        {
            get { return new Documents(this); }
        }

        public Document ActiveDocument
        {
            get { return Active; }
        }

        public Selection Selection
        {
            get { return new Selection(Active); }
        }

        /// <summary>Visible shows the active document in a window titled "name - Microsoft Word".</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                Changed();
            }
        }

        public void Activate()
        {
        }

        internal Document Load(string path, string name)
        {
            Active = new Document(this, Model.Document.Load(path), name ?? "Dokument" + ++created);
            return Active;
        }

        internal void Changed()
        {
            if (visible && Active != null)
                window.Show(Active.Name + " - Microsoft Word", Active.Content.View);
        }
    }

    public class Documents
    {
        private readonly Application application;

        internal Documents(Application application)
        {
            this.application = application;
        }

        /// <summary>A new document from the template; a missing file is an error.</summary>
        public Document Add(object Template, object NewTemplate = null, object DocumentType = null, object Visible = null)
        {
            return application.Load((string)Template, null);
        }

        /// <summary>Opens the file itself for editing.</summary>
        public Document Open(object FileName)
        {
            return application.Load((string)FileName, Path.GetFileName((string)FileName));
        }
    }

    public class Document
    {
        internal readonly Application Application;
        internal readonly Model.Document Content;

        internal Document(Application application, Model.Document content, string name)
        {
            Application = application;
            Content = content;
            Name = name;
        }

        public string Name { get; private set; }

        public FormFields Formfields
        {
            get { return new FormFields(this); }
        }

        public Tables Tables
        {
            get { return new Tables(this); }
        }

        /// <summary>The body with its tables, the header and the footer.</summary>
        public StoryRanges StoryRanges
        {
            get { return new StoryRanges(this); }
        }

        public Sections Sections
        {
            get { return new Sections(this); }
        }

        public void SaveAs(object FileName)
        {
            Content.Save((string)FileName);
            Name = Path.GetFileName((string)FileName);
            Changed();
        }

        internal void Changed()
        {
            Application.Changed();
        }
    }

    public class FormFields
    {
        private readonly Document document;

        internal FormFields(Document document)
        {
            this.document = document;
        }

        private List<FormField> All
        {
            get
            {
                return document.Content.BodyLines.SelectMany(line => line.Inlines.OfType<Model.Field>()
                    .Select(field => new FormField(document, line, field))).ToList();
            }
        }

        public int Count
        {
            get { return All.Count; }
        }

        /// <summary>The field by its number (from 1) or by its name.</summary>
        public FormField Item(object Index)
        {
            if (Index is string)
            {
                FormField named = All.FirstOrDefault(f => f.Name == (string)Index);
                if (named == null)
                    throw new COMException("Den begärda medlemmen i samlingen finns inte.");
                return named;
            }
            return All[Convert.ToInt32(Index) - 1];
        }

        /// <summary>A new text form field at the insertion point.</summary>
        public FormField Add(object Range, object Type)
        {
            Model.Field field = new Model.Field { Name = "" };
            Model.Line line = document.Content.LastParagraph;
            line.Inlines.Add(field);
            document.Changed();
            return new FormField(document, line, field);
        }
    }

    public class FormField
    {
        private readonly Document document;
        private readonly Model.Line line;
        private readonly Model.Field field;

        internal FormField(Document document, Model.Line line, Model.Field field)
        {
            this.document = document;
            this.line = line;
            this.field = field;
        }

        public string Name
        {
            get { return field.Name; }
            set
            {
                field.Name = value;
                document.Changed();
            }
        }

        public Range Range
        {
            get { return new Range(document, line, field, 0); }
        }
    }

    public class Range
    {
        private const int wdMainTextStory = 1;
        private const int wdPrimaryHeaderStory = 7;
        private const int wdPrimaryFooterStory = 9;
        private const int wdInHeaderFooter = 28;
        private readonly Document document;
        private readonly Model.Line line;
        private readonly Model.Field field;
        private readonly int storyType;
        private int position;

        /// <summary>
        /// A field's range (field set), a cell's (line set), a story's (storyType set) or the
        /// insertion point's (none).
        /// </summary>
        internal Range(Document document, Model.Line line, Model.Field field, int storyType)
        {
            this.document = document;
            this.line = line;
            this.field = field;
            this.storyType = storyType;
        }

        internal IEnumerable<Model.Line> Lines
        {
            get
            {
                if (storyType == wdMainTextStory)
                    return document.Content.BodyLines;
                return line == null ? new Model.Line[0] : new[] { line };
            }
        }

        internal void Changed()
        {
            document.Changed();
        }

        public string Text
        {
            get
            {
                if (field != null)
                    return field.Text;
                return string.Join("\r", Lines.Select(l => l.Text));
            }
            set
            {
                if (field != null && line.Inlines.Contains(field))
                {
                    // As in Word, the text replaces the whole form field.
                    position = line.Inlines.IndexOf(field);
                    line.Inlines.RemoveAt(position);
                    if (!string.IsNullOrEmpty(value))
                        line.Inlines.Insert(position, new Model.Run { Text = value });
                }
                else if (field == null && line != null)
                    line.Text = value;
                Changed();
            }
        }

        public bool InRange(Range Range)
        {
            return field != null && Range.field == null && Range.storyType == 0 && Range.line != null
                && Range.line.Inlines.Contains(field);
        }

        [System.Runtime.CompilerServices.IndexerName("Information")]
        public bool this[object Type]
        {
            get
            {
                return Convert.ToInt32(Type) == wdInHeaderFooter &&
                    (storyType == wdPrimaryHeaderStory || storyType == wdPrimaryFooterStory);
            }
        }

        public InlineShapes InlineShapes
        {
            get { return new InlineShapes(this); }
        }

        /// <summary>A picture where the field stood once its text replaced it, or at the end of the cell.</summary>
        internal void AddPicture(string fileName)
        {
            Model.Picture picture = new Model.Picture { Source = fileName };
            if (field != null)
                line.Inlines.Insert(position, picture);
            else
                line.Inlines.Add(picture);
            Changed();
        }

        public Find Find
        {
            get { return new Find(this); }
        }

        public int StoryType
        {
            get { return storyType; }
        }

        public Range NextStoryRange
        {
            get { return null; }
        }

        /// <summary>The text boxes in the range's lines.</summary>
        public ShapeRange ShapeRange
        {
            get { return new ShapeRange(document, Lines.SelectMany(l => l.Inlines.OfType<Model.Frame>()).ToList()); }
        }
    }

    public class ShapeRange
    {
        private readonly Document document;
        private readonly List<Model.Frame> boxes;

        internal ShapeRange(Document document, List<Model.Frame> boxes)
        {
            this.document = document;
            this.boxes = boxes;
        }

        public int Count
        {
            get { return boxes.Count; }
        }

        public Shape Item(object Index)
        {
            return new Shape { TextFrame = new TextFrame(document, boxes[Convert.ToInt32(Index) - 1]) };
        }
    }

    public class Shape
    {
        public TextFrame TextFrame { get; internal set; }
    }

    public class TextFrame
    {
        private const int msoTrue = -1;
        private const int msoFalse = 0;
        private const int wdTextFrameStory = 5;
        private readonly Document document;
        private readonly Model.Frame box;

        internal TextFrame(Document document, Model.Frame box)
        {
            this.document = document;
            this.box = box;
        }

        /// <summary>An MsoTriState, as in Word: msoTrue (-1) when the text box holds text.</summary>
        public int HasText
        {
            get { return box.Content.Text != "" ? msoTrue : msoFalse; }
        }

        public Range TextRange
        {
            get { return new Range(document, box.Content, null, wdTextFrameStory); }
        }
    }

    public class InlineShapes
    {
        private readonly Range range;

        internal InlineShapes(Range range)
        {
            this.range = range;
        }

        public object AddPicture(object FileName)
        {
            if (!File.Exists((string)FileName))
                throw new FileNotFoundException("Filen finns inte.", (string)FileName);
            range.AddPicture((string)FileName);
            return null;
        }
    }

    public class Find
    {
        private const int wdReplaceAll = 2;
        private readonly Range range;

        internal Find(Range range)
        {
            this.range = range;
            Replacement = new Replacement();
        }

        public string Text { get; set; }

        public Replacement Replacement { get; private set; }

        public bool MatchCase { get; set; }

        public object Wrap { get; set; }

        public void ClearFormatting()
        {
        }

        /// <summary>Finds Text in the range's story; wdReplaceAll replaces every occurrence.</summary>
        public bool Execute(object FindText = null, object MatchCase = null, object MatchWholeWord = null,
            object MatchWildcards = null, object MatchSoundsLike = null, object MatchAllWordForms = null,
            object Forward = null, object Wrap = null, object Format = null, object ReplaceWith = null,
            object Replace = null)
        {
            Regex find = new Regex(Regex.Escape((FindText as string) ?? Text ?? ""),
                this.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            string with = (ReplaceWith as string) ?? Replacement.Text ?? "";
            bool found = range.Lines.Any(l => find.IsMatch(l.Text));
            if (!found || Replace == null || Convert.ToInt32(Replace) != wdReplaceAll)
                return found;
            foreach (Model.Line line in range.Lines)
            {
                foreach (Model.Run run in line.Inlines.OfType<Model.Run>())
                    run.Text = find.Replace(run.Text, m => with);
                foreach (Model.Field field in line.Inlines.OfType<Model.Field>())
                    field.Text = find.Replace(field.Text, m => with);
            }
            range.Changed();
            return true;
        }
    }

    public class Replacement
    {
        public string Text { get; set; }
    }

    public class StoryRanges
    {
        private readonly List<Range> ranges;

        internal StoryRanges(Document document)
        {
            ranges = new List<Range>
            {
                new Range(document, null, null, 1),
                new Range(document, document.Content.Header, null, 7),
                new Range(document, document.Content.Footer, null, 9)
            };
        }

        public int Count
        {
            get { return ranges.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)ranges).GetEnumerator();
        }
    }

    public class Sections
    {
        private readonly Document document;

        internal Sections(Document document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return 1; }
        }

        public Section Item(object Index)
        {
            return new Section(document);
        }
    }

    public class Section
    {
        private readonly Document document;

        internal Section(Document document)
        {
            this.document = document;
        }

        public HeadersFooters Headers
        {
            get { return new HeadersFooters(new Range(document, document.Content.Header, null, 7)); }
        }
    }

    public class HeadersFooters
    {
        private readonly Range range;

        internal HeadersFooters(Range range)
        {
            this.range = range;
        }

        public HeaderFooter Item(object Index)
        {
            return new HeaderFooter(range);
        }
    }

    public class HeaderFooter
    {
        internal HeaderFooter(Range range)
        {
            Range = range;
        }

        public Range Range { get; private set; }
    }
}
