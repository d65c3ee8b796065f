using System;
using System.Linq;
using System.Runtime.InteropServices;
using EvteNix;
using EvteNix.QrCode;

namespace CRUFLQrCode
{
    /// <summary>
    /// This is the main program.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("058ACD60-26C4-4B4D-AC71-9DA4C516E02C")]
    public class ZALRONORQrCode : IBCWQrCode
    {
        private const int MAX_BARCODE_WIDTH = 253;

        /// <summary>
        /// Function names are not prefixed
        /// </summary>
        public bool UFPrefixFunctions
        {
            get { return false; }
        }

        /// <summary>
        /// Check for errors and return the encoded segment
        /// </summary>
        /// <param name="partNum">Index of the segment</param>
        /// <param name="strInput">Data to be encoded</param>
        /// <param name="symbolSize">Symbol version</param>
        /// <param name="errorCorrectionLevel">ECC</param>
        /// <param name="allowSpecialChars">Allow special characters</param>
        /// <param name="fnc1Mode">0 for none, 1 for GS1, 2 for AIM</param>
        /// <param name="quietZoneWidth">Blank space around the symbol</param> 
        /// <param name="borderWidth">Border thickness</param>
        /// <param name="characterOutputEncoding">Destination encoding</param>
        /// <returns>This barcode's portion of the string</returns>
        public string QrCodeEncode(int partNum, string strInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0, int quietZoneWidth = 0, 
                int borderWidth = 0, string characterOutputEncoding = "UTF-8")
        {
            // do not accept blank input or invalid char positions
            if ((string.IsNullOrEmpty(strInput)) || (partNum < 0))
                return ("");

            if (symbolSize < 1) symbolSize = 1;
            if (symbolSize > 44) symbolSize = 40;

            if (errorCorrectionLevel < 1) errorCorrectionLevel = 1;
            if (errorCorrectionLevel > 4) errorCorrectionLevel = 4;

            if (fnc1Mode < 0) fnc1Mode = 0;
            if (fnc1Mode > 2) fnc1Mode = 2;

            // do the actual encoding job
            var qrCode = new EvteNix.QrCode.QrCode()
            {
                QrCodeVersion = symbolSize,
                ErrorCorrectionLevel = errorCorrectionLevel,
                CharacterOutputEncoding = System.Text.Encoding.GetEncoding(characterOutputEncoding),
                AllowSpecialChars = allowSpecialChars,
                Fnc1Mode = (Fnc1Mode)fnc1Mode,
                QuietZoneWidth = quietZoneWidth,
                BorderWidth = borderWidth,
            };
            var encoded = qrCode.Encode(strInput);

            // check for errors, return blank if no more partitions
            int charPos = partNum * MAX_BARCODE_WIDTH;
            if (charPos >= encoded.Length)
                return ("");

            // determine how many chars to return
            int retCount = Math.Min(encoded.Length - charPos, MAX_BARCODE_WIDTH);

            // return just this barcode section to the caller
            return encoded.Substring(charPos, retCount);
        } // end QrCodeEncode()

        /// <summary>
        /// Entry point into the program, to encode a supplied input array
        /// </summary>
        /// <param name="partNum">Index of the segment</param>
        /// <param name="strArrayInput">Data to be encoded</param>
        /// <param name="symbolSize">Symbol version</param>
        /// <param name="errorCorrectionLevel">ECC</param>
        /// <param name="allowSpecialChars">Allow special characters</param>
        /// <param name="fnc1Mode">0 for none, 1 for GS1, 2 for AIM</param>
        /// <param name="quietZoneWidth">Blank space around the symbol</param> 
        /// <param name="borderWidth">Border thickness</param>
        /// <param name="characterOutputEncoding">Destination encoding</param>
        /// <returns>This barcode's portion of the string</returns>
        public string QrCodeEncodeArray(int partNum, string[] strArrayInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0, int quietZoneWidth = 0, 
                int borderWidth = 0, string characterOutputEncoding = "UTF-8")
        {
            // build up the array as a string
            string strAll = "";
            foreach (string c in strArrayInput)
                strAll = strAll + c;

            // encode the full string, forget the array
            return (QrCodeEncode(partNum, strAll, symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
                quietZoneWidth, borderWidth, characterOutputEncoding));
        } // end QrCodeEncodeArray()

