/*
 * Provides small range tests on integer character codes against ASCII boundaries, plus a minimum
 * over any number of doubles.
 */
using System;

namespace EvteNix
{
    static class MyExtensions
    {
        /// <summary>
        /// Returns Double.MaxValue for an empty argument list. NaN values never compare lower, so
        /// they are skipped.
        /// </summary>
        public static Double MyMin(params Double[] data)
        {
            Double min = Double.MaxValue;

            foreach (Double p in data)
            {
                if (p < min) min = p;
            }
            return min;
        }

        public static Boolean IsExtAscii(this Int32 theInt)
        {
            // True for codes 128 to 255.
            return ((theInt > 127) && (theInt < 256));
        }

        public static Boolean IsLowerAscii(this Int32 theInt)
        {
            return ((theInt >= 0) && (theInt <= 127));
        }

        public static Boolean IsDigit(this Int32 theInt)
        {
            // True for codes 48 to 57, the ASCII digits '0' to '9'.
            return ((theInt >= 48) && (theInt <= 57));
        }

        public static Boolean IsUpperCaseLetter(this Int32 theInt)
        {
            return ((theInt >= 65) && (theInt <= 90));
        }

        public static Boolean IsLowerCaseLetter(this Int32 theInt)
        {
            return ((theInt >= 97) && (theInt <= 122));
        }

        public static Boolean IsControlCharacter(this Int32 theInt)
        {
            // True for codes 0 to 31. Code 127 is not included.
            return ((theInt >= 0) && (theInt <= 31));
        }
    }
}
