/*
 * Lists the selectable encodation modes, with Auto as value zero.
 */
namespace EvteNix.DataMatrix
{
    internal enum DataMatrixEncoding
    {
        Auto = 0,
        Ascii = 1,
        C40 = 2,
        Text = 3,
        X12 = 4,
        Edifact = 5,
        Base256 = 6,
    }
}
