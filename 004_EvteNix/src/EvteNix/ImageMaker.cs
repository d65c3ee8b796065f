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
        
        /// <param name="fSize">it's desing size ,not bold ,not Italic </param>
        /// <param name="dpi">screen dpi</param>
        /// <param name="returnImgType">png/bmp/jpeg/gif</param>
        public static Byte[] ToImageBytes( String fontName , String text , Single fSize, Single dpi = 96.0f, String returnImgType = "png" )
        {
            if (String.IsNullOrEmpty(text)) return null;
            using (Font font = new Font(fontName, fSize))
            {
                if (!String.Equals(font.Name , fontName , StringComparison.CurrentCultureIgnoreCase ) )
                {
                    text = RR.a12 + fontName + RR.a13;
                }
                /* Measure the string */
                SizeF sIz;
                using (Bitmap measureImage = new Bitmap(1, 1, PixelFormat.Format32bppRgb))
                {
                    measureImage.SetResolution(dpi, dpi);
                    using (Graphics graphics = Graphics.FromImage(measureImage))
                    {
                        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        sIz = graphics.MeasureString(text, font);
                    }
                }
                /* Draw the string on a bitmap */
                using (Bitmap theBM = new Bitmap((Int32)sIz.Width, (Int32)sIz.Height, PixelFormat.Format32bppRgb))
                {
                    theBM.SetResolution(dpi, dpi);
                    using (Graphics graphics1 = Graphics.FromImage(theBM))
                    {
                        graphics1.SmoothingMode = SmoothingMode.HighQuality;
                        graphics1.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        graphics1.Clear(Color.White);
                        {
                            float emSize = (font.SizeInPoints / 72) * graphics1.DpiX;

                             using (GraphicsPath path = new GraphicsPath())
                             {
                                 path.AddString(text, font.FontFamily, (Int32)default, emSize, new Point(0, 0), StringFormat.GenericTypographic);
                                     graphics1.FillPath(Brushes.Black, path);
                            }
                        }
                    }
                
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ImageFormat iFmt = null;
                        String suffix = returnImgType.ToLower();
                        if (suffix.Equals( RR.a14 ) ) iFmt = ImageFormat.Png;
                        else if (suffix.Equals( RR.a15 ) || suffix.Equals( RR.a16 )) iFmt = ImageFormat.Jpeg;
                        else if(suffix.Equals( RR.a17 )) iFmt = ImageFormat.Gif;
                        else if(suffix.Equals( RR.a18 )) iFmt = ImageFormat.Bmp;
                        if (iFmt == null) return null;
                        theBM.Save(ms, iFmt);
                        return ms.ToArray();
                    }
                }
            }
        }



    }
}
