/*
 * The Word stand-in's tables and selection (see Application.cs).
 */
using System;
using System.Linq;
using Model = OfficeDocument;

namespace WordStandIn
{
    public class Tables
    {
        private readonly Document document;

        internal Tables(Document document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return document.Content.Tables.Count(); }
        }

        public Table Item(object Index)
        {
            return new Table(document, document.Content.Tables.ElementAt(Convert.ToInt32(Index) - 1));
        }
    }

    public class Table
    {
        private readonly Document document;
        private readonly Model.Table table;

        internal Table(Document document, Model.Table table)
        {
            this.document = document;
            this.table = table;
        }

        public Rows Rows
        {
            get { return new Rows(document, table); }
        }

        public Columns Columns
        {
            get { return new Columns(table.Rows.Max(r => r.Cells.Count)); }
        }

        public Cell Cell(object Row, object Column)
        {
            return new Cell(document, table.Rows[Convert.ToInt32(Row) - 1].Cells[Convert.ToInt32(Column) - 1]);
        }
    }

    public class Rows
    {
        private readonly Document document;
        private readonly Model.Table table;

        internal Rows(Document document, Model.Table table)
        {
            this.document = document;
            this.table = table;
        }

        public int Count
        {
            get { return table.Rows.Count; }
        }

        public Row Item(object Index)
        {
            return new Row(document, table, table.Rows[Convert.ToInt32(Index) - 1]);
        }

        /// <summary>An empty row like the last one, at the end of the table.</summary>
        public Row Add(object BeforeRow = null)
        {
            Model.Row row = new Model.Row();
            for (int c = 0; c < table.Rows.Last().Cells.Count; c++)
                row.Cells.Add(new Model.Line());
            table.Rows.Add(row);
            document.Changed();
            return new Row(document, table, row);
        }
    }

    public class Row
    {
        private readonly Document document;
        private readonly Model.Table table;
        private readonly Model.Row row;

        internal Row(Document document, Model.Table table, Model.Row row)
        {
            this.document = document;
            this.table = table;
            this.row = row;
        }

        public Cells Cells
        {
            get { return new Cells(document, row); }
        }

        public void Delete()
        {
            table.Rows.Remove(row);
            document.Changed();
        }
    }

    public class Cells
    {
        private readonly Document document;
        private readonly Model.Row row;

        internal Cells(Document document, Model.Row row)
        {
            this.document = document;
            this.row = row;
        }

        public int Count
        {
            get { return row.Cells.Count; }
        }

        public Cell Item(object Index)
        {
            return new Cell(document, row.Cells[Convert.ToInt32(Index) - 1]);
        }
    }

    public class Cell
    {
        private readonly Document document;
        private readonly Model.Line cell;

        internal Cell(Document document, Model.Line cell)
        {
            this.document = document;
            this.cell = cell;
        }

        public Range Range
        {
            get { return new Range(document, cell, null, 0); }
        }
    }

    public class Columns
    {
        internal Columns(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    /// <summary>The insertion point, at the end of the body.</summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public Range Range
        {
            get { return new Range(document, null, null, 0); }
        }

        /// <summary>Deletes what stands just before the insertion point: a character or a field.</summary>
        public int Delete(object Unit = null, object Count = null)
        {
            Model.Line line = document.Content.LastParagraph;
            Model.Inline last = line.Inlines.LastOrDefault();
            Model.Run run = last as Model.Run;
            if (last == null)
                return 0;
            if (run != null && run.Text.Length > 1)
                run.Text = run.Text.Substring(0, run.Text.Length - 1);
            else
                line.Inlines.Remove(last);
            document.Changed();
            return 1;
        }

        public void TypeText(object Text)
        {
            document.Content.LastParagraph.Inlines.Add(new Model.Run { Text = (string)Text });
            document.Changed();
        }
    }
}
