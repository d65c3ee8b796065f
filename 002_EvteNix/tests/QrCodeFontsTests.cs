using System.Text;
using Xunit;

namespace EvteNix.QrCode.Tests
{
    public class QrCodeFontsTests
    {
        [Theory]
        [InlineData(1, 1, "HELLO WORLD")]
        [InlineData(1, 4, "Hello, world! 123")]
        [InlineData(5, 2, "0123456789012345678901234567890123456789")]
        [InlineData(7, 3, "Version seven carries the version information")]
        [InlineData(40, 4, "largest")]
        public void EncodeGivesASymbolThatDecodes(int size, int level, string text)
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode(text, size, level, false);
            Assert.False(fonts.HasError, fonts.ErrorDescription);
            var result = QrSymbol.Decode(font);
            Assert.NotNull(result);
            Assert.Equal(text, result.Text);
        }

        [Theory]
        [InlineData(41, 1, "12345")]
        [InlineData(42, 2, "AB12")]
        [InlineData(43, 1, "Micro!")]
        [InlineData(44, 3, "hello")]
        public void EncodeGivesAMicroQrSymbolThatDecodes(int size, int level, string text)
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode(text, size, level, false);
            Assert.False(fonts.HasError, fonts.ErrorDescription);
            string[] result = QrSymbol.DecodeWithZxingCpp(font);
            Assert.NotNull(result);
            Assert.Equal(text, result[2]);
        }
    }
}
