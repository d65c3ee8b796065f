/*
 * Carries an error number and description; an instance counts as holding an error only while the
 * number is above zero.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace EvteNix
{
    [ComVisible(false)]
    public class ErrorInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _errorNumber = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _errorDescription = string.Empty;

        public ErrorInfo()
        {
        }

        public ErrorInfo(int errorNumber, string errorDescription)
        {
            ErrorNumber = errorNumber;
            ErrorDescription = errorDescription;
        }

        /// <summary>
        /// Negative numbers count as no error, the same as the default 0.
        /// </summary>
        public bool HasError => ErrorNumber > 0;

        public int ErrorNumber
        {
            get => _errorNumber;
            set => _errorNumber = value;
        }

        public string ErrorDescription
        {
            get => _errorDescription;
            set => _errorDescription = value;
        }

        /// <summary>
        /// Returns the instance to the state the parameterless constructor gives.
        /// </summary>
        public void SetNone()
        {
            ErrorNumber = 0;
            ErrorDescription = "";
        }
    }
}
