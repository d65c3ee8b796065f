using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace EvteNix.DataMatrix.Tests
{
    public class DataMatrixFontsTests
    {
        [Fact]
        public void EncodeReportsEmptyInput()
        {
            var fonts = new DataMatrixFonts();
            Assert.Equal("", fonts.Encode(""));
            Assert.True(fonts.HasError);
            Assert.Equal(1, fonts.ErrorNumber);
            Assert.Equal("No string to encode", fonts.ErrorDescription);
        }

        [Fact]
        public void FormatGs1TextRejectsAFormatOutside0To3()
        {
            var fonts = new DataMatrixFonts();
            Assert.Equal("", fonts.FormatGs1Text("(01)09501101530003", 4));
            Assert.Equal("", fonts.FormatGs1Text("(01)09501101530003", -1));
        }

        [Theory]
        [InlineData("png", "\x89PNG")]
        [InlineData("JPG", "\xFF\xD8")]
        [InlineData("jpeg", "\xFF\xD8")]
        [InlineData("gif", "GIF8")]
        [InlineData("bmp", "BM")]
        public void ToImageBytesDrawsTheTextInTheImageType(string imageType, string signature)
        {
            byte[] image = new DataMatrixFonts().ToImageBytes("!#%'", "DejaVu Sans", 12f, 96f, imageType);
            Assert.Equal(signature, Encoding.GetEncoding("ISO-8859-1").GetString(image, 0, signature.Length));
        }

        [Fact]
        public void ToImageBytesGivesNullForAnUnknownTypeOrEmptyText()
        {
            var fonts = new DataMatrixFonts();
            Assert.Null(fonts.ToImageBytes("!#%'", "DejaVu Sans", 12f, 96f, "tiff"));
            Assert.Null(fonts.ToImageBytes("", "DejaVu Sans", 12f));
        }

        [Fact]
        public void ToImageBytesDrawsAMessageForAFontThatIsNotInstalled()
        {
            var fonts = new DataMatrixFonts();
            using (var drawn = new Bitmap(new MemoryStream(fonts.ToImageBytes("!", "DejaVu Sans", 12f))))
            using (var missing = new Bitmap(new MemoryStream(fonts.ToImageBytes("!", "No Such Font Here", 12f))))
            {
                // "Missing: <font>" and "Check installed fonts" on two lines instead of one character
                Assert.True(missing.Width > 5 * drawn.Width);
                Assert.True(missing.Height > drawn.Height);
            }
        }
    }
}
