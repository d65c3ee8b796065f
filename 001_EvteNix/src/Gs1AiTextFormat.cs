/*
 * Numbers four text formats 0 to 3, each also reachable under a descriptive alias.
 */
namespace EvteNix
{
    internal enum Gs1AiTextFormat
    {
        Format0 = 0,
        Format1 = 1,
        Format2 = 2,
        Format3 = 3,
        Question = Format0,
        Parenthesis = Format1,
        Unspaced = Format2,
        Axial = Format3
    }
}
