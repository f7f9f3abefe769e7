// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.DLS document items) on DocumentFormat.OpenXml: text ranges, paragraphs,
// table cells, rows and tables over the document's elements, with the owners, clone, insert and remove the code calls.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS
{
    public abstract class Entity
    {
        internal readonly WordDocument Document;
        internal readonly OpenXmlElement Element;

        protected Entity(WordDocument document, OpenXmlElement element)
        {
            Document = document;
            Element = element;
        }

        /// <summary>Владелец: абзац для текста, ячейка для абзаца, строка для ячейки, таблица для строки</summary>
        public Entity Owner => Wrap(Document, Element.Parent);

        internal static Entity Wrap(WordDocument document, OpenXmlElement element)
        {
            switch (element)
            {
                case null: return null;
                case Run run: return new WTextRange(document, run);
                case Paragraph paragraph: return new WParagraph(document, paragraph);
                case TableCell cell: return new WTableCell(document, cell);
                case TableRow row: return new WTableRow(document, row);
                case Table table: return new WTable(document, table);
                default: return new WTextBody(document, element);
            }
        }
    }

    public class TextSelection
    {
        private readonly WTextRange _range;

        internal TextSelection(WordDocument document, Run run)
        {
            _range = new WTextRange(document, run);
        }

        public WTextRange GetAsOneRange()
        {
            return _range;
        }
    }

    public class WTextRange : Entity
    {
        internal WTextRange(WordDocument document, Run run) : base(document, run) { }

        public string Text
        {
            get { return string.Concat(Element.Descendants<Text>().Select(t => t.Text)); }
            set
            {
                foreach (var t in Element.Elements<Text>().ToList()) t.Remove();
                Element.AppendChild(new Text(value ?? "") { Space = SpaceProcessingModeValues.Preserve });
            }
        }

        public WParagraph OwnerParagraph => Element.Ancestors<Paragraph>().Select(p => new WParagraph(Document, p)).FirstOrDefault();
    }

    public class TextBodyItem : Entity
    {
        internal TextBodyItem(WordDocument document, OpenXmlElement element) : base(document, element) { }

        public int Replace(Regex pattern, string replace)
        {
            return (Element is Paragraph ? new[] { (Paragraph)Element } : Element.Descendants<Paragraph>().ToArray()).Sum(p => TextEditor.Replace(p, pattern, replace));
        }
    }

    public class WParagraph : TextBodyItem
    {
        internal WParagraph(WordDocument document, Paragraph paragraph) : base(document, paragraph) { }

        public bool IsInCell => Element.Parent is TableCell;

        public WTextBody OwnerTextBody => Wrap(Document, Element.Parent) as WTextBody;

        public IWPicture AppendPicture(Bitmap image)
        {
            return Picture.Append(Document, (Paragraph)Element, image);
        }

        public IWPicture AppendPicture(byte[] imageBytes)
        {
            using (var stream = new System.IO.MemoryStream(imageBytes))
            using (var image = new Bitmap(stream))
                return AppendPicture(image);
        }
    }

    public class WTextBody : Entity
    {
        internal WTextBody(WordDocument document, OpenXmlElement element) : base(document, element) { }

        public WParagraphCollection Paragraphs => new WParagraphCollection(Element.Elements<Paragraph>().Select(p => new WParagraph(Document, p)));
    }

    public class WTableCell : WTextBody
    {
        internal WTableCell(WordDocument document, TableCell cell) : base(document, cell) { }

        public WTableRow OwnerRow => Owner as WTableRow;

        /// <summary>Ширина ячейки в пунктах</summary>
        public float Width
        {
            get
            {
                var width = Element.GetFirstChild<TableCellProperties>()?.TableCellWidth;
                return width?.Type?.Value == TableWidthUnitValues.Dxa && float.TryParse(width.Width?.Value, out var w) ? w / 20f : 0f;
            }
        }
    }

    public class WTableRow : Entity
    {
        internal WTableRow(WordDocument document, TableRow row) : base(document, row) { }

        public WCellCollection Cells => new WCellCollection(Element.Elements<TableCell>().Select(c => new WTableCell(Document, c)));

        /// <summary>Высота строки в пунктах</summary>
        public float Height
        {
            get
            {
                var height = Element.GetFirstChild<TableRowProperties>()?.GetFirstChild<TableRowHeight>();
                return height?.Val != null ? height.Val.Value / 20f : 0f;
            }
        }

        public WTableRow Clone()
        {
            return new WTableRow(Document, (TableRow)Element.CloneNode(true));
        }

        public int GetRowIndex()
        {
            return Element.Parent.Elements<TableRow>().ToList().IndexOf((TableRow)Element);
        }
    }

    public class WTable : Entity
    {
        internal WTable(WordDocument document, Table table) : base(document, table) { }

        public WRowCollection Rows => new WRowCollection((Table)Element);
    }

    public class CollectionImpl : IEnumerable
    {
        private readonly List<object> _items;

        internal CollectionImpl(IEnumerable items)
        {
            _items = items.Cast<object>().ToList();
        }

        public int Count => _items.Count;

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class WCellCollection : CollectionImpl
    {
        internal WCellCollection(IEnumerable<WTableCell> cells) : base(cells) { }
    }

    public class WParagraphCollection : CollectionImpl
    {
        internal WParagraphCollection(IEnumerable<WParagraph> paragraphs) : base(paragraphs) { }
    }

    public class WRowCollection
    {
        private readonly Table _table;

        internal WRowCollection(Table table)
        {
            _table = table;
        }

        public void Insert(int index, WTableRow row)
        {
            var rows = _table.Elements<TableRow>().ToList();
            if (index < rows.Count) rows[index].InsertBeforeSelf(row.Element);
            else _table.AppendChild(row.Element);
        }

        public void Remove(WTableRow row)
        {
            if (row.Element.Parent == _table) row.Element.Remove();
        }
    }
}
