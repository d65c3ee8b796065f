using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvteNix
{
    static class ImageMaker
    {
        /// <summary>
        /// Convert text to image in bytes, with help of a font and a dpi value
        /// </summary>
        /// <param name="fontName">The name of the font</param>
        /// <param name="text">The text that you want to write in image</param>
        /// <param name="sizeInPoint">The size of the characters, which text will be written with font, in point</param>
        /// <param name="dpi">The dots per inch value of the font and output file</param>
        /// <returns>The bytes array of the image file, which content text</returns>
        public static byte[] ToImageBytes(string fontName, string text, float sizeInPoint, float dpi = 96, string format = "png")
        {
            if (string.IsNullOrEmpty(text)) return null;

            using (Font font = new Font(fontName, sizeInPoint))
            {
                if (!string.Equals(font.Name, fontName, StringComparison.CurrentCultureIgnoreCase))
                {
                    text = "Missing: " + fontName + "\nCheck installed fonts";
                }

                SizeF sz;
                using (Bitmap bmpSz = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
                {
                    bmpSz.SetResolution(dpi, dpi);
                    using (Graphics g = Graphics.FromImage(bmpSz))
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        sz = g.MeasureString(text, font);
                    }
                }

                using (Bitmap bitmap = new Bitmap((int)sz.Width, (int)sz.Height, PixelFormat.Format32bppRgb))
                {
                    bitmap.SetResolution(dpi, dpi);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                        g.Clear(Color.White);
                        var fEmSize = font.SizeInPoints / 72 * g.DpiX;

                        using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            gp.AddString(text, font.FontFamily, (int)FontStyle.Regular, fEmSize, new Point(0, 0), StringFormat.GenericTypographic);
                            g.FillPath(Brushes.Black, gp);
                        }

                        using (MemoryStream ms = new MemoryStream())
                        {
                            ImageFormat imgFormat = null;
                            string imgFormatName = format.ToLower();
                            if (imgFormatName.Equals("png")) { imgFormat = ImageFormat.Png; }
                            else if (imgFormatName.Equals("jpg") || imgFormatName.Equals("jpeg")) { imgFormat = ImageFormat.Jpeg; }
                            else if (imgFormatName.Equals("gif")) { imgFormat = ImageFormat.Gif; }
                            else if (imgFormatName.Equals("bmp")) { imgFormat = ImageFormat.Bmp; }
                            if (imgFormat == null) return null;
                            bitmap.Save(ms, imgFormat);
                            return ms.ToArray();
                        }
                    }
                }
            }
        }
    }
}
