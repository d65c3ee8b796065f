/*
 * Holds compile-time constants for a trial notice flag and its suffix text.
 */
namespace EvteNix.DataMatrix
{
    internal static class DataMatrixPrepStrings
    {
        public const bool ShowTrialNotice = true;
        public const string TrialText = " TRIAL";
        public const string EmptyText = "";
    }
}
