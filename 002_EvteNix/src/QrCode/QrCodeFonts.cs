using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvteNix.QrCode
{
  /// <summary>
  /// RenlaLia class to create QR Code 2005 bar codes.
  /// </summary>
  [ComVisible(true)]
  [Guid("6BD07847-437A-4EFF-B58B-F6DF2AC99F20")]
  [ClassInterface(ClassInterfaceType.None)]
  public class QrCodeFonts : IIQrCodeFonts
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public QrCodeFonts()
    {
    }


    private readonly QrCode _qrCode = new();


    /// <summary>
    /// Encodes a QR Code.
    /// </summary>
    /// <param name="strBarcode">Barcode message as text.</param>
    /// <param name="symbolSize">Symbol size. 1, 2, .. to 40</param>
    /// <param name="errorCorrectionLevel">Correctability: 0, 1 (default), 2 or 3.</param>
    /// <param name="allowSpecialChars">If True, special TOPCODE characters are allowed. Turn this false for true Unicode support.</param>
    /// <param name="fnc1Mode">FNC1 Mode: 0 (None, default), 1 (First), 2 (Second)</param>
    /// <param name="quietZoneWidth">Quiet zone multiple. -1 = narrow bar width, 0 (default) = 2x, n = nx for n &gt; 0.</param>
    /// <param name="borderWidth">Single line of borderWidth.</param>
    /// <param name="characterOutputEncoding">Character output/encoding.</param>
    /// <param name="lineTerminator">Line terminator</param>
    public string Encode(
      string strBarcode,
      int symbolSize = 1,
      int errorCorrectionLevel = 1,
      bool allowSpecialChars = true,
      int fnc1Mode = 0,
      int quietZoneWidth = 0,
      int borderWidth = 0,
      string characterOutputEncoding = "UTF-8",
      string lineTerminator = "\r\n")
    {
      _qrCode.QrCodeVersion = symbolSize;
      _qrCode.ErrorCorrectionLevel = errorCorrectionLevel;
      _qrCode.AllowSpecialChars = allowSpecialChars;
      if (fnc1Mode < 0)
        _qrCode.Fnc1Mode = Fnc1Mode.None;
      else if (fnc1Mode > 2)
        _qrCode.Fnc1Mode = Fnc1Mode.Second;
      else
        _qrCode.Fnc1Mode = (Fnc1Mode)fnc1Mode;
      _qrCode.QuietZoneWidth = quietZoneWidth;
      _qrCode.BorderWidth = borderWidth;
      _qrCode.CharacterOutputEncoding = !String.IsNullOrEmpty(characterOutputEncoding) ? Encoding.GetEncoding(characterOutputEncoding) : null;
      _qrCode.LineTerminator = lineTerminator;
      return _qrCode.Encode(strBarcode);
    }

    /// <summary>
    /// Prepares text for the GS1 QR Code barcode by making human-readable text.
    /// </summary>
    /// <param name="strBarcode">Text string to be encoded as GS1 barcode.</param>
    /// <param name="textFormat">Format to display the GS1 AI's: 0 = plain, 1 = bracketed (default), 2 = compact, 3 = spaced</param>
    /// <param name="multiLine">If true, inserts a new-line after each processed line/record.</param>
    public string FormatGs1Text(
      string strBarcode,
      int textFormat = (int)Gs1AiTextFormat.Bracketed,
      bool multiLine = false)
    {
      if (textFormat < (int)Gs1AiTextFormat.Plain || textFormat > (int)Gs1AiTextFormat.Spaced)
        return ErrorDesc.InvalidFormat;
      return QrCode.FormatGs1Text(strBarcode, (Gs1AiTextFormat)textFormat, multiLine);
    }

    /// <summary>
    /// Returns byte array of an image for given font, text, ... "PNG/png", "BMP/bmp", "GIF/gif", "JPG/JPEG/jpg/jpeg"
    /// </summary>
    /// <param name="strText">Text</param>
    /// <param name="fontName">Name of font.</param>
    /// <param name="fontSize">Font size in points.</param>
    /// <param name="dpi">Dots per inch for the image.</param>
    /// <param name="imageType">Image type "PNG/png", "BMP/bmp", "GIF/gif", "JPG/JPEG/jpg/jpeg"</param>
    public byte[] ToImageBytes(
      string strText,
      string fontName,
      float fontSize,
      float dpi = 96f,
      string imageType = "png")
    {
      return ImageMaker.ToImageBytes(fontName, strText, fontSize, dpi, imageType);
    }



    /// <summary>
    /// Encodes a QR Code.
    /// </summary>
    /// <param name="inputBytes">Barcode String Message</param>
    /// <param name="symbolSize">Symbol size. 1, 2, .. to 40</param>
    /// <param name="errorCorrectionLevel">Correctability: 0, 1 (default), 2 or 3.</param>
    /// <param name="allowSpecialChars">If True, special TOPCODE characters are allowed. Turn this false for true Unicode support.</param>
    /// <param name="fnc1Mode">FNC1 Mode: 0 (None, default), 1 (First), 2 (Second)</param>
    /// <param name="quietZoneWidth">Quiet zone multiple. -1 = narrow bar width, 0 (default) = 2x, n = nx for n &gt; 0.</param>
    /// <param name="borderWidth">Single line of borderWidth.</param>
    /// <param name="characterInputEncoding">Character input/encoding to convert to byte stream.</param>
    /// <param name="characterOutputEncoding">Character output/encoding.</param>
    /// <param name="lineTerminator">Line terminator</param>
    public string EncodeFromBytes(
      byte[] inputBytes,
      int symbolSize = 1,
      int errorCorrectionLevel = 1,
      bool allowSpecialChars = true,
      int fnc1Mode = 0,
      int quietZoneWidth = 0,
      int borderWidth = 0,
      string characterInputEncoding = "",
      string characterOutputEncoding = "",
      string lineTerminator = "\r\n")
    {
      string strBarcode = String.Empty;
      if (String.IsNullOrEmpty(characterInputEncoding))
      {
        foreach (byte bCode in inputBytes)
          strBarcode += "^" + bCode.ToString().PadLeft(3, '0');
        // ignore characterOutputEncoding.
        return this.Encode(strBarcode,
          symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
          quietZoneWidth, borderWidth, null, lineTerminator);  //  pass a null so won't mess up encoding.
      }
      else
      {
        Encoding encodingIn = Encoding.GetEncoding(characterInputEncoding);
        strBarcode = encodingIn.GetString(inputBytes);
        return this.Encode(strBarcode,
          symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
          quietZoneWidth, borderWidth, characterOutputEncoding, lineTerminator);
      }
    }

    /// <summary>
    /// Encodes a QR Code.
    /// </summary>
    /// <param name="inputHex">Barcode String Message as Hexadecimal Pairs</param>
    /// <param name="symbolSize">Symbol size. 1, 2, .. to 40</param>
    /// <param name="errorCorrectionLevel">Correctability: 0, 1 (default), 2 or 3.</param>
    /// <param name="allowSpecialChars">If True, special TOPCODE characters are allowed. Turn this false for true Unicode support.</param>
    /// <param name="fnc1Mode">FNC1 Mode: 0 (None, default), 1 (First), 2 (Second)</param>
    /// <param name="quietZoneWidth">Quiet zone multiple. -1 = narrow bar width, 0 (default) = 2x, n = nx for n &gt; 0.</param>
    /// <param name="borderWidth">Single line of borderWidth.</param>
    /// <param name="characterInputEncoding">Character input/encoding to convert to byte stream.</param>
    /// <param name="characterOutputEncoding">Character output/encoding.</param>
    /// <param name="lineTerminator">Line terminator</param>
    public string EncodeFromHex(
      string inputHex,
      int symbolSize = 1,
      int errorCorrectionLevel = 1,
      bool allowSpecialChars = true,
      int fnc1Mode = 0,
      int quietZoneWidth = 0,
      int borderWidth = 0,
      string characterInputEncoding = "",
      string characterOutputEncoding = "",
      string lineTerminator = "\r\n")
    {
      byte[] bytes = HexStringToByteArray(inputHex);
      return this.EncodeFromBytes(bytes,
        symbolSize, errorCorrectionLevel, allowSpecialChars, fnc1Mode,
        quietZoneWidth, borderWidth, characterInputEncoding, characterOutputEncoding, lineTerminator);
    }


    /// <summary>
    /// Returns TRUE if an error is flagged.
    /// </summary>
    public bool HasError
    {
      get { return _qrCode.Error.HasError; }
    }

    /// <summary>
    /// Returns error number.
    /// </summary>
    public int ErrorNumber
    {
      get { return _qrCode.Error.ErrorNumber; }
    }

    /// <summary>
    /// Returns error description.
    /// </summary>
    public string ErrorDescription
    {
      get { return _qrCode.Error.ErrorDescription; }
    }

    private int GetHexVal(char hex)
    {
      int val = (int)hex;
      return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
    }

    private byte[] HexStringToByteArray(string hexToConvert)
    {
      if (hexToConvert.Length % 2 == 1)
        throw new Exception(ErrorDesc.MisMatched);
      var arr = new byte[hexToConvert.Length >> 1];
      for (int i = 0; i < hexToConvert.Length >> 1; ++i)
      {
        arr[i] = (byte)((GetHexVal(hexToConvert[i << 1]) << 4) + (GetHexVal(hexToConvert[(i << 1) + 1])));
      }
      return arr;
    }


    /// <summary>
    /// Converts text in defined encoding into array of bytes.
    /// </summary>
    /// <param name="fromText">Text (local ANSI format or native UNICODE format).</param>
    /// <param name="encoding">Encoding of input text.</param>
    public byte[] GetEncodingAsBytes(string fromText, string encoding = "UTF-8")
    {
      try
      {
        var encodingOut = Encoding.GetEncoding(encoding);
        return encodingOut.GetBytes(fromText);
      }
      catch (Exception)
      {
        return default;
      }
    }

    /// <summary>
    /// Converts text in defined encoding into hexadecimal pairs of characters.
    /// </summary>
    /// <param name="fromText">Text (local ANSI format or native UNICODE format).</param>
    /// <param name="encoding">Encoding of input text.</param>
    public string GetEncodingAsHex(string fromText, string encoding = "UTF-8")
    {
      var bytes = GetEncodingAsBytes(fromText, encoding);
      if (bytes == null)
      {
        return String.Empty;
      }
      var hex = BitConverter.ToString(bytes);
      return hex.Replace("-", "");
    }

    /// <summary>
    /// Returns Base 64 representation of an array of bytes.
    /// </summary>
    /// <param name="bytes">Array of bytes.</param>
    public string BytesToBase64(byte[] bytes)
    {
      return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Returns Base 64 representation of an array of hexadecimal pairs.
    /// </summary>
    /// <param name="hexBytes">Array of hexadecimal pairs.</param>
    public string HexToBase64(string hexBytes)
    {
      var bytes = HexStringToByteArray(hexBytes);
      if (bytes == null)
      {
        return String.Empty;
      }
      return Convert.ToBase64String(bytes);
    }

  }
}
