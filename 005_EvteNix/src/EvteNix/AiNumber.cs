/*
 * Holds one immutable description of an application identifier: its number, its data title and
 * content text, numeric and text length limits, and flags. The fullest constructor derives two
 * flags: MustUseFnc1 from whether the identifier's two-digit prefix appears in
 * Gs1AppIdentifiers.AisWithNumericValuesLessThan100, and RequiresCheckDigit from whether a check
 * digit position was given. The shorter constructors fill the missing arguments with false and 0,
 * so every instance goes through the same derivation.
 */
using System.Diagnostics;

namespace EvteNix
{
    internal struct AiNumber
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _ai;
        public readonly int Ai => _ai;

        /// <summary>
        /// Numbers above 9 print as they are, while 0 to 9 (and negatives) get a constant string
        /// from ConstStringsManager placed in front, so 7 becomes that string followed by 7.
        /// </summary>
        public string AiAsText => Ai > 9
            ? Ai.ToString()
            : ConstStringsManager.GetConstString("", 62707) + Ai;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _dataContent;
        public readonly string DataContent => _dataContent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _dataTitle;
        public readonly string DataTitle => _dataTitle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _minLengthNumeric;
        public readonly int MinLengthNumeric => _minLengthNumeric;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _maxLengthNumeric;
        public readonly int MaxLengthNumeric => _maxLengthNumeric;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _minLengthText;
        public readonly int MinLengthText => _minLengthText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _maxLengthText;
        public readonly int MaxLengthText => _maxLengthText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _addDigitToAi;
        public readonly bool AddDigitToAi => _addDigitToAi;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _mustUseFnc1;
        public readonly bool MustUseFnc1 => _mustUseFnc1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _requiresCheckDigit;
        public readonly bool RequiresCheckDigit => _requiresCheckDigit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _checkDigitPosition;
        public readonly int CheckDigitPosition => _checkDigitPosition;

        /// <summary>
        /// Chains with addDigitToAi false and checkDigitPosition 0, so RequiresCheckDigit ends up
        /// false.
        /// </summary>
        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string dataTitle, string dataContent) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, dataTitle, dataContent, false, 0)
        { }
        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string dataTitle, string dataContent, bool addDigitToAi) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, dataTitle, dataContent, addDigitToAi, 0)
        { }
        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string dataTitle, string dataContent, int checkDigitPosition) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, dataTitle, dataContent, false, checkDigitPosition)
        { }
        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string dataTitle, string dataContent, bool addDigitToAi, int checkDigitPosition)
        {
            _ai = ai;

            _minLengthNumeric = minLengthNumeric;
            _maxLengthNumeric = maxLengthNumeric;
            _minLengthText = minLengthText;
            _maxLengthText = maxLengthText;

            _dataTitle = dataTitle;
            _dataContent = dataContent;

            _addDigitToAi = addDigitToAi;

            // Reduces the identifier to its first two digits: 3103 gives 3103 / 100 = 31, 310
            // gives 310 / 10 = 31, and values of 99 or less are kept whole, so 8 stays 8.
            int prefix = ai;
            if (ai > 999)
                prefix = ai / 100;
            else if (ai > 99)
                prefix = ai / 10;

            bool hasPredefinedLength = false;
            foreach (int predefinedLengthPrefix in Gs1AppIdentifiers.AisWithNumericValuesLessThan100)
            {
                if (predefinedLengthPrefix == prefix)
                {
                    hasPredefinedLength = true;
                    break;
                }
            }
            // FNC1 is required only when the prefix is not in the list; if 31 is listed, both 310
            // and 3103 get MustUseFnc1 false.
            _mustUseFnc1 = !hasPredefinedLength;

            _checkDigitPosition = checkDigitPosition;
            // Any position of 1 or more turns RequiresCheckDigit on; 0, the default, and negative
            // values leave it off.
            _requiresCheckDigit = checkDigitPosition > 0;
        }
    }
}
