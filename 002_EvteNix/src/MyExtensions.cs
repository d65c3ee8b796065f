namespace EvteNix
{
  internal static class MyExtensions
  {

    public static double MyMin(this double[] collection)
    {
      var min = double.MaxValue;
      foreach (var element in collection)
      {
        if (element < min)
          min = element;
      }
      return min;
    }


    /// <summary>
    /// Extended ASCII (128-255)
    /// </summary>
    public static bool IsExtAscii(this int cc)
    {
      return cc > 0x7f && cc < 0x100;
    }

    /// <summary>
    /// Lower ASCII (0-127)
    /// </summary>
    public static bool IsLowerAscii(this int cc)
    {
      return cc >= 0 && cc <= 0x7f;
    }

    /// <summary>
    /// Digits (48-57)
    /// </summary>
    public static bool IsDigit(this int cc)
    {
      return cc >= 0x30 && cc <= 0x39;
    }

    /// <summary>
    /// Letters uppercase (65-90)
    /// </summary>
    public static bool IsUpperCaseLetter(this int cc)
    {
      return cc >= 0x41 && cc <= 0x5a;
    }

    /// <summary>
    /// Letters lowercase (97-122)
    /// </summary>
    public static bool IsLowerCaseLetter(this int cc)
    {
      return cc >= 0x61 && cc <= 0x7a;
    }

    /// <summary>
    /// Code Control characters (0-31)
    /// </summary>
    public static bool IsControlCharacter(this int cc)
    {
      return cc >= 0 && cc <= 0x1f;
    }
  }
}
