// Stand-in for the product's hidden strings of part 001 (f.ex("", n)): not this source's, and not made up here.
// It returns its first argument unchanged, so no string is decoded (README, "Stand-ins").
namespace EvteNix
{
    internal static class f
    {
        public static string ex(string text, int index)
        {
            return text;
        }
    }
}
