using System;
using System.Linq;
using System.Text;
using EvteNix.QrCode.QrBill;
using Xunit;

namespace EvteNix.QrCode.Tests
{
    public class QrCodeFontsTests
    {
        private static int Width(string font, string lineTerminator = "\r\n")
        {
            return QrSymbol.ToModules(font, lineTerminator).GetLength(1);
        }

        [Theory]
        [InlineData(1, 1, "HELLO WORLD")]
        [InlineData(2, 2, "a0123456789012345678901234567890123456789")]   // fits only as byte + numeric segments
        [InlineData(7, 3, "Version seven carries the version information")]
        [InlineData(40, 4, "largest")]
        public void EncodeGivesAQrCodeThatDecodes(int size, int level, string text)
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode(text, size, level, false);
            Assert.False(fonts.HasError, fonts.ErrorDescription);
            Assert.Equal(text, QrSymbol.Decode(font).Text);
            Assert.Equal(17 + 4 * size + 1, Width(font));
        }

        [Theory]
        [InlineData(41, 1, "12345")]
        [InlineData(42, 2, "AB12")]
        [InlineData(43, 1, "Micro!")]
        [InlineData(44, 3, "hello")]
        public void EncodeGivesAMicroQrThatDecodes(int size, int level, string text)
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode(text, size, level, false);
            Assert.False(fonts.HasError, fonts.ErrorDescription);
            string[] result = QrSymbol.DecodeWithZxingCpp(font);
            Assert.NotNull(result);
            Assert.Equal("MircoQRCode", result[0]);
            Assert.Equal(text, result[2]);
            Assert.Equal(2 * (size - 40) + 9 + 1, Width(font));
        }

        [Fact]
        public void EncodeTakesTheSmallestSymbolThatHoldsTheDataAndNoSmallerThanAsked()
        {
            var fonts = new QrCodeFonts();
            Assert.Equal(30, Width(fonts.Encode("A", 3, 1, false)));
            Assert.Equal(26, Width(fonts.Encode(new string('7', 60), 1, 1, false)));
            // M1 holds digits only: letters take M2
            Assert.Equal(14, Width(fonts.Encode("AB", 41, 1, false)));
        }

        [Fact]
        public void EncodeDrawsBorderAndQuietZoneAndJoinsRowsWithTheLineTerminator()
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode("HELLO", 1, 1, false, 0, 2, 1, "UTF-8", "\n");
            Assert.Equal(21 + 2 * 3 + 1, Width(font, "\n"));
            string[] rows = font.Split('\n');
            Assert.Equal(14, rows.Length);
            // border row over quiet zone row: top dark, bottom dark only in the border column; the last column pads
            Assert.Equal("." + new string(',', 12) + "*", rows[0]);
            Assert.False(font.EndsWith("\n"));
            Assert.Equal("HELLO", QrSymbol.Decode(font, "UTF-8", "\n").Text);
        }

        [Theory]
        [InlineData("UTF-8", "Grüße, 日本")]
        [InlineData("ISO-8859-1", "Grüße")]
        public void EncodeTakesTheCharacterOutputEncoding(string encoding, string text)
        {
            var fonts = new QrCodeFonts();
            string font = fonts.Encode(text, 1, 1, false, 0, 0, 0, encoding);
            Assert.Equal(text, QrSymbol.Decode(font, encoding).Text);
        }

        [Fact]
        public void EncodeWithFnc1InSecondPositionTakesTheApplicationIndicatorFromTheData()
        {
            var fonts = new QrCodeFonts();
            string[] digits = QrSymbol.DecodeWithZxingCpp(fonts.Encode("37ABC123", 1, 1, false, 2));
            Assert.Equal("]Q5", digits[1]);
            Assert.Equal("37ABC123", digits[2]);
            string[] letter = QrSymbol.DecodeWithZxingCpp(fonts.Encode("aXYZ", 1, 1, false, 2));
            Assert.Equal("aXYZ", letter[2]);
            Assert.Equal("", fonts.Encode("-XYZ", 1, 1, false, 2));
            Assert.Equal(7, fonts.ErrorNumber);
        }

        [Theory]
        [InlineData("", 1, 1, false, 0, 1)]                 // empty input
        [InlineData("(01)09501101530003", 1, 1, false, 1, 2)] // GS1 translation rests on hidden strings
        [InlineData("plain text", 1, 1, true, 0, 3)]        // BarcodeData's escape pattern is hidden
        [InlineData("x", 44, 4, false, 0, 5)]               // Micro QR has no level H
        [InlineData("x", 42, 3, false, 0, 5)]               // M2 has no level Q
        [InlineData("123", 41, 1, false, 2, 6)]             // Micro QR has no FNC1
        public void EncodeReportsErrors(string text, int size, int level, bool allowSpecialChars, int fnc1Mode, int error)
        {
            var fonts = new QrCodeFonts();
            Assert.Equal("", fonts.Encode(text, size, level, allowSpecialChars, fnc1Mode));
            Assert.True(fonts.HasError);
            Assert.Equal(error, fonts.ErrorNumber);
            Assert.False(string.IsNullOrEmpty(fonts.ErrorDescription));
        }

        [Fact]
        public void EncodeReportsDataTooLongForVersion40AndM4()
        {
            var fonts = new QrCodeFonts();
            Assert.Equal("", fonts.Encode(new string('x', 1300), 1, 4, false));
            Assert.Equal(4, fonts.ErrorNumber);
            Assert.Equal("", fonts.Encode("This does not fit M4", 41, 1, false));
            Assert.Equal(4, fonts.ErrorNumber);
            Assert.NotEqual("", fonts.Encode("fits", 1, 1, false));
            Assert.False(fonts.HasError);
        }

        [Fact]
        public void EncodeFromHexAndFromBytesDecodeTheirInputEncodingFirst()
        {
            var fonts = new QrCodeFonts();
            string hex = fonts.GetEncodingAsHex("Größe", "UTF-16");
            Assert.Equal("Größe", QrSymbol.Decode(fonts.EncodeFromHex(hex, 1, 1, false, 0, 0, 0, "UTF-16", "UTF-8")).Text);
            byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes("Größe");
            Assert.Equal("Größe", QrSymbol.Decode(fonts.EncodeFromBytes(bytes, 1, 1, false, 0, 0, 0, "ISO-8859-1", "UTF-8")).Text);
            // the default output encoding keeps each character as it is
            Assert.Equal("Größe", QrSymbol.Decode(fonts.EncodeFromBytes(bytes, 1, 1, false, 0, 0, 0, "ISO-8859-1"), "ISO-8859-1").Text);
            Assert.Throws<Exception>(() => fonts.EncodeFromHex("414"));
        }

        [Fact]
        public void FormatGs1TextRejectsAnUnknownFormat()
        {
            var fonts = new QrCodeFonts();
            Assert.Equal(ErrorDesc.InvalidFormat, fonts.FormatGs1Text("(01)09501101530003", 4));
            Assert.Equal(ErrorDesc.InvalidFormat, fonts.FormatGs1Text("(01)09501101530003", -1));
        }

        [Fact]
        public void EncodingHelpersConvertBetweenTextHexAndBase64()
        {
            var fonts = new QrCodeFonts();
            Assert.Equal(new byte[] { 0x47, 0xC3, 0xBC }, fonts.GetEncodingAsBytes("Gü"));
            Assert.Equal("47FC", fonts.GetEncodingAsHex("Gü", "ISO-8859-1"));
            Assert.Null(fonts.GetEncodingAsBytes("Gü", "no-such-encoding"));
            Assert.Equal("", fonts.GetEncodingAsHex("Gü", "no-such-encoding"));
            Assert.Equal("SGkK", fonts.BytesToBase64(new byte[] { 0x48, 0x69, 0x0A }));
            Assert.Equal("SGkK", fonts.HexToBase64("48690a"));
            Exception odd = Assert.Throws<Exception>(() => fonts.HexToBase64("486"));
            Assert.Equal(ErrorDesc.MisMatched, odd.Message);
        }

        [Fact]
        public void ToImageBytesDrawsTheTextInTheImageType()
        {
            var fonts = new QrCodeFonts();
            byte[] png = fonts.ToImageBytes("!#%'", "DejaVu Sans", 12f);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            byte[] bmp = fonts.ToImageBytes("!#%'", "DejaVu Sans", 12f, 96f, "BMP");
            Assert.Equal("BM", Encoding.ASCII.GetString(bmp, 0, 2));
            Assert.Null(fonts.ToImageBytes("!#%'", "DejaVu Sans", 12f, 96f, "tiff"));
            Assert.Null(fonts.ToImageBytes("", "DejaVu Sans", 12f));
        }

        [Fact]
        public void QrBillPropsSetPropertySetsAFieldByItsCode()
        {
            var props = new QrBillProps();
            props.SetProperty(" 4* ", "CH4431999123000889012");
            props.SetProperty("8ref", "210000000003139471430009017");
            Assert.Equal("CH4431999123000889012", props.CdtrInfIBAN);
            Assert.Equal("210000000003139471430009017", props.RmtInfRef);
            Assert.Throws<ArgumentOutOfRangeException>(() => props.SetProperty("CdtrInfIBAN", "x"));
        }
    }
}
