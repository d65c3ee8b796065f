/*
 * Text layouts for GS1 formatting; the last four names alias the first four values.
 */
namespace EvteNix
{
    enum Gs1AiTextFormat
    {
        Unformatted = 0,
        Bracketed = 1,
        Parenthesized = 2,
        Spaced = 3,
        Question = Unformatted,
        Parenthesis = Bracketed,
        Unspaced = Parenthesized,
        Axial = Spaced,
    }
}
