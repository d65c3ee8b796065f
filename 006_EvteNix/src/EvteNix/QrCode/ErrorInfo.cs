/*
 * Holds an error number and description that callers set, clear with SetNone, and test through
 * HasError.
 */
using System.Runtime.InteropServices;

namespace EvteNix.QrCode
{
    [ComVisible(false)]
    public class ErrorInfo
    {
        private int mnum;
        private string mstr;

        public int ErrorNumber
        {
            get { return (this.mnum); }
            set { this.mnum = value; }
        }

        public string ErrorDescription
        {
            get { return (this.mstr); }
            set { this.mstr = value; }
        }

        public void SetNone()
        {
            this.ErrorNumber = 0;
            this.ErrorDescription = "";
        }

        public bool HasError
        {
            // Only positive numbers count as errors; zero and negative values report no error.
            get { return (this.ErrorNumber > 0); }
        }
    }

}
