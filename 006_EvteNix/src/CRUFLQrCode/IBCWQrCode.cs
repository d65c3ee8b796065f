/*
 * Declares the dual COM interface through which callers encode text, text arrays or hex-coded
 * bytes into a QR symbol string and fetch it in parts, plus GS1 text formatting and
 * single-character UTF-8 hex helpers.
 */
using System;
using System.Runtime.InteropServices;

namespace CRUFLQrCode
{
    /// <summary>
    /// Fixed interface ID that registered COM clients bind to, so changing it breaks them.
    /// </summary>
    [Guid("B231D3DC-AE91-4B81-8040-E7E4A53E3EF3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBCWQrCode
    {
        bool UFPrefixFunctions { get; }

        /// <summary>
        /// The implementation returns 253-character slices, partNum 0 first, and an empty string
        /// once partNum passes the end, so callers loop until blank.
        /// </summary>
        [DispId(1)]
        string QrCodeEncode(int partNum, string strInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8");

        [DispId(2)]
        string QrCodeEncodeArray(int partNum, string[] strArrayInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
            int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding ="UTF-8");

        [DispId(3)]
        string QrCodeEncodeFromHex(int partNum, string strHexInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
            int quietZoneWidth = 0, int borderWidth = 0, string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8");

        /// <summary>
        /// A first element of BILLQR sends the remaining elements through the QR bill encoder.
        /// </summary>
        [DispId(4)]
        string QrCodeEncodeFromHexArray(int partNum, string[] strHexArrayInput, int symbolSize = 1,
            int errorCorrectionLevel = 1, bool allowSpecialChars = true, int fnc1Mode = 0,
            int quietZoneWidth = 0, int borderWidth = 0, string characterInputEncoding = "UTF-16", string characterOutputEncoding = "UTF-8");

        [DispId(5)]
        string QrCodeFormatGs1Text(string strBarcode,
            int textFormat = 1, bool multiLine = false);

        [DispId(6)]
        string CharWToUtf8Hex(int chrW);

          [DispId(7)]
        string CharToUtf8Hex(int chr, string codepage);
    } // end interface IBCWQrCode
} // end namespace CRUFLQrCode
