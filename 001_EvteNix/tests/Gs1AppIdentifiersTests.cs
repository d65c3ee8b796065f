using Xunit;

namespace EvteNix.DataMatrix.Tests
{
    public class Gs1AppIdentifiersTests
    {
        [Theory]
        [InlineData(0, 18, 18, false)]      // SSCC: N18, check digit last
        [InlineData(10, 1, 20, true)]       // BATCH/LOT: variable, FNC1 follows
        [InlineData(253, 13, 30, true)]     // GDTI: N13 + X..17
        [InlineData(3103, 6, 6, false)]     // NET WEIGHT (kg), three decimals: prefix 31 is predefined
        [InlineData(410, 13, 13, false)]    // prefix 41 is predefined
        [InlineData(7003, 10, 10, true)]    // fixed length, yet prefix 70 is not predefined
        [InlineData(98, 1, 90, true)]
        public void FindAiGivesLengthsAndFnc1Need(int ai, int minLength, int maxLength, bool mustUseFnc1)
        {
            AiNumber? found = Gs1AppIdentifiers.FindAi(ai);
            Assert.True(found.HasValue);
            AiNumber aiNumber = found.Value;
            Assert.Equal(ai, aiNumber.Ai);
            Assert.Equal(minLength, aiNumber.MinLengthNumeric + aiNumber.MinLengthText);
            Assert.Equal(maxLength, aiNumber.MaxLengthNumeric + aiNumber.MaxLengthText);
            Assert.Equal(mustUseFnc1, aiNumber.MustUseFnc1);
        }

        [Theory]
        [InlineData(310)]      // needs its fourth digit
        [InlineData(3106)]     // decimal point positions run 0 to 5
        [InlineData(23)]
        [InlineData(9999)]
        public void FindAiGivesNullForAnUnknownAi(int ai)
        {
            Assert.Null(Gs1AppIdentifiers.FindAi(ai));
        }

        [Theory]
        [InlineData(0, 18)]
        [InlineData(8006, 14)]
        [InlineData(10, 0)]
        public void FindAiGivesTheCheckDigitPosition(int ai, int checkDigitPosition)
        {
            AiNumber aiNumber = Gs1AppIdentifiers.FindAi(ai).Value;
            Assert.Equal(checkDigitPosition, aiNumber.CheckDigitPosition);
            Assert.Equal(checkDigitPosition > 0, aiNumber.RequiresCheckDigit);
        }
    }
}
