namespace EvteNix.DataMatrix
{
    internal enum DataMatrixSize
    {
        Size0 = 0,
        Size1,
        Size2,
        Size3,
        Size4,
        Size5,
        Size6,
        Size7,
        Size8,
        Size9,
        Size10,
        Size11,
        Size12,
        Size13,
        Size14,
        Size15,
        Size16,
        Size17,
        Size18,
        Size19,
        Size20,
        Size21,
        Size22,
        Size23,
        Size24,
        Size25,
        Size26,
        Size27,
        Size28,
        Size29
    }
}
