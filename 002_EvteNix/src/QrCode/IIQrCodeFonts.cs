using System.Runtime.InteropServices;

namespace EvteNix.QrCode
{
  /// <summary>
  /// COM interface of QrCodeFonts.
  /// </summary>
  [Guid("13D8DE87-BDAD-4B8B-A9B1-C0DFC9C6FA1D")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IIQrCodeFonts
  {
    [DispId(1)]
    string Encode(string strBarcode, int symbolSize = 1, int errorCorrectionLevel = 1, bool allowSpecialChars = true,
      int fnc1Mode = 0, int quietZoneWidth = 0, int borderWidth = 0, string characterOutputEncoding = "UTF-8",
      string lineTerminator = "\r\n");

    [DispId(2)]
    string FormatGs1Text(string strBarcode, int textFormat = 1, bool multiLine = false);

    [DispId(3)]
    byte[] ToImageBytes(string strText, string fontName, float fontSize, float dpi = 96f, string imageType = "png");

    [DispId(4)]
    string EncodeFromBytes(byte[] inputBytes, int symbolSize = 1, int errorCorrectionLevel = 1,
      bool allowSpecialChars = true, int fnc1Mode = 0, int quietZoneWidth = 0, int borderWidth = 0,
      string characterInputEncoding = "", string characterOutputEncoding = "", string lineTerminator = "\r\n");

    [DispId(5)]
    string EncodeFromHex(string inputHex, int symbolSize = 1, int errorCorrectionLevel = 1,
      bool allowSpecialChars = true, int fnc1Mode = 0, int quietZoneWidth = 0, int borderWidth = 0,
      string characterInputEncoding = "", string characterOutputEncoding = "", string lineTerminator = "\r\n");

    [DispId(6)]
    bool HasError { get; }

    [DispId(7)]
    int ErrorNumber { get; }

    [DispId(8)]
    string ErrorDescription { get; }

    [DispId(9)]
    byte[] GetEncodingAsBytes(string fromText, string encoding = "UTF-8");

    [DispId(10)]
    string GetEncodingAsHex(string fromText, string encoding = "UTF-8");

    [DispId(11)]
    string BytesToBase64(byte[] bytes);

    [DispId(12)]
    string HexToBase64(string hexBytes);
  }
}
