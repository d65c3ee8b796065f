/*
 * Renders a text in a named font to an encoded image and returns its bytes. The text is measured
 * on a 1×1 bitmap at the target dpi, then filled as a black path on a white bitmap of that
 * measured size, and saved as PNG, JPEG, GIF or BMP. The method returns null for empty text or an
 * unrecognised image type. If the font system resolves a different family than the one requested,
 * a message naming the font is drawn instead of the text.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;

namespace EvteNix
{
    static class ImageMaker
    {
        
        /// <param name="fSize">its design size, not bold, not italic</param>
        /// <param name="dpi">screen dpi</param>
        /// <param name="returnImgType">png/bmp/jpeg/gif</param>
        public static Byte[] ToImageBytes( String fontName , String text , Single fSize, Single dpi = 96.0f, String returnImgType = "png" )
        {
            if (String.IsNullOrEmpty(text)) return null;
            using (Font font = new Font(fontName, fSize))
            {
                // A mismatch between the resolved family name and the requested one means the
                // requested font could not be used.
                if (!String.Equals(font.Name , fontName , StringComparison.CurrentCultureIgnoreCase ) )
                {
                    text = RR.a12 + fontName + RR.a13;
                }
                /* Measure the string */
                SizeF size;
                using (Bitmap measureImage = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
                {
                    measureImage.SetResolution(dpi, dpi);
                    using (Graphics graphics = Graphics.FromImage(measureImage))
                    {
                        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        // The measurement uses the same dpi and hint as the final bitmap, so the
                        // pixel size matches. Width and height are truncated to whole pixels
                        // below.
                        size = graphics.MeasureString(text, font);
                    }
                }
                /* Draw the string on a bitmap */
                using (Bitmap bitmap = new Bitmap((Int32)size.Width, (Int32)size.Height, PixelFormat.Format32bppRgb))
                {
                    bitmap.SetResolution(dpi, dpi);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        graphics.Clear(Color.White);
                        {
                            // Converts the point size to pixels for the path, because AddString
                            // takes emSize in world units. For example, 12 pt at 96 dpi gives 16
                            // px.
                            float emSize = (font.SizeInPoints / 72) * graphics.DpiX;

                             using (GraphicsPath path = new GraphicsPath())
                             {
                                 // Always drawn with the regular style and typographic format,
                                 // matching the plain design size that fSize describes.
                                 path.AddString(text, font.FontFamily, (Int32)FontStyle.Regular, emSize, new Point(0, 0), StringFormat.GenericTypographic);
                                     graphics.FillPath(Brushes.Black, path);
                            }
                        }
                    }
                
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ImageFormat imageFormat = null;
                        // The type is compared in lower case. JPEG accepts two spellings, RR.a15
                        // and RR.a16.
                        String suffix = returnImgType.ToLower();
                        if (suffix.Equals( RR.a14 ) ) imageFormat = ImageFormat.Png;
                        else if (suffix.Equals( RR.a15 ) || suffix.Equals( RR.a16 )) imageFormat = ImageFormat.Jpeg;
                        else if(suffix.Equals( RR.a17 )) imageFormat = ImageFormat.Gif;
                        else if(suffix.Equals( RR.a18 )) imageFormat = ImageFormat.Bmp;
                        // An unknown type returns null only after the drawing work has been done.
                        if (imageFormat == null) return null;
                        bitmap.Save(ms, imageFormat);
                        return ms.ToArray();
                    }
                }
            }
        }



    }
}
