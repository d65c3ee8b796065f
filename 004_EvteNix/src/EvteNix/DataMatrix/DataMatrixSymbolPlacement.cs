/*
 * Places codewords into a Data Matrix module grid and surrounds each data region with its border
 * lines. Ecc200 labels every cell of the mapping matrix with 10·codeword + bit, using diagonal
 * Utah shapes and four corner layouts. FillDotArray runs Ecc200, finds each codeword bit's label
 * to colour that cell, and copies the mapping matrix into a symbol-sized BitArray. During the copy
 * it adds, for each region, a solid and an alternating line on each side.
 */
using System.Collections;

namespace EvteNix.DataMatrix
{
    internal class DataMatrixSymbolPlacement
    {
        private readonly int _matrixRows;
        private readonly int _matrixCols;
        /// <summary>
        /// Row-major. Each cell holds 10·chr + bit (chr from 1, bit 1..8), 0 while unassigned, or 1
        /// for the fixed corner cells.
        /// </summary>
        private readonly int[] _matrix;

        private SymbolDesc _symDesc;

        public DataMatrixSymbolPlacement ( SymbolDesc symDesc )
        {
            _matrixRows = symDesc.MappingMatrixSizeRows;
            _matrixCols = symDesc.MappingMatrixSizeCols;
            _matrix = new int[ _matrixRows * _matrixCols ];
            _symDesc = symDesc;
        }

        /// <summary>
        /// Wraps off-grid positions to the opposite edge with a shift. A negative row moves down by
        /// _matrixRows, and the column moves by 4 − (_matrixRows + 4) mod 8. For example, with 10
        /// rows, Module(−1, 5) lands at row 9, column 3. A negative column wraps the same way with
        /// rows and columns swapped.
        /// </summary>
        private void Module ( int row, int col, int chr, int bit )
        {
            if ( row < 0 ) {
                row += _matrixRows;
                col += 4 - ( _matrixRows + 4 ) % 8;
            }
            if ( col < 0 ) {
                col += _matrixCols;
                row += 4 - ( _matrixCols + 4 ) % 8;
            }
            _matrix[ row * _matrixCols + col ] = 10 * chr + bit;
        }

        /// <summary>
        /// Lays codeword chr's eight bits in a fixed shape ending at (row, col). Bits 1–2 go two
        /// rows up, bits 3–5 one row up, and bits 6–8 on the row itself, with bit 8 at (row, col).
        /// </summary>
        private void Utah ( int row, int col, int chr )
        {
            Module( row - 2, col - 2, chr, 1 );
            Module( row - 2, col - 1, chr, 2 );
            Module( row - 1, col - 2, chr, 3 );
            Module( row - 1, col - 1, chr, 4 );
            Module( row - 1, col, chr, 5 );
            Module( row, col - 2, chr, 6 );
            Module( row, col - 1, chr, 7 );
            Module( row, col, chr, 8 );
        }

        /// <summary>
        /// Corner1 to Corner4 are fixed layouts for codewords that wrap around the grid corners.
        /// Ecc200 chooses them from the grid size when its sweep reaches certain cells.
        /// </summary>
        private void Corner1 ( int chr )
        {
            Module( _matrixRows - 1, 0, chr, 1 );
            Module( _matrixRows - 1, 1, chr, 2 );
            Module( _matrixRows - 1, 2, chr, 3 );
            Module( 0, _matrixCols - 2, chr, 4 );
            Module( 0, _matrixCols - 1, chr, 5 );
            Module( 1, _matrixCols - 1, chr, 6 );
            Module( 2, _matrixCols - 1, chr, 7 );
            Module( 3, _matrixCols - 1, chr, 8 );
        }

        private void Corner2 ( int chr )
        {
            Module( _matrixRows - 3, 0, chr, 1 );
            Module( _matrixRows - 2, 0, chr, 2 );
            Module( _matrixRows - 1, 0, chr, 3 );
            Module( 0, _matrixCols - 4, chr, 4 );
            Module( 0, _matrixCols - 3, chr, 5 );
            Module( 0, _matrixCols - 2, chr, 6 );
            Module( 0, _matrixCols - 1, chr, 7 );
            Module( 1, _matrixCols - 1, chr, 8 );
        }

        private void Corner3 ( int chr )
        {
            Module( _matrixRows - 3, 0, chr, 1 );
            Module( _matrixRows - 2, 0, chr, 2 );
            Module( _matrixRows - 1, 0, chr, 3 );
            Module( 0, _matrixCols - 2, chr, 4 );
            Module( 0, _matrixCols - 1, chr, 5 );
            Module( 1, _matrixCols - 1, chr, 6 );
            Module( 2, _matrixCols - 1, chr, 7 );
            Module( 3, _matrixCols - 1, chr, 8 );
        }

        private void Corner4 ( int chr )
        {
            Module( _matrixRows - 1, 0, chr, 1 );
            Module( _matrixRows - 1, _matrixCols - 1, chr, 2 );
            Module( 0, _matrixCols - 3, chr, 3 );
            Module( 0, _matrixCols - 2, chr, 4 );
            Module( 0, _matrixCols - 1, chr, 5 );
            Module( 1, _matrixCols - 3, chr, 6 );
            Module( 1, _matrixCols - 2, chr, 7 );
            Module( 1, _matrixCols - 1, chr, 8 );
        }


