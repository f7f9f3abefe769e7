/*
 * Turns encoded image bytes into resized, grayscale or re-encoded bytes with System.Drawing. The
 * Compress overloads re-encode with a caller-given quality. The SmartCompress overloads first get
 * a file size, from the input bytes or from a re-save. They then derive a quality from the pixel
 * count, the file size and a divider, built from the requested level and a sampled
 * color-saturation grade. Every path saves in the source image's own RawFormat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace ValmeVan.Domain.Helpers
{
public class ImageHelper
{
    public static byte[] Compress(byte[] source, int quality)
    {
        using (var ss = new MemoryStream(source))
        {
            var img = new Bitmap(ss);
            return Compress(img, quality);
        }
    }

    public static byte[] Compress(Image image, int quality)
    {
        // The codec is matched by the image's RawFormat GUID; if none matches, the quality
        // parameter is not used.
        var jgpEncoder = ImageCodecInfo.GetImageDecoders().FirstOrDefault(c => c.FormatID == image.RawFormat.Guid);

        using (MemoryStream ms = new MemoryStream())
        {
            // Only qualities 2 to 99 with a matched codec go through the encoder parameter;
            // anything else, such as 100 or 0, saves in the raw format with default settings.
            if (jgpEncoder != null && quality > 1 && quality < 100)
            {
                // Create an Encoder object based on the GUID 

                // for the Quality parameter category. 
                System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;

                // Create an EncoderParameters object. 

                // An EncoderParameters object has an array of EncoderParameter 

                // objects. In this case, there is only one 

                // EncoderParameter object in the array. 
                EncoderParameters parms = new EncoderParameters(1);

                EncoderParameter parm = new EncoderParameter(encoder, (long)quality);

                parms.Param[0] = parm;
                image.Save(ms, jgpEncoder, parms);
            }
            else
            {
                image.Save(ms, image.RawFormat);
            }
            return ms.ToArray();
        }
    }


    public static byte[] SmartCompress(byte[] imageSource, ImageCompressionLevel level = ImageCompressionLevel.Medium)
    {
        using (var ms = new MemoryStream(imageSource))
        {
            var image = new Bitmap(ms);
            // The original byte length serves as the file size in the quality formula.
            return SmartCompress(image, level, imageSource.Length);
        }
    }
    public static byte[] SmartCompress(Image image, ImageCompressionLevel level = ImageCompressionLevel.Medium)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            // With no source bytes, the size is measured by saving the image once in its raw
            // format.
            image.Save(ms, image.RawFormat);
            var fileSize = (int)ms.Length;
            return SmartCompress(image, level, fileSize);
        }
    }

    private static byte[] SmartCompress(Image image, ImageCompressionLevel level, int fileSize)
    {
        var imgSatLevel = AnalyzeColorSaturated(image);

        var jgpEncoder = ImageCodecInfo.GetImageDecoders().FirstOrDefault(c => c.FormatID == image.RawFormat.Guid);

        using (MemoryStream ms = new MemoryStream())
        {
            int divider = GetDevider(imgSatLevel, level);
            // The pixel count is divided by the divider as integers before the ratio to file size
            // is taken. For example, with 1000x800 pixels, divider 20 and a 200000-byte file:
            // 800000 / 20 = 40000, and 40000 / 200000 * 100 gives quality 20.
            int quality = (int)System.Math.Floor(((double)((image.Size.Height * image.Size.Width) / divider) / fileSize) * 100);

            if (jgpEncoder != null && quality > 1 && quality < 100)
            {
                // Create an Encoder object based on the GUID 

                // for the Quality parameter category. 
                System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;

                // Create an EncoderParameters object. 

                // An EncoderParameters object has an array of EncoderParameter 

                // objects. In this case, there is only one 

                // EncoderParameter object in the array. 
                EncoderParameters parms = new EncoderParameters(1);

                EncoderParameter parm = new EncoderParameter(encoder, quality);

                parms.Param[0] = parm;

                image.Save(ms, jgpEncoder, parms);
            }
            else
            {
                image.Save(ms, image.RawFormat);
            }
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Получение делителя по насыщенности изображения и уровню сжатия
    /// </summary>
    /// <param name="saturLevel"></param>
    /// <returns></returns>
    private static int GetDevider(ImageSaturatedLevel saturLevel, ImageCompressionLevel comprLevel)
    {
        // Compression levels other than Medium and Max keep the base of 5.
        var devider = 5;
        switch (comprLevel)
        {
            case ImageCompressionLevel.Medium:
                devider = 10;
                break;
            case ImageCompressionLevel.Max:
                devider = 15;
                break;
        }

        // The result scales with the numeric value of the saturation enum, so a higher grade gives
        // a larger divider and a lower quality.
        devider = devider * (int)saturLevel;
        return devider;
    }


    private static ImageSaturatedLevel AnalyzeColorSaturated(Image image)
    {
        var sizeImg = image.Height * image.Width;
        var dict = new Dictionary<Color, int>();

        var img = new Bitmap(image);

        // Only every 10th pixel in each direction is sampled, so a 1000x1000 image yields 10000
        // samples.
        for (var i = 0; i < img.Width; i += 10)
        {
            for (var j = 0; j < img.Height; j += 10)
            {
                var color = img.GetPixel(i, j);
                if (dict.ContainsKey(color))
                    dict[color]++;
                else
                    dict[color] = 1;
            }
        }
        // This is the sample count of the single most frequent color, not the number of distinct
        // colors.
        var colorCount = dict.OrderByDescending(d => d.Value).First().Value;

        // Here the full pixel count is divided by that top count. For example, 1000000 / 500 =
        // 2000 gives Medium, while a top count of 100 gives 10000 and so Hight.
        var division = sizeImg / colorCount;
        if (division < 1000)
            return ImageSaturatedLevel.Low;
        if (division > 5000)
            return ImageSaturatedLevel.Hight;
        return ImageSaturatedLevel.Medium;
    }


    public static byte[] ResizeImage(byte[] source, int maxSideSize = 1000)
    {
        // Limits outside 100 to 2000 return the input bytes unchanged, without decoding.
        if (maxSideSize < 100 || maxSideSize > 2000)
            return source;
        using (MemoryStream ms = new MemoryStream(source))
        {
            Bitmap img = new Bitmap(ms);
            var width = img.Size.Width;
            var height = img.Size.Height;
            // The longer side is scaled to the limit and the other side shrinks in proportion with
            // integer truncation. For example, 3000x2000 with limit 1000 becomes 1000x666. A
            // square image takes the width branch, and an image already within the limit keeps its
            // size.
            if (img.Size.Height > img.Size.Width)
            {
                if (img.Size.Height > maxSideSize)
                {
                    height = maxSideSize;
                    width = img.Size.Width * maxSideSize / img.Size.Height;
                }
            }
            else
            {
                if (img.Size.Width > maxSideSize)
                {
                    width = maxSideSize;
                    height = img.Size.Height * maxSideSize / img.Size.Width;
                }
            }
            Bitmap newImg = new Bitmap(img, new Size(width, height));
            using (MemoryStream output = new MemoryStream())
            {
                newImg.Save(output, img.RawFormat);
                return output.ToArray();
            }
        }
    }
    public static byte[] ConvertToMonochrome(byte[] source)
    {
        using (MemoryStream ms = new MemoryStream(source))
        {
            Bitmap bmp = new Bitmap(ms);
            Bitmap grImage = new Bitmap(bmp.Size.Width, bmp.Size.Height);
            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    var color = bmp.GetPixel(i, j);

                    // Gray is the plain average of the three channels, so (200, 100, 50) becomes
                    // 116.
                    int grayTone = (color.R + color.B + color.G) / 3;

                    // Three-argument FromArgb makes each output pixel fully opaque, so source
                    // alpha is not carried over.
                    grImage.SetPixel(i, j, Color.FromArgb(grayTone, grayTone, grayTone));
                }
            }
            using (MemoryStream output = new MemoryStream())
            {
                grImage.Save(output, bmp.RawFormat);
                return output.ToArray();
            }
        }
    }
}
}
