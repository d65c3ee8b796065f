/*
 * Holds two small value carriers for the Data Matrix encoder. EncWithLength is a mutable pair of
 * an encodation mode and a character count, read and written through plain properties. SymbolDesc
 * is immutable. Its constructor sets eleven fields that describe one symbol size: rows and
 * columns, data region shape, data and error codeword counts, region and interleaved block counts,
 * and mapping matrix shape. Its properties only read these values back.
 */
using System.Diagnostics;

namespace EvteNix.DataMatrix
{
    // Classes that are mere wrappers for just a few fields
    // They exist only because C# doesn't have proper support for multiple return values or "tuples"

    internal class EncWithLength
    {
        /// <summary>
        /// Hides the backing field in the debugger, so only the property shows for each value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataMatrixEncoding encoding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int countOfCharacters;

        public DataMatrixEncoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        public int CountOfCharacters
        {
            get { return countOfCharacters; }
            set { countOfCharacters = value; }
        }
    }

    /// <summary>
    /// Fields are readonly and no property has a setter, so a description cannot change after
    /// construction.
    /// </summary>
    internal class SymbolDesc
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DataMatrixSize size;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int symbolSizeRows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int symbolSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int dataRegionSizeRows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int dataRegionSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int dataCodewords;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int errorCodewords;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int dataRegionsCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int interleavedBlocksCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int mappingMatrixSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int mappingMatrixSizeRows;

        /// <summary>
        /// Mapping matrix rows come before columns here, although the fields and properties list
        /// columns first, so positional callers must pass rows and then columns.
        /// </summary>
        public SymbolDesc(DataMatrixSize size,
            int symbolSizeRows, int symbolSizeCols,
            int dataRegionSizeRows, int dataRegionSizeCols,
            int dataCodewords, int errorCodewords,
            int dataRegionsCount, int interleavedBlocksCount,
            int mappingMatrixSizeRows, int mappingMatrixSizeCols)
        {
            this.size = size;
            this.symbolSizeRows = symbolSizeRows;
            this.symbolSizeCols = symbolSizeCols;
            this.dataRegionSizeRows = dataRegionSizeRows;
            this.dataRegionSizeCols = dataRegionSizeCols;
            this.dataCodewords = dataCodewords;
            this.errorCodewords = errorCodewords;
            this.dataRegionsCount = dataRegionsCount;
            this.interleavedBlocksCount = interleavedBlocksCount;
            this.mappingMatrixSizeRows = mappingMatrixSizeRows;
            this.mappingMatrixSizeCols = mappingMatrixSizeCols;
        }

        /// <summary>
        /// Compares the symbol's total rows and columns, so a 12x36 description returns false and a
        /// 24x24 one returns true.
        /// </summary>
        public bool IsSquare()
        {
            return (this.SymbolSizeCols == this.SymbolSizeRows);
        }

        /// <summary>
        /// Formats rows before columns, so 16 rows and 48 columns give "16x48".
        /// </summary>
        public override string ToString()
        {
            return (this.SymbolSizeRows.ToString() + "x" + this.SymbolSizeCols.ToString());
        }

        public DataMatrixSize Size
        {
            get { return size; }
        }

        public int SymbolSizeRows
        {
            get { return symbolSizeRows; }
        }

        public int SymbolSizeCols
        {
            get { return symbolSizeCols; }
        }

        public int DataRegionSizeRows
        {
            get { return dataRegionSizeRows; }
        }

        public int DataRegionSizeCols
        {
            get { return dataRegionSizeCols; }
        }

        public int DataCodewords
        {
            get { return dataCodewords; }
        }

        public int ErrorCodewords
        {
            get { return errorCodewords; }
        }

        public int DataRegionsCount
        {
            get { return dataRegionsCount; }
        }

        public int InterleavedBlocksCount
        {
            get { return interleavedBlocksCount; }
        }

        public int MappingMatrixSizeCols
        {
            get { return this.mappingMatrixSizeCols; }
        }

        public int MappingMatrixSizeRows
        {
            get { return this.mappingMatrixSizeRows; }
        }
    }
}
