// Stand-in for the product's hidden strings of part 005 (ConstStringsManager.GetConstString("", n)): not this
// source's, and not made up here. It returns its first argument unchanged, so no string is decoded (README, "Stand-ins").
namespace EvteNix
{
    internal static class ConstStringsManager
    {
        public static string GetConstString(string text, int index)
        {
            return text;
        }
    }
}
