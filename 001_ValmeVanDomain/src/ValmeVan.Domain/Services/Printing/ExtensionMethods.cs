/*
 * Extension methods on Syncfusion DocIO documents that fill templates whose fields are written as
 * #key# markers. ReplaceByDictionary swaps each key's marker for its value across the document, or
 * inserts a picture for byte arrays. FillTables finds the table row holding a key's marker, copies
 * it once per data row with that row's own values, and drops the original. SaveToBytes then writes
 * the finished document into a byte array in the chosen format.
 */
using Syncfusion.DocIO.DLS;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using Syncfusion.DocIO;
using ValmeVan.Domain.Models.General;
using System;
using System.Drawing;

// ReSharper disable PossiblyMistakenUseOfParamsMethod

namespace ValmeVan.Domain.Services.Printing
{
	public static class SyncfusionWordExtensions
	{
        /// <summary>
        /// Сохранить документ в байтовый массив
        /// </summary>
        /// <param name="document"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static byte[] SaveToBytes(this WordDocument document, FormatType format)
        {
            byte[] buffer = null;

            using (MemoryStream saveStream = new MemoryStream())
            {
                document.Save(saveStream, format);
                saveStream.Close();

                // MemoryStream.ToArray still returns the contents after Close, so reading the
                // bytes after closing the stream works.
                buffer = saveStream.ToArray();
            }

            return buffer;
        }

        /// <summary>
        /// Сохранить документ в байтовый массив в формате Docx
        /// </summary>
        public static byte[] SaveToBytes(this WordDocument document)
        {
            // This overload defaults to Docx; the form generators call the other overload and pass
            // Rtf explicitly.
            return document.SaveToBytes(FormatType.Docx);
        }

        /// <summary>
        /// With data rows A and B and the template row at index 2, A is inserted at 2 and the
        /// template moves to 3, then B is inserted at 3 and the template moves to 4. Removing the
        /// template leaves A and B at 2 and 3. With no data rows, the template row is simply
        /// removed.
        /// </summary>
        public static void FillTables(this WordDocument document, Dictionary<string, PrintDataTable> tables)
        {
            foreach (var table in tables)
            {
                var selectedTableRow = GetRowByCellText(document, table.Key);
                var entity = selectedTableRow.Owner;
                var parentTable = entity as WTable;
                var rowIndex = 0;
                foreach (var dataRow in table.Value.Rows)
                {
                    rowIndex++;
                    // The copy still holds the #key# markers, so every data row is filled starting
                    // from the unfilled template.
                    var row = selectedTableRow.Clone();
                    foreach (WTableCell cell in (CollectionImpl) row.Cells)
                    {
                        foreach (WParagraph paragraph in (IEnumerable) cell.Paragraphs)
                        {
                            // This overload has no byte[] case, so a byte array in a table row is
                            // written as its ToString() text rather than as a picture.
                            ReplaceByDictionary(paragraph, dataRow);
                        }
                    }
                    // GetRowIndex is read afresh on each pass because every insert pushes the
                    // template row down by one, and this keeps the copies in data order.
                    parentTable?.Rows.Insert(selectedTableRow.GetRowIndex(), row);

                }

                parentTable?.Rows.Remove(selectedTableRow);

            }
        }

        /// <summary>
        /// Получить строку таблицы по содержимому ее ячеек
        /// </summary>
        /// <param name="document"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static WTableRow GetRowByCellText(WordDocument document, string tag)
        {
            // Only the first match is used. The text range's owners lead through the paragraph and
            // the cell up to the row, and the as cast gives null when the marker does not sit in a
            // table cell.
            return document.Find(new Regex("#" + tag + "#")).GetAsOneRange().Owner.Owner.Owner as WTableRow;
        }

        public static void ReplaceByDictionary(this TextBodyItem document, Dictionary<string, object> dictionary)
        {
            foreach (var data in dictionary)
            {
                switch (data.Value)
                {
                    // case null must come first because a type pattern such as string _ never
                    // matches null; a missing value just clears the marker.
                    case null:
                        document.Replace(new Regex("#" + data.Key + "#"), "");
                        break;
                    case string _:
                    {
                        var stringData = (string) data.Value ?? "";
                        document.Replace(new Regex("#" + data.Key + "#"), stringData);
                        break;
                    }
                    default:
                        // Other values use ToString(), so numbers and dates come out in the
                        // current culture's default format.
                        document.Replace(new Regex("#" + data.Key + "#"), data.Value.ToString());
                        break;
                }
            }
        }

        public static WordDocument ReplaceByDictionary(this WordDocument document, Dictionary<string, object> dictionary)
        {
            foreach (var data in dictionary)
            {
                switch (data.Value)
                {
                    case null:
                        document.Replace(new Regex("#" + data.Key + "#"), "");
                        break;
                    case string _:
                    {
                        var stringData = (string) data.Value ?? "";
                        document.Replace(new Regex("#" + data.Key + "#"), stringData);
                        break;
                    }
                    case byte[] _:
                        // A byte array is taken as image data and placed in the marker's paragraph
                        // instead of text.
                        document.InsertImage("#" + data.Key + "#", (byte[]) data.Value);
                        break;
                    default:
                        document.Replace(new Regex("#" + data.Key + "#"), data.Value.ToString());
                        break;
                }
            }
            // Returns the same document so calls can be chained.
            return document;
        }

        public static void InsertImage(this WordDocument document, string regexSearchTerm, Bitmap image)
        {
            var range = FindRange(document, regexSearchTerm);
            // FindRange has already cleared the marker text, and AppendPicture adds the picture at
            // the end of that paragraph, even when the marker was mid-paragraph.
            range.OwnerParagraph.AppendPicture(image);
        }

        public static void InsertImage(this WordDocument document, string regexSearchTerm, byte[] image)
        {
            var range = FindRange(document, regexSearchTerm);

            var img = range.OwnerParagraph.AppendPicture(image);
            var ownerParagraph = img.OwnerParagraph;
            // Inside a table cell the picture is stretched to the row height and cell width. A
            // cell 120 wide in a row 40 high gives a picture 120 by 40, whatever the image's own
            // proportions.
            if (ownerParagraph != null && ownerParagraph.IsInCell)
            {
                var cell = ownerParagraph.OwnerTextBody as WTableCell;
                if (cell != null)
                {
                    img.Height = cell.OwnerRow.Height;
                    img.Width = cell.Width;
                }
            }
        }

        private static WTextRange FindRange(WordDocument document, string regexSearchTerm)
        {
            // Only the first match is handled. GetAsOneRange merges it into one text range, and
            // emptying its Text removes the marker while the range still leads to its paragraph.
            var range = document.Find(new Regex(regexSearchTerm)).GetAsOneRange();
            range.Text = "";
            return range;
        }
    }
}
