using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace EvteNix.Pdf417.Tests
{
    public class Pdf417Tests
    {
        [Fact]
        public void EncodeReportsEmptyInput()
        {
            var pdf417 = new Pdf417();
            Assert.Equal("", pdf417.Encode(""));
            Assert.True(pdf417.Error.HasError);
            Assert.Equal(1, pdf417.Error.ErrorNumber);
            Assert.Equal("The input string is empty", pdf417.Error.ErrorDescription);
        }

        // Each codeword is 4 bars and 4 spaces over 17 modules, a bar first; cluster (b1 - b2 + b3 - b4 + 9) mod 9.
        [Fact]
        public void ClusterNumbersHoldThe929PatternsOfClusters0_3And6()
        {
            for (int row = 0; row < 3; row++)
            {
                int[] patterns = Patterns.ClusterNumbers[row];
                Assert.Equal(929, patterns.Distinct().Count());
                foreach (int pattern in patterns)
                {
                    var widths = new int[8];
                    int element = 0;
                    for (int bit = 16; bit >= 0; bit--)
                    {
                        bool bar = ((pattern >> bit) & 1) != 0;
                        if (bit < 16 && bar != (((pattern >> (bit + 1)) & 1) != 0))
                            element++;
                        Assert.Equal(element % 2 == 0, bar);
                        widths[element]++;
                    }
                    Assert.Equal(7, element);
                    Assert.All(widths, w => Assert.InRange(w, 1, 6));
                    Assert.Equal(3 * row, (widths[0] - widths[2] + widths[4] - widths[6] + 9) % 9);
                }
            }
        }

        // The generator polynomial of each level is the product of (x - 3^i), i = 1 .. 2^(level+1), modulo 929.
        [Fact]
        public void ErrorCorrectionTablesHoldTheGeneratorPolynomials()
        {
            for (int level = 0; level <= 8; level++)
            {
                int k = Patterns.ErrCorrWordsPerLevel[level];
                Assert.Equal(1 << (level + 1), k);
                var g = new long[k + 1];
                g[0] = 1;
                long root = 1;
                for (int i = 1; i <= k; i++)
                {
                    root = root * 3 % 929;
                    for (int j = i; j >= 0; j--)
                        g[j] = ((j > 0 ? g[j - 1] : 0) - root * g[j] % 929 + 929) % 929;
                }
                Assert.Equal(g.Take(k).Select(c => (int)c), Patterns.pCoefficients[level]);
            }
        }

        // 0x000102030405 = 4328719365 = 5 * 900^3 + 844 * 900^2 + 88 * 900 + 165, after the latch for whole groups
        [Fact]
        public void ByteCompactionGivesFiveCodewordsForEachSixBytes()
        {
            var data = new BarcodeData(BarcodeData.Symbology.Pdf417);
            data.Set(new byte[] { 0, 1, 2, 3, 4, 5 });
            List<int> codewords = new Pdf417().HighLevelAuto(data);
            Assert.Equal(new[] { 924, 0, 5, 844, 88, 165 }, codewords);
        }

        [Fact]
        public void FontHasACharacterForEach2x2DotBlock()
        {
            var dots = new BitArray(32 * 2);
            for (int value = 0; value < 16; value++)
            {
                dots[2 * value] = (value & 8) != 0;
                dots[2 * value + 1] = (value & 4) != 0;
                dots[32 + 2 * value] = (value & 2) != 0;
                dots[32 + 2 * value + 1] = (value & 1) != 0;
            }
            MethodInfo encodeIntoFont = typeof(Pdf417).GetMethod("EncodeIntoFontFourBit", BindingFlags.NonPublic | BindingFlags.Instance);
            string font = (string)encodeIntoFont.Invoke(new Pdf417(), new object[] { dots, 32, 2 });
            Assert.Equal(16, font.Distinct().Count());
        }
    }
}
