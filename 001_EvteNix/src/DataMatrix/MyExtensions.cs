/*
 * Adds extension methods that test int character codes against fixed ranges, plus a minimum over a
 * double array.
 */
namespace EvteNix.DataMatrix
{
    internal static class MyExtensions
    {
        /// <summary>
        /// Starts from double.MaxValue, so an empty array returns double.MaxValue, and NaN entries
        /// are skipped because comparisons with NaN are false.
        /// </summary>
        public static double MyMin(this double[] arr)
        {
            var result = double.MaxValue;
            foreach (var d in arr)
            {
                if (d < result) result = d;
            }

            return result;
        }

        /// <summary>
        /// Bounds are inclusive; 128 and 255 count, 256 does not.
        /// </summary>
        public static bool IsExtAscii(this int i)
        {
            return i >= 128 && i <= 255;
        }

        public static bool IsLowerAscii(this int i)
        {
            return i >= 0 && i <= 127;
        }

        public static bool IsDigit(this int i)
        {
            return i >= '0' && i <= '9';
        }

        public static bool IsUpperCaseLetter(this int i)
        {
            return i >= 'A' && i <= 'Z';
        }

        public static bool IsLowerCaseLetter(this int i)
        {
            return i >= 'a' && i <= 'z';
        }

        public static bool IsControlCharacter(this int i)
        {
            return i >= 0 && i <= 31;
        }
    }
}
