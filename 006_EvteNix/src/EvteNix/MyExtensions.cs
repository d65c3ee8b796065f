/*
 * Extension helpers: a minimum over a double array, and inclusive range tests that classify an int
 * character code.
 */
namespace EvteNix
{
    static class MyExtensions
    {
        public static double MyMin(this double[] dubs)
        {
            // Starting at double.MaxValue makes an empty array return double.MaxValue; NaN entries
            // never compare less, so they are skipped.
            double min = double.MaxValue;
            foreach (double dbl in dubs)
            {
                if (dbl < min)
                    min = dbl;
            }
            return min;
        }

        public static bool IsExtAscii(this int thisInt) // {128 - 255}
        {
            return (thisInt > 127 && thisInt < 256);
        }

        public static bool IsLowerAscii(this int thisInt) // {0 - 127}
        {
            return (thisInt >= 0 && thisInt <= 127);
        }

        /// <summary>
        /// Character literals convert to their codes, so '0' to '9' covers 48 to 57 inclusive.
        /// </summary>
        public static bool IsDigit(this int thisInt)
        {
            return (thisInt >= '0' && thisInt <= '9');
        }

        public static bool IsUpperCaseLetter(this int thisInt)
        {
            return (thisInt >= 'A' && thisInt <= 'Z');
        }

        public static bool IsLowerCaseLetter(this int thisInt)
        {
            return (thisInt >= 'a' && thisInt <= 'z');
        }

        public static bool IsControlCharacter(this int thisInt)
        {
            return (thisInt >= 0 && thisInt <= 31);
        }
    }
}
