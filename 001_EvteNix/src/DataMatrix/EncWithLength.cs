/*
 * Pairs an encodation mode with a character count in a mutable holder; the DebuggerBrowsable
 * attributes hide the backing fields so debuggers show only the properties.
 */
using System.Diagnostics;

namespace EvteNix.DataMatrix
{
    internal class EncWithLength
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataMatrixEncoding _encoding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _countOfCharacters;

        public DataMatrixEncoding Encoding { get => _encoding; set => _encoding = value; }
        public int CountOfCharacters { get => _countOfCharacters; set => _countOfCharacters = value; }
    }
}
