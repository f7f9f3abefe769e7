/*
 * Prints a Word document by rendering each page to a bitmap with Syncfusion DocIO and drawing
 * those bitmaps, one per page, through a System.Drawing PrintDocument on the default printer. The
 * byte-array overload wraps the bytes in a MemoryStream to load a WordDocument. The async overload
 * runs that same work on a task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace ValmeVan.Domain.Services.Printing
{
    public class SyncfusionPrintingService
    {
        public Task PrintWordDocAsync(byte[] fileBytes)
        {
            // StartNew queues the whole render-and-print job on the default scheduler. The
            // returned task finishes when printing ends, or faults with the thrown exception.
            return Task.Factory.StartNew(() => PrintWordDoc(fileBytes));
        }

        public void PrintWordDoc(byte[] fileBytes)
        {
            using (var stream = new MemoryStream(fileBytes))
            {
                var document = new WordDocument(stream);
                PrintWordDoc(document);
            }
        }

        public void PrintWordDoc(WordDocument doc)
        {
            // images[0] below needs at least one rendered page; with an empty list it throws.
            var images = doc.RenderAsImages(ImageType.Bitmap).ToList();

            var pd = new PrintDocument();

            // Ориентация печати по ориентации первой страницы документа
            var image = images[0];
            // For example, a 1100x850 first page gives Landscape true, and the later pages keep
            // that orientation whatever their own shape.
            var isLandscape = image.Width > image.Height;
            pd.DefaultPageSettings.Landscape = isLandscape;

            // PrintPage runs once per page, in order. Each call takes and removes the head of the
            // list, so the list acts as the page cursor, and HasMorePages turns false after the
            // last bitmap.
            pd.PrintPage += (snd, pArgs) =>
            {
                var image2 = images.First();
                images.Remove(image2);

                // изменение размера страницы для печати согласно настройкам принтера
                int yy1 = (int)pArgs.Graphics.VisibleClipBounds.Width;
                int yy2 = (int)pArgs.Graphics.VisibleClipBounds.Height;

                // The bitmap is stretched to the printable area without keeping its aspect ratio.
                pArgs.Graphics.DrawImage(image2, new Rectangle(0, 0, yy1, yy2));

                image2.Dispose();
                pArgs.HasMorePages = images.Any();
            };

            var destoryFile = false;
            // For the XPS writer, the output goes to a tick-based .xps name relative to the
            // current directory, and that path is passed to Process.Start once Print returns.
            if (pd.PrinterSettings.PrinterName == "Microsoft XPS Document Writer")
            {
                pd.PrinterSettings.PrintToFile = true;
                pd.PrinterSettings.PrintFileName = DateTime.Now.Ticks + ".xps";

                destoryFile = true;
            }

            // StandardPrintController prints without the status dialog that PrintDocument shows by
            // default.
            pd.PrintController = new StandardPrintController();

            pd.Print();


            if (destoryFile)
            {
                Process.Start(pd.PrinterSettings.PrintFileName);
            }
        }

        /// <summary>
        /// Rotates about the centre onto a canvas of the same width and height. At 90 degrees, a
        /// 200x100 image keeps its 200x100 frame, so the rotated content is cropped, and pixels the
        /// drawing does not cover stay transparent.
        /// </summary>
        private Bitmap RotateImage(Bitmap bmp, float angle)
        {
            var rotatedImage = new Bitmap(bmp.Width, bmp.Height);

            using (var g = Graphics.FromImage(rotatedImage))
            {
                // Set the rotation point to the center in the matrix
                g.TranslateTransform(bmp.Width / 2, bmp.Height / 2);
                // Rotate
                g.RotateTransform(angle);
                // Restore rotation point in the matrix
                g.TranslateTransform(-bmp.Width / 2, -bmp.Height / 2);
                // Draw the image on the bitmap
                g.DrawImage(bmp, new Point(0, 0));
            }
            return rotatedImage;
        }
    }
}
