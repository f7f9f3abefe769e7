// Stand-in for Syncfusion DocIO (saving as FormatType.Rtf) on DocumentFormat.OpenXml: writes the document's paragraphs
// and tables as RTF (text, tabs and line breaks; table rows with their cells).
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS
{
    internal static class RtfWriter
    {
        private const int DefaultCellWidth = 2000;

        internal static void Write(Body body, Stream stream)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0 Times New Roman;}}\f0\fs24" + "\r\n");
            WriteBlocks(body, rtf, false);
            rtf.Append("}");
            var bytes = Encoding.ASCII.GetBytes(rtf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBlocks(OpenXmlElement container, StringBuilder rtf, bool inTable)
        {
            foreach (var element in container.ChildElements)
            {
                if (element is Paragraph paragraph)
                {
                    rtf.Append(inTable ? @"\pard\intbl " : @"\pard ");
                    WriteText(paragraph, rtf);
                    rtf.Append(@"\par" + "\r\n");
                }
                else if (element is Table table)
                {
                    foreach (var row in table.Elements<TableRow>())
                        WriteRow(row, rtf);
                    rtf.Append(@"\pard" + "\r\n");
                }
                else if (!(element is SectionProperties))
                {
                    WriteBlocks(element, rtf, inTable);
                }
            }
        }

        private static void WriteRow(TableRow row, StringBuilder rtf)
        {
            var cells = row.Elements<TableCell>().ToList();
            rtf.Append(@"\trowd");
            int right = 0;
            foreach (var cell in cells)
            {
                var width = cell.TableCellProperties?.TableCellWidth;
                right += width?.Type?.Value == TableWidthUnitValues.Dxa && int.TryParse(width.Width?.Value, out var w) && w > 0 ? w : DefaultCellWidth;
                rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(right);
            }
            rtf.Append("\r\n");
            foreach (var cell in cells)
            {
                var paragraphs = cell.Elements<Paragraph>().ToList();
                rtf.Append(@"\pard\intbl ");
                for (int i = 0; i < paragraphs.Count; i++)
                {
                    if (i > 0) rtf.Append(@"\par ");
                    WriteText(paragraphs[i], rtf);
                }
                rtf.Append(@"\cell" + "\r\n");
            }
            rtf.Append(@"\row" + "\r\n");
        }

        private static void WriteText(Paragraph paragraph, StringBuilder rtf)
        {
            foreach (var element in paragraph.Descendants())
            {
                if (element is Text text) Escape(text.Text, rtf);
                else if (element is TabChar) rtf.Append(@"\tab ");
                else if (element is Break) rtf.Append(@"\line ");
            }
        }

        private static void Escape(string text, StringBuilder rtf)
        {
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\n') rtf.Append(@"\line ");
                else if (c == '\r') { }
                else if (c < 128) rtf.Append(c);
                else rtf.Append(@"\u").Append((short)c).Append('?');
            }
        }
    }
}
