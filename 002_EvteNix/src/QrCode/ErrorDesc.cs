namespace EvteNix.QrCode
{
  /// <summary>
  /// Error texts of the QR Code encoder and of QrCodeFonts.
  /// </summary>
  internal static class ErrorDesc
  {
    public const string InvalidFormat = "Invalid GS1 text format: use 0, 1, 2 or 3";
    public const string MisMatched = "The hex string has an odd number of digits";
    public const string EmptyInput = "No string to encode";
    public const string Gs1TranslationFailed = "GS1 translation failed";
    public const string NoData = "No data to encode";
    public const string InvalidCharacter = "The data holds a character that cannot be encoded";
    public const string DataTooLong = "The data is too long for the symbol";
    public const string LevelNotInMicroQr = "This Micro QR size does not have the error correction level";
    public const string NoFnc1InMicroQr = "Micro QR has no FNC1 mode";
    public const string InvalidApplicationIndicator = "FNC1 in second position needs two digits or one letter first";
  }
}