        private int GetHexVal(char hex)
        {
            int val = hex;

            return val - (val < 58 ? 48 : val < 97 ? 55 : 87);
        } // end GetHexVal()

        private byte[] HexStringToByteArray(string s)
        {
            if (s.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[s.Length >> 1];

            for (int i = 0; i < s.Length >> 1; ++i)
            {
                arr[i] = (byte)((GetHexVal(s[i << 1]) << 4) + (GetHexVal(s[(i << 1) + 1])));
            }

            return arr;
        } // end StringToByteArray()

        /// <summary>
        /// Check for errors and return the encoded segment
        /// </summary>
        /// <param name="partNum">Index of the segment</param>
        /// <param name="strHexInput">Data to be encoded, in hexadecimal</param>
        /// <param name="symbolSize">Symbol version</param>
        /// <param name="errorCorrectionLevel">ECC</param>
        /// <param name="allowSpecialChars">Allow special characters</param>
        /// <param name="fnc1Mode">0 for none, 1 for GS1, 2 for AIM</param>
        /// <param name="quietZoneWidth">Blank space around the symbol</param> 
        /// <param name="borderWidth">Border thickness</param>
        /// <param name="characterInputEncoding">Encoding for 0 to 255</param>
        /// <param name="characterOutputEncoding">Symbol encoding</param>
        /// <returns>This barcode's portion of the string</returns>
        public string QrCodeEncodeFromHex(int partNum, string strHexInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
                int quietZoneWidth = 0, int borderWidth = 0, string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8")
        {
            // convert the hex string to an array, and then to a usable string
            byte[] arrInput = HexStringToByteArray(strHexInput);
            var encInput = System.Text.Encoding.GetEncoding(characterInputEncoding);
            var strInput = encInput.GetString(arrInput);

            // encode the string, ignore the input array
            return (QrCodeEncode(partNum, strInput, symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
                quietZoneWidth, borderWidth, characterOutputEncoding));
        } // end QrCodeEncodeFromHex()

        /// <summary>
        /// Entry point into the program, to encode a supplied input array
        /// </summary>
        /// <param name="partNum">Index of the segment</param>
        /// <param name="strHexArrayInput">Data to be encoded, in hexadecimal</param>
        /// <param name="symbolSize">Symbol version</param>
        /// <param name="errorCorrectionLevel">ECC</param>
        /// <param name="allowSpecialChars">Allow special characters</param>
        /// <param name="fnc1Mode">0 for none, 1 for GS1, 2 for AIM</param>
        /// <param name="quietZoneWidth">Blank space around the symbol</param> 
        /// <param name="borderWidth">Border thickness</param>
        /// <param name="characterInputEncoding">Encoding for 0 to 255</param>
        /// <param name="characterOutputEncoding">Symbol encoding</param>
        /// <returns>This barcode's portion of the string</returns>
        public string QrCodeEncodeFromHexArray(int partNum, string[] strHexArrayInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
                int quietZoneWidth = 0, int borderWidth = 0, string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8")
        {
            // bail if nothing was supplied
            if (strHexArrayInput == null)
                return ("");

            // handle special processing on bill headers
            if ((strHexArrayInput != null) && (strHexArrayInput.Length > 0) && (strHexArrayInput[0] == "BILLQR"))
                return EncodeFromQrBillHexArray(partNum, strHexArrayInput.Skip(1).ToArray(), symbolSize, errorCorrectionLevel,
                    allowSpecialChars, fnc1Mode, quietZoneWidth, borderWidth, characterInputEncoding, characterOutputEncoding);

            else
            { // no Headers to remove
                // build up the array as a string
                string strAll = "";
                foreach (string c in strHexArrayInput)
                    strAll = strAll + c;

                // encode the full string, forget the array
                return (QrCodeEncodeFromHex(partNum, strAll, symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
                    quietZoneWidth, borderWidth, characterInputEncoding, characterOutputEncoding));
            } // end !else Headers to remove
        } // end QrCodeEncodeFromHexArray()

        /// <summary>
        /// Special processing for Swiss QR bills, which must remove formatting headers
        /// </summary>
        private string EncodeFromQrBillHexArray(int partNum, string[] strHexArrayInput, int symbolSize, int errorCorrectionLevel,
            bool allowSpecialChars, int fnc1Mode, int quietZoneWidth, int borderWidth, string characterInputEncoding, string characterOutputEncoding)
        {
            // convert the hex array to an array, and to a usable string
            var encInput = System.Text.Encoding.GetEncoding(characterInputEncoding);

            string[] strArray = new string [strHexArrayInput.Length];

            for (int i = 0; i < strHexArrayInput.Length; i++)
            {
                string strHexInput = strHexArrayInput[i];
                byte[] arrInput = HexStringToByteArray(strHexInput);
                var strInput = encInput.GetString(arrInput);

                // add the string for this array element
                strArray[i] = strInput;
            } // end foreach element of the input array

            // use the Swiss bill encoder
            var enc = new EvteNix.QrCode.QrBill.QrBillEncoder();
            var encQrBillString = enc.Encode(strArray);

            // encode the string from the Swiss encoder
            return (QrCodeEncode(partNum, encQrBillString, symbolSize, errorCorrectionLevel, allowSpecialChars,
                fnc1Mode, quietZoneWidth, borderWidth,
                characterOutputEncoding));
        } // end EncodeFromQrBillHexArray()

        /// <summary>
        /// Special formatter for plain GS1 text
        /// </summary>
        public string QrCodeFormatGs1Text(string strBarcode,
            int textFormat = (int)Gs1AiTextFormat.Bracketed, bool multiLine = false)
        {
            if ((textFormat < (int)Gs1AiTextFormat.Unformatted) || (textFormat > (int)Gs1AiTextFormat.Spaced))
                return ("WrongTextFormatType");

            return (EvteNix.QrCode.QrCode.FormatGs1Text (strBarcode, (Gs1AiTextFormat)textFormat, multiLine));
        } // end QrCodeFormatGs1Text()

        /// <summary>
        /// Special converter for double-byte characters
        /// </summary>
        public string CharWToUtf8Hex(int chrW)
        {
            // check for valid input
            if ((chrW < 0) || (chrW > 65535))
                return "";

            // split it into high order and low order
            byte[] utf16chars = { (byte)(chrW % 256), (byte)(chrW / 256) };

            // convert to UTF-8
            string intermediateStr = System.Text.Encoding.Unicode.GetString(utf16chars);
            byte[] utf8chars = System.Text.Encoding.UTF8.GetBytes(intermediateStr);
            string utf8str = BitConverter.ToString(utf8chars);

            // return as just the hex characters
            return (utf8str.Replace ("-", ""));
        } // end CharWtoUtf8Hex ()

        /// <summary>
        /// Special converter for single-byte characters
        /// </summary>
        public string CharToUtf8Hex(int chr, string codepage)
        {
            // check for valid input
            if ((chr < 0) || (chr > 255))
                return "";

            try
            {
                // convert to desired code page
                var cpEncoding = System.Text.Encoding.GetEncoding(codepage);
                byte[] cpBytes = { (byte)chr };
                string intermediateStr = cpEncoding.GetString(cpBytes);

                // convert to UTF-8
                byte[] utf8chars = System.Text.Encoding.UTF8.GetBytes(intermediateStr);
                string utf8str = BitConverter.ToString(utf8chars);

                // return as just the hex characters
                return (utf8str.Replace("-", ""));
            }
            catch (Exception)
            {
                return ("");
            } // end catch
        } // end CharToUtf8Hex()
    } // end class ZALRONORQrCode
} // end namespace CRUFLQrCode
