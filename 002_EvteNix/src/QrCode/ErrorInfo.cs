using System;
using System.Runtime.InteropServices;

namespace EvteNix.QrCode
{
  /// <summary>
  /// Holds native last Error Number and Error Description.
  /// </summary>
  [ComVisible(false)]
  public class ErrorInfo
  {
    /// <summary>
    /// Error number. 0 = success.
    /// </summary>
    public int ErrorNumber { get; set; }
    /// <summary>
    /// Error description.
    /// </summary>
    public string ErrorDescription { get; set; }

    /// <summary>
    /// Neutralizes the error info.
    /// </summary>
    public void SetNone()
    {
      this.ErrorNumber = 0;
      this.ErrorDescription = String.Empty;
    }

    /// <summary>
    /// Returns TRUE if an error is logged.
    /// </summary>
    public bool HasError
    {
      get { return this.ErrorNumber > 0; }
    }
  }
}
