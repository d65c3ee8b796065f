using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace EvteNix.DataMatrix.Tests
{
    /// <summary>
    /// DataMatrix's own encoding steps on text given as bytes (BarcodeData gets the text after its escape patterns,
    /// which are hidden here), read back with ZXing.Net's DataMatrix decoder. Parts 001 and 004 both run these.
    /// </summary>
    public class DataMatrixTests
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        // The decoded result, or null when DataMatrix reports an error (in dataMatrix.Error).
        private static ZXing.Common.DecoderResult Decode(DataMatrix dataMatrix, string text, out int rows)
        {
            var data = new BarcodeData();
            data.Set(Latin1.GetBytes(text));
            object[] args = { data, null, DataMatrix.AllSymbolDescriptions[dataMatrix.MinimumSize], null };
            MethodInfo encodeBarcode = typeof(DataMatrix).GetMethod("EncodeBarcode", BindingFlags.NonPublic | BindingFlags.Instance);
            rows = 0;
            if (!(bool)encodeBarcode.Invoke(dataMatrix, args))
                return null;
            var dots = (BitArray)args[1];
            rows = ((SymbolDesc)args[3]).SymbolSizeRows;
            int cols = ((SymbolDesc)args[3]).SymbolSizeCols;
            var modules = new bool[rows][];
            for (int y = 0; y < rows; y++)
                modules[y] = Enumerable.Range(0, cols).Select(x => dots[y * cols + x]).ToArray();
            return new ZXing.Datamatrix.Internal.Decoder().decode(modules);
        }

        // 1,400 digit pairs fit only 144x144: ten blocks of 156 or 155 data codewords.
        [Fact]
        public void TheLargestSymbolDecodesWithoutCorrections()
        {
            string digits = string.Concat(Enumerable.Repeat("0123456789", 280));
            var result = Decode(new DataMatrix(), digits, out int rows);
            Assert.Equal(144, rows);
            Assert.Equal(digits, result.Text);
            Assert.Equal(0, result.ErrorsCorrected);
        }

        [Theory]
        [InlineData((int)DataMatrixEncoding.X12, 10, "ABCDE")]
        [InlineData((int)DataMatrixEncoding.X12, 12, "ABCDE")]
        [InlineData((int)DataMatrixEncoding.C40, 10, "A\u00C1")]
        [InlineData((int)DataMatrixEncoding.Auto, 10, "1234\u00E9\u00E9\u00E9\u00E9\u00E9\u00E9")]
        public void ModesEndAsTheStandardSays(int encoding, int minimumRows, string text)
        {
            var dataMatrix = new DataMatrix { DataMatrixEncoding = (DataMatrixEncoding)encoding };
            dataMatrix.MinimumSize = DataMatrix.AllSymbolDescriptions.Values.First(d => d.SymbolSizeRows == minimumRows).Size;
            Assert.Equal(text, Decode(dataMatrix, text, out _).Text);
        }

        [Fact]
        public void AutoLooksAheadAfterADigitNextToALetter()
        {
            var data = new BarcodeData();
            data.Set(Latin1.GetBytes("1ABCDEFGH"));
            byte[] codewords = new byte[2178];
            int used = -1;
            var encoder = new DataMatrixTextEncoder(DataMatrixEncoding.Auto);
            Assert.True(encoder.Encode(data, ref codewords, ref used, DataMatrix.AllSymbolDescriptions[new DataMatrix().MinimumSize]));
            // C40 latch, three triplets, unlatch: no "1A" in ASCII first
            Assert.Equal(230, codewords[0]);
            Assert.Equal(8, used);
        }

        [Fact]
        public void EdifactRejectsTheUnderscore()
        {
            var dataMatrix = new DataMatrix { DataMatrixEncoding = DataMatrixEncoding.Edifact };
            Assert.Null(Decode(dataMatrix, "AB_CD", out _));
            Assert.Equal(23, dataMatrix.Error.ErrorNumber);
        }
    }
}
