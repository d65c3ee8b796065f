using System;
using System.Linq;
using System.Text;
using EvteNix.QrCode.QrBill;
using EvteNix.QrCode.Tests;
using Xunit;

namespace CRUFLQrCode.Tests
{
    public class ZALRONORQrCodeTests
    {
        private static string Hex(string text, string encoding = "UTF-16")
        {
            return BitConverter.ToString(Encoding.GetEncoding(encoding).GetBytes(text)).Replace("-", "");
        }

        // What a report does: ask for part 0, 1, 2 ... and join them until one comes back empty.
        private static string Join(Func<int, string> part)
        {
            var symbol = new StringBuilder();
            for (int partNum = 0; ; partNum++)
            {
                string text = part(partNum);
                Assert.True(text.Length <= 253);
                if (text.Length == 0)
                    return symbol.ToString();
                symbol.Append(text);
            }
        }

        [Fact]
        public void QrCodeEncodeGivesTheSymbolInPartsOfAtMost253Characters()
        {
            var functions = new ZALRONORQrCode();
            string symbol = Join(p => functions.QrCodeEncode(p, "Crystal Reports", 2, 2, false));
            Assert.Equal(13 * 13 + 12 * 2, symbol.Length);
            Assert.Equal("Crystal Reports", QrSymbol.Decode(symbol).Text);
            Assert.Equal("", functions.QrCodeEncode(0, ""));
            Assert.Equal("", functions.QrCodeEncode(-1, "Crystal Reports", 1, 1, false));
        }

        [Fact]
        public void QrCodeEncodeBringsSizeLevelAndFnc1ModeIntoRange()
        {
            var functions = new ZALRONORQrCode();
            string largest = Join(p => functions.QrCodeEncode(p, "x", 99, 9, false));
            Assert.Equal(89 * (89 + 2) - 2, largest.Length);
            Assert.Equal("x", QrSymbol.Decode(largest).Text);
            string smallest = Join(p => functions.QrCodeEncode(p, "x", -5, -5, false, -1));
            Assert.Equal("x", QrSymbol.Decode(smallest).Text);
            string aim = Join(p => functions.QrCodeEncode(p, "99xyz", 1, 1, false, 7));
            Assert.Equal("]Q5", QrSymbol.DecodeWithZxingCpp(aim)[1]);
        }

        [Fact]
        public void ArrayAndHexFormsJoinAndDecodeTheirInput()
        {
            var functions = new ZALRONORQrCode();
            Assert.Equal("Grüße aus Zürich", QrSymbol.Decode(Join(p => functions.QrCodeEncodeArray(p, new[] { "Grüße", " aus ", "Zürich" }, 1, 1, false))).Text);
            Assert.Equal("Grüße", QrSymbol.Decode(Join(p => functions.QrCodeEncodeFromHex(p, Hex("Grüße"), 1, 1, false))).Text);
            Assert.Equal("Grüße", QrSymbol.Decode(Join(p => functions.QrCodeEncodeFromHex(p, Hex("Grüße", "ISO-8859-1"), 1, 1, false, 0, 0, 0, "ISO-8859-1"))).Text);
            Assert.Equal("Grüße", QrSymbol.Decode(Join(p => functions.QrCodeEncodeFromHexArray(p, new[] { Hex("Grü"), Hex("ße") }, 1, 1, false))).Text);
        }

        [Fact]
        public void QrCodeEncodeFromHexArrayEncodesASwissQrBill()
        {
            var functions = new ZALRONORQrCode();
            string[] bill =
            {
                "BILLQR", Hex("SPC"),
                Hex("CdtrInfIBAN"), Hex("CH4431999123000889012"), Hex("CdtrInfCdtrAdrTp"), Hex("S"),
                Hex("CdtrInfCdtrName"), Hex("Robert Schneider AG"), Hex("CdtrInfCdtrPstCd"), Hex("2501"),
                Hex("CdtrInfCdtrTwnNm"), Hex("Biel"), Hex("CdtrInfCdtrCtry"), Hex("CH"),
                Hex("CcyAmtAmt"), Hex("1949.75"), Hex("CcyAmtCcy"), Hex("CHF"), Hex("RmtInfTp"), Hex("NON"),
                Hex("NewLine"), Hex("\n")
            };
            string text = QrSymbol.Decode(Join(p => functions.QrCodeEncodeFromHexArray(p, bill, 1, 2, false))).Text;
            string[] lines = text.Split('\n');
            Assert.Equal(new[] { "SPC", "0200", "1", "CH4431999123000889012", "S", "Robert Schneider AG", "", "", "2501", "Biel", "CH" }, lines.Take(11));
            Assert.Equal(new[] { "1949.75", "CHF" }, lines.Skip(18).Take(2));
            Assert.Equal("NON", lines[27]);
            Assert.Equal("S1", lines.Last());

            string[] wrongLayout = { "BILLQR", Hex("SPC"), Hex("CdtrInfIBAN") };
            Assert.Equal("[ Error: invalid format ]", QrSymbol.Decode(Join(p => functions.QrCodeEncodeFromHexArray(p, wrongLayout, 1, 2, false))).Text);
        }

        [Fact]
        public void QrBillPutsTheBillingInformationOnOneLineStartingWithS1()
        {
            var encoder = new QrBillEncoder();
            string[] lines = encoder.Encode(new[] { "SPC", "NewLine", "\n", "BillInfo20", "A-1", "AltPmtInfAltPmt", "Alt" }).Split('\n');
            Assert.Equal(new[] { "//S1/20/A-1", "Alt" }, lines.Skip(lines.Length - 2));
            lines = encoder.Encode(new[] { "SPC", "NewLine", "\n", "RmtInfAddInfStdBkgInf", "//S1/10/X", "AltPmtInfAltPmt", "Alt" }).Split('\n');
            Assert.Equal(new[] { "//S1/10/X", "Alt" }, lines.Skip(lines.Length - 2));
        }

        [Fact]
        public void QrCodeFormatGs1TextRejectsAFormatOutside0To3()
        {
            Assert.Equal("WrongTextFormatType", new ZALRONORQrCode().QrCodeFormatGs1Text("(01)09501101530003", 4));
        }

        [Theory]
        [InlineData(0x20AC, "E282AC")]
        [InlineData(70000, "")]
        public void CharWToUtf8HexGivesTheUtf8BytesOfAUtf16CodeUnit(int chrW, string hex)
        {
            Assert.Equal(hex, new ZALRONORQrCode().CharWToUtf8Hex(chrW));
        }

        [Theory]
        [InlineData(0xFC, "ISO-8859-1", "C3BC")]
        [InlineData(0xFC, "no-such-codepage", "")]
        [InlineData(-1, "ISO-8859-1", "")]
        public void CharToUtf8HexGivesTheUtf8BytesOfACodePageCharacter(int chr, string codepage, string hex)
        {
            Assert.Equal(hex, new ZALRONORQrCode().CharToUtf8Hex(chr, codepage));
        }

        [Theory]
        [InlineData("K", "Robert Schneider AG", true)]
        [InlineData("S", "", false)]
        [InlineData("S", null, false)]
        [InlineData("K", "Robert Schneider AG Robert Schneider AG Robert Schneider AG Robert Schn", false)]
        [InlineData("X", "Robert Schneider AG", false)]
        public void VerifyAddressChecksNameAndAddressType(string addressType, string name, bool valid)
        {
            Assert.Equal(valid, new QrBillEncoder().VerifyAddress(addressType, name, "Rue du Lac", "1268", "2501", "Biel", "CH"));
        }
    }
}
