// Stand-in for the product's hidden strings of part 006 (StringDecoder.DecodeString("", n)): not this source's, and
// not made up here. It returns its first argument unchanged, so no string is decoded (README, "Stand-ins").
namespace EvteNix
{
    internal static class StringDecoder
    {
        public static string DecodeString(string text, int index)
        {
            return text;
        }
    }
}