        /// <summary>
        /// Sweeps diagonals from (4, 0), alternately up-right and down-left, and places a Utah
        /// shape at each in-range cell that is still 0. chr rises with every codeword placed, so
        /// the sweep order fixes the codeword order.
        /// </summary>
        private void Ecc200 ()
        {
            int chr, bit, row, col;
            for ( row = 0; row < _matrixRows; row++ ) {
                for ( col = 0; col < _matrixCols; col++ ) {
                    _matrix[ row * _matrixCols + col ] = 0;
                }
            }
            chr = 1;
            row = 4;
            col = 0;
            do {
                if ( row == _matrixRows && col == 0 ) Corner1( chr++ );
                if ( row == _matrixRows - 2 && col == 0 && _matrixCols % 4 != 0 ) Corner2( chr++ );
                if ( row == _matrixRows - 2 && col == 0 && _matrixCols % 8 == 4 ) Corner3( chr++ );
                if ( row == _matrixRows + 4 && col == 2 && _matrixCols % 8 == 0 ) Corner4( chr++ );
                do {
                    if ( ( row < _matrixRows ) && ( 0 <= col ) && _matrix[ row * _matrixCols + col ] == 0 ) Utah( row, col, chr++ );
                    row = row - 2;
                    col = col + 2;
                } while ( ( 0 <= row ) && ( _matrixCols > col ) );
                // Steps from the end of an up-right diagonal to the start of the next down-left
                // one.
                row = row + 1;
                col = col + 3;
                do {
                    if ( ( 0 <= row ) && ( _matrixCols > col ) && _matrix[ row * _matrixCols + col ] == 0 ) Utah( row, col, chr++ );
                    row = row + 2;
                    col = col - 2;
                } while ( ( _matrixRows > row ) && ( 0 <= col ) );
                row = row + 3;
                col = col + 1;
            } while ( ( _matrixRows > row ) || ( _matrixCols > col ) );
            // If the bottom-right cell is left unassigned, it and the cell at row _matrixRows−2,
            // column _matrixCols−2 get the value 1. No bit label uses 1, since labels start at 11.
            if ( _matrix[ _matrixRows * _matrixCols - 1 ] == 0 ) _matrix[ _matrixRows * _matrixCols - 1 ] = _matrix[ _matrixRows * _matrixCols - _matrixCols - 2 ] = 1;
        }

        public void FillDotArray ( out BitArray dotArray, byte[] codewords )
        {
            Ecc200();

            // The two fixed corner cells start dark. A codeword bit placed on either of them
            // overwrites it in the loop below.
            var places = new bool[ _matrixCols * _matrixRows ];
            places[ _matrixCols * _matrixRows - 1 ] = true;
            places[ _matrixCols * ( _matrixRows - 1 ) - 2 ] = true;

            for ( var i = 0; i < _symDesc.DataCodewords + _symDesc.ErrorCodewords; i++ ) {
                var code = codewords[ i ];
                // module 1 is the most significant bit (mask 128), matching bit 1 in the labels.
                // Codeword i uses labels (i+1)·10 + 1 to 8, so i = 0 gives 11..18.
                for ( int mask = 128, module = 1; mask >= 1; mask /= 2, module++ ) {
                    /* Set dot when corresponding bit is one */
                    var isBlack = ( code & mask ) != 0;

                    var bit = ( i + 1 ) * 10 + module;
                    int col = 0, row = 0;
                    // Linear scan for the cell carrying this label. Setting mr and mc to their
                    // limits ends both loops at the first match.
                    for ( var mr = 0; mr < _matrixRows; mr++ ) {
                        for ( var mc = 0; mc < _matrixCols; mc++ ) {
                            if ( bit == _matrix[ mr * _matrixCols + mc ] ) {
                                row = mr;
                                col = mc;
                                mr = _matrixRows;
                                mc = _matrixCols;
                            }
                        }
                    }
                    places[ _matrixCols * row + col ] = isBlack;
                }
            }

            dotArray = new BitArray( _symDesc.SymbolSizeCols * _symDesc.SymbolSizeRows );

            var regionRows = _symDesc.DataRegionSizeRows;
            var regionCols = _symDesc.DataRegionSizeCols;

            // iter walks places in row-major order, and the region interiors are met in that same
            // order as the symbol is scanned row by row.
            var iter = 0;
            for ( var symRow = 0; symRow < _symDesc.SymbolSizeRows; symRow++ ) {
                // Each region spans regionRows + 2 symbol rows. Its first row is dark on even
                // columns and its last row is all dark. For example, with regionRows 8, rows 0 and
                // 10 alternate and row 9 is solid.
                if ( symRow % ( regionRows + 2 ) == 0 ) {
                    for ( var symCol = 0; symCol < _symDesc.SymbolSizeCols; symCol++ ) {
                        if ( symCol % 2 == 0 ) dotArray[ symRow * _symDesc.SymbolSizeCols + symCol ] = true;
                    }
                } else if ( symRow % ( regionRows + 2 ) == regionRows + 1 ) {
                    for ( var symCol = 0; symCol < _symDesc.SymbolSizeCols; symCol++ ) {
                        dotArray[ symRow * _symDesc.SymbolSizeCols + symCol ] = true;
                    }
                } else {
                    for ( var symCol = 0; symCol < _symDesc.SymbolSizeCols; symCol++ ) {
                        var symPosition = symRow * _symDesc.SymbolSizeCols + symCol;
                        // Columns repeat every regionCols + 2. A region's first column is solid,
                        // its last is dark on odd rows, and the columns between take the next
                        // mapping cell.
                        if ( symCol % ( regionCols + 2 ) == 0 ) {
                            dotArray[ symPosition ] = true;
                        } else if ( symCol % ( regionCols + 2 ) == regionCols + 1 ) {
                            if ( symRow % 2 != 0 ) dotArray[ symPosition ] = true;
                        } else {
                            dotArray[ symPosition ] = places[ iter++ ];
                        }
                    }
                }
            }
        }
    }
}
