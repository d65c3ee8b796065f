/*
 * Describes one Data Matrix symbol size as an immutable record: overall rows and columns, the size
 * and number of data regions, data and error codeword counts, interleaved block count, and mapping
 * matrix dimensions. All values are fixed by the constructor and exposed only through read-only
 * properties. The private fields are hidden from debugger views, leaving only the properties
 * visible.
 */
using System.Diagnostics;

namespace EvteNix.DataMatrix
{
    internal class SymbolDesc
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DataMatrixSize _size;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _symbolSizeRows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _symbolSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _dataRegionSizeRows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _dataRegionSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _dataCodewords;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _errorCodewords;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _dataRegionsCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _interleavedBlocksCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _mappingMatrixSizeCols;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _mappingMatrixSizeRows;

        /// <summary>
        /// Stores arguments as given, with no validation. The last two take mapping rows before
        /// mapping columns, the reverse of the field declaration order, so callers must pass them
        /// in parameter order.
        /// </summary>
        public SymbolDesc(DataMatrixSize size, int symbolSizeRows, int symbolSizeCols, int dataRegionSizeRows,
            int dataRegionSizeCols,
            int dataCodewords,
            int errorCodewords, int dataRegionsCount, int interleavedBlocksCount,
            int mappingMatrixSizeRows, int mappingMatrixSizeCols)
        {
            _size = size;
            _symbolSizeRows = symbolSizeRows;
            _symbolSizeCols = symbolSizeCols;
            _dataRegionSizeRows = dataRegionSizeRows;
            _dataRegionSizeCols = dataRegionSizeCols;
            _dataCodewords = dataCodewords;
            _errorCodewords = errorCodewords;
            _dataRegionsCount = dataRegionsCount;
            _interleavedBlocksCount = interleavedBlocksCount;
            _mappingMatrixSizeRows = mappingMatrixSizeRows;
            _mappingMatrixSizeCols = mappingMatrixSizeCols;
        }

        /// <summary>
        /// True only when rows equal columns; a descriptor with 16 rows and 48 columns gives false.
        /// </summary>
        public bool IsSquare()
        {
            return SymbolSizeCols == SymbolSizeRows;
        }

        public DataMatrixSize Size => _size;

        public int SymbolSizeRows => _symbolSizeRows;

        public int SymbolSizeCols => _symbolSizeCols;

        public int DataRegionSizeRows => _dataRegionSizeRows;

        public int DataRegionSizeCols => _dataRegionSizeCols;

        public int DataCodewords => _dataCodewords;

        public int ErrorCodewords => _errorCodewords;

        public int DataRegionsCount => _dataRegionsCount;

        public int InterleavedBlocksCount => _interleavedBlocksCount;

        public int MappingMatrixSizeCols => _mappingMatrixSizeCols;

        public int MappingMatrixSizeRows => _mappingMatrixSizeRows;

        /// <summary>
        /// Formats rows first, so 16 rows and 48 columns give "16 x 48".
        /// </summary>
        public override string ToString()
        {
            return this.SymbolSizeRows + " x " + this.SymbolSizeCols;
        }
    }
}
