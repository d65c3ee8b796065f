using System.Runtime.InteropServices;
using EvteNix;
namespace CRUFLDataMatrix
{
    /// <summary>
    /// Provides the COM interface for the functions exposed to Crystal Reports.
    /// </summary>
    [GuidAttribute("90B59C0D-653B-45E5-BE2A-B7B235D72E05")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBCWDataMatrix
    {
        bool UFPrefixFunctions { get; }

        // ======================================================================
        // DataMatrixEncode and its variants return the encoded symbol
        // in parts of at most 253 characters, selected by partNum.

        // Encode UTF-8 character input strings
        [DispId(1)]
        string DataMatrixEncode(
            int partNum, string strInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8");

        // Encode an array of UTF-8 character strings
        [DispId(2)]
        string DataMatrixEncodeArray(
            int partNum, string[] strArrayInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8");

        // Encode UTF-16 character input strings in hex code
        [DispId(3)]
        string DataMatrixEncodeFromHex(
            int partNum, string strHexInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0,
            string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8");

        // Encode an array of UTF-16 character input strings in hex code
        [DispId(4)]
        string DataMatrixEncodeFromHexArray(
            int partNum, string[] strHexArrayInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0,
            string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8");

        // Add HRI to GS1 string
        [DispId(5)]
        string DataMatrixFormatGs1Text(string strBarcode,
            int textFormat = (int)Gs1AiTextFormat.Parenthesis, bool multiLine = false);

        // Creates a UTF8 hex string from a UTF16 integer
        [DispId(6)]
        string CharWToUtf8Hex(int chrW);

        // Creates a UTF8 hex string from a character in the given code page
        [DispId(7)]
        string CharToUtf8Hex(int chr, string codepage);
        // ======================================================================
    }
}
