// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.DLS.IWPicture, WParagraph.AppendPicture) on DocumentFormat.OpenXml:
// a picture appended to a paragraph as an inline PNG drawing.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Syncfusion.DocIO.DLS
{
    public interface IWPicture
    {
        WParagraph OwnerParagraph { get; }

        /// <summary>Высота в пунктах</summary>
        float Height { get; set; }

        /// <summary>Ширина в пунктах</summary>
        float Width { get; set; }
    }

    internal class Picture : IWPicture
    {
        private const long EmuPerPoint = 12700, EmuPerPixel = 9525;
        private readonly WordDocument _document;
        private readonly Drawing _drawing;

        private Picture(WordDocument document, Drawing drawing)
        {
            _document = document;
            _drawing = drawing;
        }

        internal static IWPicture Append(WordDocument document, Paragraph paragraph, Bitmap image)
        {
            var main = document.Package.MainDocumentPart;
            var part = main.AddImagePart(ImagePartType.Png);
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                part.FeedData(stream);
            }
            uint id = (uint)main.Document.Descendants<DW.DocProperties>().Count() + 1;
            long cx = image.Width * EmuPerPixel, cy = image.Height * EmuPerPixel;
            var inline = new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.DocProperties { Id = id, Name = "Picture " + id },
                new A.Graphic(new A.GraphicData(
                    new PIC.Picture(
                        new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = 0U, Name = "image" + id + ".png" }, new PIC.NonVisualPictureDrawingProperties()),
                        new PIC.BlipFill(new A.Blip { Embed = main.GetIdOfPart(part) }, new A.Stretch(new A.FillRectangle())),
                        new PIC.ShapeProperties(
                            new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                    { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }));
            var drawing = new Drawing(inline);
            paragraph.AppendChild(new Run(drawing));
            return new Picture(document, drawing);
        }

        public WParagraph OwnerParagraph => new WParagraph(_document, _drawing.Ancestors<Paragraph>().First());

        public float Height
        {
            get { return _drawing.Descendants<DW.Extent>().First().Cy.Value / (float)EmuPerPoint; }
            set
            {
                _drawing.Descendants<DW.Extent>().First().Cy = (long)(value * EmuPerPoint);
                _drawing.Descendants<A.Extents>().First().Cy = (long)(value * EmuPerPoint);
            }
        }

        public float Width
        {
            get { return _drawing.Descendants<DW.Extent>().First().Cx.Value / (float)EmuPerPoint; }
            set
            {
                _drawing.Descendants<DW.Extent>().First().Cx = (long)(value * EmuPerPoint);
                _drawing.Descendants<A.Extents>().First().Cx = (long)(value * EmuPerPoint);
            }
        }
    }
}
