namespace EvteNix
{
    internal enum Gs1AiTextFormat
    {
        Format0 = 0,
        Format1 = 1,
        Format2 = 2,
        Format3 = 3
    }
}
