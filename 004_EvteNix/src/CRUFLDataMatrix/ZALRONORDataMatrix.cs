/*
 * Exposes Data Matrix encoding to Crystal Reports through COM and returns each encoded symbol in
 * slices that a report fetches one part number at a time. DataMatrixEncode is the single path into
 * the encoder. The array variant joins its strings and calls it, the hex variant decodes bytes
 * into text and calls it, and the hex array variant joins hex and calls the hex variant. Every
 * call encodes the whole input again and cuts out one slice, so a report must pass the same
 * arguments for every part number to get pieces that join into one symbol.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using EvteNix;
using EvteNix.DataMatrix;
using CRUFLDataMatrix;
namespace CRUFLDataMatrix
{
    /// <summary>
    /// ZALRONORDataMatrix implements properties and functions used by a Crystal Report.
    /// </summary>
    [GuidAttribute("33875BC5-B66A-4D88-BD25-DC5555929D5C")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ZALRONORDataMatrix : IBCWDataMatrix
    {
        /// <summary>
        /// Length of each slice of the encoded output. A 600-character result gives parts 0 and 1
        /// of 253 characters, part 2 of 94, and an empty string from part 3 on.
        /// </summary>
        private const int MaxInputCharsPerPart = 253;

        /// <summary>
        /// False returned in this alternative.
        /// </summary>
        public bool UFPrefixFunctions
        {
            // Constant false; nothing in this class reads it.
            get { return false; }
        }

        // ======================================================================
        // DataMatrixEncode and its variants return the encoded symbol
        // in parts of at most 253 characters, selected by partNum.

        public string DataMatrixEncode(int partNum, string strBarcode, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8")
        {
            // Empty input or a negative part number yields an empty string before any encoding
            // work.
            if (String.IsNullOrEmpty(strBarcode) || partNum < 0)
                return "";

            // Clamps symbolSize to 1..30, which the MinimumSize assignment below shifts to
            // DataMatrixSize.Size0..Size29.
            if (symbolSize < 1)
                symbolSize = 1;

            if (symbolSize > 30)
                symbolSize = 30;

            DataMatrixEncoding encoding;

            try
            {
                // The name match ignores case, so "ascii" or "EDIFACT" are accepted. A name that
                // Enum.Parse rejects falls back to Auto instead of failing the report.
                encoding =
                    (DataMatrixEncoding)Enum.Parse(
                        typeof(DataMatrixEncoding),
                        dataMatrixEncoding,
                        true);
            }
            catch (Exception)
            {
                encoding = DataMatrixEncoding.Auto;
            }

            DataMatrix dataMatrix = new DataMatrix()
            {
                MinimumSize = (DataMatrixSize)(symbolSize - 1),
                DataMatrixEncoding = encoding,
                CharacterEncoding = Encoding.GetEncoding(characterOutputEncoding),
                AllowSpecialChars = allowSpecialChars,
                IsGs1 = isGs1,
                QuietZoneWidth = quietZoneWidth,
                BorderWidth = borderWidth
            };

            string dataMatrixString = dataMatrix.Encode(strBarcode);

            //=================================================================
            // Parse the encoded string into Reportable parts.
            //=================================================================

            int startIdx;
            int countRemaining;

            // Part n starts at n times 253, so part 2 starts at index 506.
            startIdx = partNum * MaxInputCharsPerPart;
            if (startIdx >= dataMatrixString.Length)  // No data left. Send empty string.
                return "";

            countRemaining = dataMatrixString.Length - startIdx;
            int returnLen = Math.Min(countRemaining, MaxInputCharsPerPart);
            return dataMatrixString.Substring(startIdx, returnLen);
        }

        public string DataMatrixEncodeArray(
            int partNum, string[] strArrayInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8")
        {
            // Elements are joined with no separator before encoding, so {"AB","CD"} encodes the
            // same as "ABCD".
            string strSingle = "";
            foreach (string strData in strArrayInput)
                strSingle += strData;
            return this.DataMatrixEncode(
                partNum, strSingle, symbolSize, dataMatrixEncoding, allowSpecialChars, isGs1,
                quietZoneWidth, borderWidth, characterOutputEncoding);
        }

        public string DataMatrixEncodeFromHex(
            int partNum, string strHexInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, 
            string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8")

        {
            // Hex is decoded to raw bytes first, two digits per byte, and an odd digit count
            // throws.
            byte[] byteInput = HexStringToByteArray(strHexInput);

            Encoding inpEnc = Encoding.GetEncoding(characterInputEncoding);
            // With the default UTF-16 input encoding, bytes are read little-endian, so hex "4100"
            // becomes "A".
            string strUtfInput = inpEnc.GetString(byteInput);

            return this.DataMatrixEncode(
                partNum, strUtfInput, symbolSize, dataMatrixEncoding, allowSpecialChars, isGs1,
                quietZoneWidth, borderWidth, characterOutputEncoding);
        }

        public string DataMatrixEncodeFromHexArray(
            int partNum, string[] strHexArrayInput, int symbolSize = 1,
            string dataMatrixEncoding = "Auto", bool allowSpecialChars = true, bool isGs1 = false,
            int quietZoneWidth = 0, int borderWidth = 0, 
            string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8")
        {
            // Hex pieces are joined before decoding, so only the total digit count must be even.
            // One element may end in the middle of a byte that the next element completes.
            string strSingle = "";
            foreach (string strHexData in strHexArrayInput)
                strSingle += strHexData;
            return this.DataMatrixEncodeFromHex(
                partNum, strSingle, symbolSize, dataMatrixEncoding, allowSpecialChars, isGs1,
                quietZoneWidth, borderWidth, characterInputEncoding, characterOutputEncoding);
        }

        public string DataMatrixFormatGs1Text(string strBarcode,
            int textFormat = (int)Gs1AiTextFormat.Parenthesis,
            bool multiLine = false)
        {
            // Only 0 to 3 are accepted, matching Gs1AiTextFormat.Format0 through Format3; any
            // other value returns an empty string.
            if (textFormat < 0 || textFormat > 3)
                return "";

            return DataMatrix.FormatGs1Text(strBarcode, (Gs1AiTextFormat)textFormat, multiLine);
        }

        public string CharWToUtf8Hex(int chrW)
        {
            if (chrW < 0 || chrW > 65535)
                return "";

            // Builds the code unit in the little-endian byte order that Encoding.Unicode reads.
            // For example, 233 gives bytes E9 00, which decode to "é" and encode again as UTF-8
            // "C3A9".
            byte[] src = new[] { (byte)(chrW % 256), (byte)((chrW / 256) % 256) };

            string strUtf16 = Encoding.Unicode.GetString(src);
            byte[] dstUtf8 = Encoding.UTF8.GetBytes(strUtf16);
            string returnValue = BitConverter.ToString(dstUtf8);
            // BitConverter.ToString puts hyphens between bytes, so removing them leaves plain
            // uppercase hex.
            return returnValue.Replace("-", "");
        }

        public string CharToUtf8Hex(int chr, string codepage)
        {
            // Only single-byte values are accepted, because the character is given as one byte in
            // the code page.
            if (chr < 0 || chr > 255)
                return "";
            try
            {
                Encoding inpEnc = Encoding.GetEncoding(codepage);
                byte[] src = new[] { (byte)chr };
                string strUtfInput = inpEnc.GetString(src);
                byte[] dstUtf8 = Encoding.UTF8.GetBytes(strUtfInput);
                string returnValue = BitConverter.ToString(dstUtf8);
                return returnValue.Replace("-", "");
            }
            catch (Exception)
            {
                // An unknown code page name or a decoding failure returns an empty string instead
                // of an exception.
                return "";
            }
        }
        // ======================================================================

        private int GetHexVal(char hex)
        {
            // Maps a hex digit to its value by character code. Codes below 58 are digits ('0' is
            // 48), codes below 97 are uppercase letters ('A' is 65, minus 55 gives 10), and the
            // rest are lowercase ('a' is 97, minus 87 gives 10).
            int val = (int)hex;
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        private byte[] HexStringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // Character 2i holds the high nibble and character 2i+1 the low nibble, so "1F"
                // gives (1 << 4) + 15 = 31.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }
    }
}
