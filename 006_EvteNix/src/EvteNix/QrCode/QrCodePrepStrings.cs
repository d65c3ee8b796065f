using System;

namespace EvteNix.QrCode
{
    static class QrCodePrepStrings
    {
        public const Boolean IsTrialVersion = true;
        public const String TrialSuffix = " TRIAL";
        public const String CrystalReportsSuffix = " for Crystal Reports";
    } // end static class QrCodePrepStrings
} // end namespace EvteNix.QrCode
