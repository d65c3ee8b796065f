using System.Linq;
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
    }
}
