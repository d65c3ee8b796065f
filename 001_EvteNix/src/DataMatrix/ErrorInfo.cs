/*
 * Holds an error number and description, where any positive number means an error and SetNone
 * resets both.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace EvteNix.DataMatrix
{
    [ComVisible(false)]
    public class ErrorInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _errorNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _errorDescription;

        /// <summary>
        /// Zero and negative numbers both read as no error.
        /// </summary>
        public bool HasError => ErrorNumber > 0;

        public int ErrorNumber { get => _errorNumber; set => _errorNumber = value; }

        public string ErrorDescription { get => _errorDescription; set => _errorDescription = value; }

        /// <summary>
        /// Clears the description as well as the number, so old text does not remain after a reset.
        /// </summary>
        public void SetNone()
        {
            ErrorNumber = 0;
            ErrorDescription = "";
        }
    }
}
