/*
 * Shrinks a PDF given as bytes or a stream: both public overloads load it, set compression
 * options, recompress every image on every page through ImageHelper.SmartCompress, then save the
 * whole document to a new byte array.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace ValmeVan.Domain.Helpers
{
	public class PdfHelper
	{
		public static byte[] CompressScan(byte[] source)
		{
			return CompressScan(new PdfLoadedDocument(source), source.Length);
		}

		public static byte[] CompressScan(Stream source)
		{
			return CompressScan(new PdfLoadedDocument(source), (int)source.Length);
		}


		private static byte[] CompressScan(PdfLoadedDocument pdf, int fileSize)
		{
			// With incremental update off, Save writes the whole file anew rather than appending
			// changes, so replaced images do not remain in the output.
			pdf.FileStructure.IncrementalUpdate = false;

			//Initialize the Compression options class.
			var pdfCompressionOptions = new PdfCompressionOptions { RemoveMetadata = true, OptimizeFont = true, OptimizePageContents = true };

			pdf.CompressionOptions = pdfCompressionOptions;

			CompressDocumentImages(pdf);
			var res = SavePdfToByteArray(pdf);
			return res;
		}

		private static void CompressDocumentImages(PdfLoadedDocument pdf)
		{

			foreach (PdfPageBase pdfPage in pdf.Pages)
			{
				Image[] imageArr = pdfPage.ExtractImages();

				for (var i = 0; i < imageArr.Count(); i++)
				{
					var compresImg = ImageHelper.SmartCompress(imageArr[i], ImageCompressionLevel.Max);
					using (var ms = new MemoryStream(compresImg))
					{
						var image = new PdfBitmap(new Bitmap(ms));
						// The index i follows the order returned by ExtractImages, so each
						// compressed image replaces the one it came from.
						pdfPage.ReplaceImage(i, image);
					}

				}
			}
		}


		private static byte[] SavePdfToByteArray(PdfLoadedDocument pdf)
		{
			using (var pdfStream = new MemoryStream())
			{
				pdf.Save(pdfStream);
				var outdata = pdfStream.ToArray();
				return outdata;
			}
		}

	}
}
