/*
 * Declares the option enums the encoder accepts: four GS1 text formats with descriptive aliases,
 * seven Data Matrix encodation modes led by Auto, and thirty symbol sizes numbered from zero.
 */
namespace EvteNix
{
    internal enum Gs1AiTextFormat
    {
        Format0 = 0,
        Format1 = 1,
        Format2 = 2,
        Format3 = 3,
        /// <summary>
        /// Each alias shares its value with a FormatN member, so casting 0 to 3 gives the same
        /// member under either name.
        /// </summary>
        Question = Format0,
        Parenthesis = Format1,
        Unspaced = Format2,
        Axial = Format3
    }
}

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
        Base256 = 6
    }

    /// <summary>
    /// Zero based; the COM class maps its one-based symbolSize 1..30 to Size0..Size29 by
    /// subtracting one.
    /// </summary>
    internal enum DataMatrixSize
    {
        Size0 = 0,
        Size1 = 1,
        Size2 = 2,
        Size3 = 3,
        Size4 = 4,
        Size5 = 5,
        Size6 = 6,
        Size7 = 7,
        Size8 = 8,
        Size9 = 9,
        Size10 = 10,
        Size11 = 11,
        Size12 = 12,
        Size13 = 13,
        Size14 = 14,
        Size15 = 15,
        Size16 = 16,
        Size17 = 17,
        Size18 = 18,
        Size19 = 19,
        Size20 = 20,
        Size21 = 21,
        Size22 = 22,
        Size23 = 23,
        Size24 = 24,
        Size25 = 25,
        Size26 = 26,
        Size27 = 27,
        Size28 = 28,
        Size29 = 29,
    }
}
