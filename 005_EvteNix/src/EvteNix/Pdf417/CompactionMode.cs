namespace EvteNix.Pdf417
{
    /// <summary>
    /// PDF417 data compaction modes.
    /// </summary>
    internal enum CompactionMode
    {
        Text,
        Numeric,
        Byte
    }
}
