using System;
using Xunit;

namespace CRUFLDataMatrix.Tests
{
    public class ZALRONORDataMatrixTests
    {
        [Theory]
        [InlineData(0x20AC, "E282AC")]
        [InlineData(-1, "")]
        [InlineData(65536, "")]
        public void CharWToUtf8HexGivesTheUtf8BytesOfAUtf16CodeUnit(int chrW, string hex)
        {
            Assert.Equal(hex, new ZALRONORDataMatrix().CharWToUtf8Hex(chrW));
        }

        [Theory]
        [InlineData(0xA4, "ISO-8859-15", "E282AC")]
        [InlineData(0xE9, "no-such-codepage", "")]
        [InlineData(256, "ISO-8859-1", "")]
        public void CharToUtf8HexGivesTheUtf8BytesOfACodePageCharacter(int chr, string codepage, string hex)
        {
            Assert.Equal(hex, new ZALRONORDataMatrix().CharToUtf8Hex(chr, codepage));
        }

        [Fact]
        public void EncodeFunctionsGiveNothingForBlankInputOrANegativePart()
        {
            var functions = new ZALRONORDataMatrix();
            Assert.Equal("", functions.DataMatrixEncode(0, ""));
            Assert.Equal("", functions.DataMatrixEncode(-1, "HELLO"));
            Assert.Equal("", functions.DataMatrixEncodeArray(0, new[] { "", "" }));
            Assert.Equal("", functions.DataMatrixEncodeFromHex(0, ""));
            Assert.Equal("", functions.DataMatrixEncodeFromHexArray(-1, new[] { "4100", "4200" }));
            Assert.Throws<Exception>(() => functions.DataMatrixEncodeFromHex(0, "410"));
        }

        [Fact]
        public void DataMatrixFormatGs1TextRejectsAFormatOutside0To3()
        {
            Assert.Equal("", new ZALRONORDataMatrix().DataMatrixFormatGs1Text("(01)09501101530003", 4));
        }
    }
}
