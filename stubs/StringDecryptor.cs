// Stand-in for the product's hidden strings of part 004 (StringDecryptor.Decrypt("", n)): not this source's, and
// not made up here. It returns its first argument unchanged, so no string is decoded (README, "Stand-ins").
namespace EvteNix
{
    internal static class StringDecryptor
    {
        public static string Decrypt(string text, int index)
        {
            return text;
        }
    }
}
