/*
 * Computes Data Matrix ECC 200 check codewords and pad codeword values.
 * ReedSolomonInterleaveCodewords splits a symbol's data into interleaved blocks, gets each block's
 * check bytes from ReedSolomon over GF(256) via ReedSolomonEcc200 and Prod, and writes them back
 * interleaved after the data.
 */
namespace EvteNix.DataMatrix
{
    internal static class DataMatrixReedSolomon
    {
        // -------------------------------------------------------- //
        // ---------- Randomize pad codeword algorithm ------------ //
        // -------------------------------------------------------- //
        public static byte RandomizePadCodeword(int position)
        {
            // Example: position 1 gives 149 % 253 + 1 = 150, then 279, above 254, so 25.
            int pseudoRandom = 149*position%253 + 1;
            int tempVariable = 129 + pseudoRandom;


            return tempVariable <= 254 ? (byte)tempVariable : (byte)(tempVariable - 254);
        }

        // --------------------------------------------------------------------- //
        // ----------- Multiply in Galois Field GF(2^m) ------------------------- //
        // --------------------------------------------------------------------- //
        private static int Prod(int i, int j, int[] log, int[] antilog, int rsGFSize)
        {
            // Zero has no logarithm, so it short-circuits; otherwise exponents add modulo the
            // field's order.
            if (i == 0 || j == 0)
            {
                return 0;
            }
            return antilog[(log[i] + log[j])%(rsGFSize - 1)];
        }

        // ------------------------------------------ //
        // ----------- Reed Solomon ECC  ------------ //
        // ------------------------------------------ //
        private static void ReedSolomon(byte[] wd, int start, int ecclen, int rsGFSize, int rsGFPoly)
        {
            int i, j;
            int[] alog = new int[rsGFSize];
            int[] log = new int[rsGFSize];
            log[0] = 1 - rsGFSize;
            alog[0] = 1;
            for (i = 1; i < rsGFSize; i++)
            {
                // Doubling, reduced by XOR with rsGFPoly once it leaves the field; with 256 and
                // 301, alog[8] = 256 ^ 301 = 45.
                alog[i] = alog[i - 1]*2;
                if (alog[i] >= rsGFSize)
                    alog[i] ^= rsGFPoly;
                log[alog[i]] = i;
            }

            int[] rsGFGenPoly = new int[ecclen + 1];
            for (i = 0; i <= ecclen; i++)
                rsGFGenPoly[i] = 0;
            rsGFGenPoly[0] = 1;
            // One root alog[i] is multiplied in per step, leaving the leading coefficient 1 at
            // index ecclen.
            for (i = 1; i <= ecclen; i++)
            {
                rsGFGenPoly[i] = rsGFGenPoly[i - 1];
                for (j = i - 1; j >= 1; j--)
                {
                    rsGFGenPoly[j] = rsGFGenPoly[j - 1] ^ Prod(rsGFGenPoly[j], alog[i], log, alog, rsGFSize);
                }
                rsGFGenPoly[0] = Prod(rsGFGenPoly[0], alog[i], log, alog, rsGFSize);
            }

            // wd needs ecclen + 1 slots after the data; the extra cleared slot is read as the
            // shift-in value below.
            for (i = start; i <= start + ecclen; i++)
                wd[i] = 0;
            // Shift-register division: each data byte XORed with the register head gives s, and
            // the register shifts while adding s times each generator coefficient.
            for (i = 0; i < start; i++)
            {
                int s = wd[start] ^ wd[i];
                for (j = 0; j < ecclen; j++)
                    wd[start + j] = (byte) (wd[start + j + 1] ^ Prod(s, rsGFGenPoly[ecclen - j - 1], log, alog, rsGFSize));
            }
        }

        private static void ReedSolomonEcc200(byte[] wd, int start, int ecclen)
        {
            ReedSolomon(wd, start, ecclen, 256, 301);
        }

        // --------------------------------------------------
        // ------ Interleaving of blocks if necessary -----//
        // --------------------------------------------------
        public static void ReedSolomonInterleaveCodewords(byte[] codewords, SymbolDesc symbol)
        {
            int total = symbol.DataCodewords + symbol.ErrorCodewords;
            int blocks = symbol.InterleavedBlocksCount;
            for (int b = 0; b < blocks; b++)
            {
                // Block b takes every blocks-th data codeword from b; 10 data codewords in 3
                // blocks give lengths 4, 3 and 3.
                int l = (symbol.DataCodewords + blocks - 1 - b)/blocks;
                int r = symbol.ErrorCodewords/blocks;
                byte[] block = new byte[l + r + 1];
                int n = 0;
                for (int p = b; p < symbol.DataCodewords; p += blocks)
                    block[n++] = codewords[p];
                ReedSolomonEcc200(block, l, r);
                n = 0;
                // The start rotates by DataCodewords % blocks: with 10 data codewords in 3 blocks,
                // blocks 0, 1 and 2 start at 12, 10 and 11.
                for (int p = symbol.DataCodewords + (b + blocks - symbol.DataCodewords % blocks) % blocks; p < total; p += blocks)
                    codewords[p] = block[l + n++];
            }
        }
    }
}
