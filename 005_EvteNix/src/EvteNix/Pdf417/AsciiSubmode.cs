namespace EvteNix.Pdf417
{
    /// <summary>
    /// Sub-modes of the PDF417 text compaction mode.
    /// </summary>
    internal enum AsciiSubmode
    {
        Alpha,
        Lower,
        Mixed,
        Punct
    }
}
