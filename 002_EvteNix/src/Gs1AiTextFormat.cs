/*
 * Defines four text format names, each with one alias; an alias shares the value of its partner,
 * so Question equals Plain and Axial equals Spaced.
 */
namespace EvteNix
{
    //-----------------------------------------------------------------------------------------------
    internal enum Gs1AiTextFormat
    {
        Plain,
        Bracketed,
        Compact,
        Spaced,
        Question = Plain,
        Parenthesis = Bracketed,
        Unspaced = Compact,
        Axial = Spaced,
    }
    //-----------------------------------------------------------------------------------------------
}
