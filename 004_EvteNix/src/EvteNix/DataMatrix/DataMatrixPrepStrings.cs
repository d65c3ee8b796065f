namespace EvteNix.DataMatrix
{
    // Strings added automatically during resource prep
    internal static class DataMatrixPrepStrings
    {
        public const bool TrialBuild = true;

        public const string TrialSuffix = " TRIAL";
        public const string CrystalReportsSuffix = " for Crystal Reports";
    }
}
