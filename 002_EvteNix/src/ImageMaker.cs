using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;


namespace EvteNix
{
  internal static class ImageMaker
  {

    /// <summary>
    /// Returns byte array of an image for given font, text, ... 
    /// image type: "PNG/png", "BMP/bmp", "GIF/gif", "JPG/JPEG/jpg/jpeg"
    /// </summary>
    /// <param name="fontName">Name of font.</param>
    /// <param name="strText">Text</param>
    /// <param name="fontSize">Font size in points (e.g. 12.0).</param>
    /// <param name="dpi">Dots per inch (e.g. 96)</param>
    /// <param name="imageType">Image type: "PNG/png", "BMP/bmp", "GIF/gif", "JPG/JPEG/jpg/jpeg".</param>
    public static byte[]? ToImageBytes(string fontName, string strText, float fontSize, float dpi = 96f, string imageType = "png")
    {
      if (String.IsNullOrEmpty(strText))
        return default;

      using (var newFont = new Font(fontName, fontSize))
      {
        if (!newFont.Name.Equals(fontName, StringComparison.CurrentCultureIgnoreCase))
        {
          strText = "FONT NOT FOUND: " + fontName;
        }

        // First, create a Bitmap with 1 pixel to measure the required size to draw image.
        //
        SizeF size;
        using (var newBm = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
        {
          newBm.SetResolution(dpi, dpi);
          using (var newGr = Graphics.FromImage(newBm))
          {
            newGr.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            size = newGr.MeasureString(strText, newFont);
          }
        }

        // Second, create a Bitmap using existing height and width.
        //
        using (var newBm = new Bitmap((int)size.Width, (int)size.Height, PixelFormat.Format32bppRgb))
        {
          newBm.SetResolution(dpi, dpi);
          using (var newGr = Graphics.FromImage(newBm))
          {
            newGr.SmoothingMode = SmoothingMode.HighQuality;
            newGr.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            newGr.Clear(Color.White);

            var emSize = newFont.SizeInPoints / 72 * newGr.DpiX;
            using (var path = new GraphicsPath())
            {
              path.AddString(strText,
                  newFont.FontFamily,
                  (int)FontStyle.Regular,
                  emSize,
                  new Point(0, 0),
                  StringFormat.GenericTypographic);

              newGr.FillPath(Brushes.Black, path);
            }

            // Then, create a memory stream for the output image.
            //
            using (MemoryStream memoryStream = new())
            {
              ImageFormat? imageFormat = null;
              var imageTypeLower = imageType.ToLower();
              if (imageTypeLower.Equals("png"))
              {
                imageFormat = ImageFormat.Png;
              }
              else if (imageTypeLower.Equals("jpg") || imageTypeLower.Equals("jpeg"))
              {
                imageFormat = ImageFormat.Jpeg;
              }
              else if (imageTypeLower.Equals("gif"))
              {
                imageFormat = ImageFormat.Gif;
              }
              else if (imageTypeLower.Equals("bmp"))
              {
                imageFormat = ImageFormat.Bmp;
              }

              if (imageFormat == null)
                return default;

              newBm.Save(memoryStream, imageFormat);
              return memoryStream.ToArray();
            }
          }
        }
      }
    }

  }
}
