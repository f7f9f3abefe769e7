// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.DLS.WordDocument) on DocumentFormat.OpenXml: opens a .docx,
// replaces and finds text (also when Word split it over runs), saves as .docx or as RTF of its paragraphs and tables.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument
    {
        private readonly MemoryStream _stream;
        internal readonly WordprocessingDocument Package;

        public WordDocument(string path)
        {
            _stream = new MemoryStream();
            using (var file = File.OpenRead(path))
                file.CopyTo(_stream);
            Package = WordprocessingDocument.Open(_stream, true);
        }

        internal Body Body => Package.MainDocumentPart.Document.Body;

        /// <summary>Абзацы документа, колонтитулов и ячеек таблиц</summary>
        private IEnumerable<Paragraph> AllParagraphs()
        {
            var main = Package.MainDocumentPart;
            return main.Document.Body.Descendants<Paragraph>()
                .Concat(main.HeaderParts.SelectMany(h => h.Header.Descendants<Paragraph>()))
                .Concat(main.FooterParts.SelectMany(f => f.Footer.Descendants<Paragraph>()))
                .ToList();
        }

        public int Replace(Regex pattern, string replace)
        {
            return AllParagraphs().Sum(p => TextEditor.Replace(p, pattern, replace));
        }

        public TextSelection Find(Regex pattern)
        {
            foreach (var paragraph in AllParagraphs())
            {
                var match = pattern.Match(TextEditor.GetText(paragraph));
                if (match.Success)
                    return new TextSelection(this, TextEditor.Isolate(paragraph, match.Index, match.Length));
            }
            return null;
        }

        public void Save(Stream stream, FormatType formatType)
        {
            if (formatType == FormatType.Rtf)
            {
                RtfWriter.Write(Body, stream);
                return;
            }
            using (Package.Clone(stream))
            {
            }
        }
    }

    /// <summary>
    /// Правка текста абзаца поверх его фрагментов (Word режет текст на части как угодно)
    /// </summary>
    internal static class TextEditor
    {
        internal static string GetText(Paragraph paragraph)
        {
            return string.Concat(paragraph.Descendants<Text>().Select(t => t.Text));
        }

        internal static int Replace(Paragraph paragraph, Regex pattern, string replace)
        {
            int count = 0, start = 0;
            while (true)
            {
                var text = GetText(paragraph);
                if (start > text.Length) break;
                var match = pattern.Match(text, start);
                if (!match.Success) break;
                Edit(paragraph, match.Index, match.Length, replace ?? "");
                start = match.Index + (replace ?? "").Length;
                if (match.Length == 0) start++;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Заменить length знаков с позиции index; новый текст встает в фрагмент, где начиналась замена
        /// </summary>
        internal static Text Edit(Paragraph paragraph, int index, int length, string value)
        {
            Text first = null;
            int offset = 0, end = index + length;
            foreach (var t in paragraph.Descendants<Text>().ToList())
            {
                int len = t.Text.Length;
                if (first == null && index >= offset && (index < offset + len || index == offset + len && length == 0))
                {
                    first = t;
                    int from = index - offset, to = System.Math.Min(end - offset, len);
                    t.Text = t.Text.Substring(0, from) + value + t.Text.Substring(to);
                    t.Space = SpaceProcessingModeValues.Preserve;
                }
                else if (first != null && end > offset)
                {
                    t.Text = t.Text.Substring(System.Math.Min(end - offset, len));
                }
                offset += len;
                if (first != null && offset >= end) break;
            }
            return first;
        }

        /// <summary>
        /// Выделить найденный текст в отдельный фрагмент (run) с тем же оформлением
        /// </summary>
        internal static Run Isolate(Paragraph paragraph, int index, int length)
        {
            var full = GetText(paragraph);
            var found = full.Substring(index, length);
            var text = Edit(paragraph, index, length, found);
            var run = text.Ancestors<Run>().First();
            int offset = 0;
            foreach (var t in paragraph.Descendants<Text>())
            {
                if (t == text) break;
                offset += t.Text.Length;
            }
            var local = index - offset;
            var before = text.Text.Substring(0, local);
            var after = text.Text.Substring(local + length);
            var children = run.ChildElements.Where(c => !(c is RunProperties)).ToList();
            var pos = children.IndexOf(text);

            var runBefore = NewRun(run, children.Take(pos), before);
            var runAfter = NewRun(run, null, after);
            foreach (var c in children.Skip(pos + 1)) runAfter.AppendChild(c.CloneNode(true));
            var runMatch = NewRun(run, null, found);

            if (runBefore.ChildElements.Any(c => !(c is RunProperties))) run.InsertBeforeSelf(runBefore);
            run.InsertBeforeSelf(runMatch);
            if (runAfter.ChildElements.Any(c => !(c is RunProperties))) run.InsertBeforeSelf(runAfter);
            run.Remove();
            return runMatch;
        }

        private static Run NewRun(Run source, IEnumerable<OpenXmlElement> leading, string text)
        {
            var run = new Run();
            if (source.RunProperties != null) run.AppendChild(source.RunProperties.CloneNode(true));
            if (leading != null)
                foreach (var c in leading) run.AppendChild(c.CloneNode(true));
            if (!string.IsNullOrEmpty(text))
                run.AppendChild(new Text(text) { Space = SpaceProcessingModeValues.Preserve });
            return run;
        }
    }
}
