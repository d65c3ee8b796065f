/*
 * Produces pad codewords and computes Reed-Solomon check codewords over a 256-element Galois
 * field. ReedSolomonInterleaveCodewords splits wd into interleaved blocks by taking every n-th
 * data codeword and copies each block into a scratch buffer. ReedSolomon appends that block's
 * check bytes in the buffer, and the interleaver writes them back into wd after the data with the
 * same stride. The log tables and the generator polynomial are rebuilt on every ReedSolomon call.
 */
namespace EvteNix.DataMatrix
{

    internal static class DataMatrixReedSolomon
    {
        /// <summary>
        /// Maps position i to a value in 1..254. First pr = 149·i mod 253 + 1, then 129 + pr,
        /// wrapped down by 254 when above 254. For example, i = 1 gives pr 150 and 279 − 254 = 25,
        /// while i = 2 gives pr 46 and 175.
        /// </summary>
        public static byte RandomizePadCodeword ( int i )
        {
            var pr = 149 * i % 253 + 1;

            var tempVariable = 129 + pr;
            if ( tempVariable <= 254 ) {
                return (byte)( tempVariable );
            }
            return (byte)( tempVariable - 254 );
        }

        /// <summary>
        /// Multiplies in the field by adding logs modulo gf − 1 (255 here) and taking the antilog.
        /// A zero factor returns 0 first, so the value in log[0] is never read.
        /// </summary>
        private static int Prod ( int a, int b, int[] log, int[] aLog, int gf )
        {
            if ( a == 0 || b == 0 ) return 0;
            return aLog[ ( log[ a ] + log[ b ] ) % ( gf - 1 ) ];
        }

        /// <summary>
        /// wd needs at least dataSize + checkSize + 1 bytes. The check bytes land in wd[dataSize ..
        /// dataSize+checkSize−1], and the last slot stays 0 so each shift of the remainder brings
        /// in zero.
        /// </summary>
        private static void ReedSolomon ( byte[] wd, int dataSize, int checkSize, int gfSize, int primitive )
        {
            int j, k;
            var log = new int[ gfSize ];
            var aLog = new int[ gfSize ];
            var b = new int[ checkSize + 1 ];

            /* generate galois field logs */
            log[ 0 ] = 1 - gfSize;
            aLog[ 0 ] = 1;
            // aLog[j] is 2^j in the field. The value is doubled, and XOR with primitive reduces it
            // whenever it reaches gfSize. log is filled as the inverse table.
            for ( j = 1; j < gfSize; j++ ) {
                aLog[ j ] = aLog[ j - 1 ] * 2;
                if ( aLog[ j ] >= gfSize ) {
                    aLog[ j ] = aLog[ j ] ^ primitive;
                }
                log[ aLog[ j ] ] = j;
            }

            /* generate polynomial coefficients */
            b[ 0 ] = 1;
            for ( j = 1; j <= checkSize; j++ )
                b[ j ] = 0;
            // Builds the generator as the product of (x + 2^j) for j = 1..checkSize. b[k] holds
            // the coefficient of x^k, and the leading b[checkSize] ends as 1.
            for ( j = 1; j <= checkSize; j++ ) {
                b[ j ] = b[ j - 1 ];
                for ( k = j - 1; k >= 1; k-- )
                    b[ k ] = b[ k - 1 ] ^ Prod( b[ k ], aLog[ j ], log, aLog, gfSize );
                b[ 0 ] = Prod( b[ 0 ], aLog[ j ], log, aLog, gfSize );
            }

            /* generate rs code */
            for ( j = dataSize; j <= dataSize + checkSize; j++ )
                wd[ j ] = 0;

            // Polynomial long division. e is the data byte XOR the top remainder coefficient. Each
            // remainder slot then takes the next one up XOR e times a generator coefficient.
            for ( j = 0; j < dataSize; j++ ) {
                var e = wd[ dataSize ] ^ wd[ j ];
                for ( k = 0; k < checkSize; k++ )
                    wd[ dataSize + k ] = (byte)( wd[ dataSize + k + 1 ] ^ Prod( e, b[ checkSize - k - 1 ], log, aLog, gfSize ) );
            }

            return;
        }

        private static void ReedSolomonEcc200 ( byte[] wd, int dataSize, int checkSize )
        {
            ReedSolomon( wd, dataSize, checkSize, 256, 301 );
        }

        /// <param name="wd">data string</param>
        public static void ReedSolomonInterleaveCodewords ( byte[] wd, SymbolDesc symDesc )
        {
            var codewordSize = symDesc.DataCodewords + symDesc.ErrorCodewords;
            var blocksCount = symDesc.InterleavedBlocksCount;
            // Block size rounded up. For example, 7 data codewords in 2 blocks gives 4, so p holds
            // 4 data bytes, the block's check bytes and the extra zero slot ReedSolomon needs.
            var dataCodeSize = ( symDesc.DataCodewords + blocksCount - 1 ) / blocksCount;
            var errorCorrectionSize = symDesc.ErrorCodewords / symDesc.InterleavedBlocksCount;

            var p = new byte[ dataCodeSize + errorCorrectionSize + 1 ];
            for ( var i = 0; i < blocksCount; i++ ) {
                var ii = 0;
                // Block i takes data codewords i, i+n, i+2n …, where n is blocksCount. With 7
                // codewords and 2 blocks, block 0 gets 0, 2, 4, 6 and block 1 gets 1, 3, 5, so ii
                // ends at 4 and 3.
                for ( var j = i; j < symDesc.DataCodewords; j = j + blocksCount ) {
                    p[ ii++ ] = wd[ j ];
                }

                ReedSolomonEcc200( p, ii, errorCorrectionSize );

                // The start offset rotates the blocks when DataCodewords is not a multiple of the
                // count. With 7 data codewords, 4 error codewords and 2 blocks, block 0 writes
                // p[4] and p[5] to wd[8] and wd[10]. Block 1 writes p[3] and p[4] to wd[7] and
                // wd[9].
                for ( var j = symDesc.DataCodewords + ( i + blocksCount - symDesc.DataCodewords % blocksCount ) % blocksCount; j < codewordSize; j = j + blocksCount ) {
                    wd[ j ] = p[ ii++ ];
                }
            }
        }

    }
}
