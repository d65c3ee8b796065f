// Stand-in for the product's hidden string resources of part 004 (RR.aNN): not this source's, and not made up here.
// Each field is the empty string, so nothing is decoded (README, "Stand-ins").
namespace EvteNix
{
    internal static class RR
    {
        public static readonly string a12 = "";
        public static readonly string a13 = "";
        public static readonly string a14 = "";
        public static readonly string a15 = "";
        public static readonly string a16 = "";
        public static readonly string a17 = "";
        public static readonly string a18 = "";
        public static readonly string a40 = "";
        public static readonly string a41 = "";
        public static readonly string a42 = "";
        public static readonly string a43 = "";
        public static readonly string a44 = "";
        public static readonly string a45 = "";
        public static readonly string a46 = "";
        public static readonly string a47 = "";
        public static readonly string a48 = "";
        public static readonly string a49 = "";
        public static readonly string a50 = "";
        public static readonly string a51 = "";
        public static readonly string a52 = "";
    }
}
