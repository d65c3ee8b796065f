/*
 * Renders a text string as black glyphs on a white bitmap and returns the encoded image bytes. The
 * text is first measured on a throwaway bitmap at the requested DPI, and that size fixes the
 * output bitmap. The text is then drawn as a filled outline path, and the bitmap is encoded in the
 * format named by imageType.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace EvteNix
{
    static class ImageMaker
    {
        public static byte[] ToImageBytes(string fFamily, string BarCodeP, float fSize, float DPI100 = 96, string imageType = "png")
        {
            // Null or empty text returns null before any GDI+ object is created.
            if (string.IsNullOrEmpty(BarCodeP))
                return null;

            using (Font FreeFont = new Font(fFamily, fSize))
            {
                // When the family isn't installed, GDI+ substitutes another family, so the names
                // differ; the message naming the missing font is then rendered in place of the
                // text.
                if (!FreeFont.Name.Equals(fFamily, StringComparison.CurrentCultureIgnoreCase))
                {
                    BarCodeP = @"Unable to find font """ + fFamily + @""" called!";
                }

                SizeF stringSize;
                // Measuring needs a Graphics with the same DPI and text hint as the final drawing,
                // so a 1x1 bitmap serves only for that.
                using (Bitmap emptyBitMap = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
                {
                    emptyBitMap.SetResolution(DPI100, DPI100);
                    using (Graphics graphicsExample = Graphics.FromImage(emptyBitMap))
                    {
                        graphicsExample.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        stringSize = graphicsExample.MeasureString(BarCodeP, FreeFont);
                    }
                }
                using (Bitmap bmpBarCode = new Bitmap((int)stringSize.Width, (int)stringSize.Height, PixelFormat.Format32bppRgb))
                {
                    bmpBarCode.SetResolution(DPI100, DPI100);
                    using (Graphics Draws = Graphics.FromImage(bmpBarCode))
                    {
                        Draws.SmoothingMode = SmoothingMode.HighQuality;
                        Draws.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        Draws.Clear(Color.White);
                        // AddString takes the em size in the Graphics' units, here pixels, so
                        // points are converted: 12 pt at 96 DPI gives 12 / 72 * 96 = 16 pixels.
                        float fSizeInPixels = ((FreeFont.SizeInPoints / 72) * Draws.DpiX);
                        using (GraphicsPath BarCodePath = new GraphicsPath())
                        {
                            BarCodePath.AddString(BarCodeP, FreeFont.FontFamily, (int)FontStyle.Regular, fSizeInPixels, new PointF(), StringFormat.GenericTypographic);
                            Draws.FillPath(Brushes.Black, BarCodePath);
                        }

                        using (MemoryStream stream = new MemoryStream())
                        {
                            ImageFormat imgfmt = null;
                            // Matching ignores case, and jpg and jpeg both select JPEG.
                            string imgType = imageType.ToLower();
                            if (imgType.Equals("png"))
                                imgfmt = ImageFormat.Png;
                            else if (imgType.Equals("jpg") || imgType.Equals("jpeg"))
                                imgfmt = ImageFormat.Jpeg;
                            else if (imgType.Equals("gif"))
                                imgfmt = ImageFormat.Gif;
                            else if (imgType.Equals("bmp"))
                                imgfmt = ImageFormat.Bmp;

                            // Any other type name returns null without saving.
                            if (imgfmt == null)
                                return null;

                            bmpBarCode.Save(stream, imgfmt);
                            return stream.ToArray();
                        }
                    }
                }
            }
        }
    }
}
