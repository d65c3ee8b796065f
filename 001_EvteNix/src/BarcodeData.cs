/*
 * Converts barcode input text or raw bytes into a list of integer codewords. Plain characters
 * become their encoded byte values, and caret escape sequences become marker values above 1000 or
 * explicit numeric codes. Set splits the text with a regex and sends each match to ECI, structured
 * append, macro, reader programming or single-character handling, raising a flag for each kind of
 * special content it meets. A display string is then rebuilt from the codewords by keeping
 * printable ASCII only. AiNumber holds one identifier's length limits, title and check digit
 * position, and decides whether it needs FNC1 by checking its leading digits against a prefix
 * table in Gs1AppIdentifiers.
 */
namespace EvteNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Immutable description of one identifier; every field is assigned only in the nine-argument
    /// constructor, which the shorter overloads chain into.
    /// </summary>
    internal struct AiNumber
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int ai;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string dataContent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string dataTitle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int minLengthNumeric;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int maxLengthNumeric;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int minLengthText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int maxLengthText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool addDigitToAi;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool mustUseFnc1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool requiresCheckDigit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int checkDigitPosition;
        public int Ai => ai;
        /// <summary>
        /// Values above 9 are returned as plain decimal text; any value of 9 or less gets a fixed
        /// prefix string placed in front of its decimal text.
        /// </summary>
        public string AiAsText
        {
            get
            {
                if (this.Ai > 9)
                {
                    return this.Ai.ToString();
                }
                return (f.ex("", 59938) + this.Ai.ToString());
            }
        }

        public string DataContent => dataContent;

        public string DataTitle => dataTitle;

        public int MinLengthNumeric => minLengthNumeric;

        public int MaxLengthNumeric => maxLengthNumeric;

        public int MinLengthText => minLengthText;

        public int MaxLengthText => maxLengthText;

        public bool AddDigitToAi => addDigitToAi;

        public bool MustUseFnc1 => mustUseFnc1;

        public bool RequiresCheckDigit => requiresCheckDigit;

        public int CheckDigitPosition => checkDigitPosition;

        /// <summary>
        /// Chains with addDigitToAi false and checkDigitPosition 0, so the result has no check
        /// digit.
        /// </summary>
        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string title, string content) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, title, content, false, 0)
        {
        }

        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string title, string content, bool addDigitToAi) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, title, content, addDigitToAi, 0)
        {
        }

        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string title, string content, int checkDigitPosition) : this(ai, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, title, content, false, checkDigitPosition)
        {
        }

        public AiNumber(int ai, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string title, string content, bool addDigitToAi, int checkDigitPosition)
        {
            this.ai = ai;
            this.dataContent = content;
            this.dataTitle = title;
            this.minLengthNumeric = minLengthNumeric;
            this.maxLengthNumeric = maxLengthNumeric;
            this.minLengthText = minLengthText;
            this.maxLengthText = maxLengthText;
            this.addDigitToAi = addDigitToAi;
            // Reduces the identifier to its first two digits before the table lookup: 3103 becomes
            // 31, 401 becomes 40, and 17 stays 17.
            int prefix = ai;
            if (ai > 999)
            {
                prefix = ai / 100;
            }
            else if (ai > 99)
            {
                prefix = ai / 10;
            }
            bool hasPredefinedLength = false;
            // Linear search; a matching prefix means the identifier's data has a predefined
            // length.
            foreach (int predefinedLengthPrefix in Gs1AppIdentifiers.AisWithNumericValuesLessThan100)
            {
                if (predefinedLengthPrefix == prefix)
                {
                    hasPredefinedLength = true;
                    break;
                }
            }
            // Only identifiers whose prefix is missing from the table are marked as needing FNC1.
            this.mustUseFnc1 = !hasPredefinedLength;
            // A position of 0 or below means no check digit, so requiresCheckDigit and
            // checkDigitPosition always agree.
            this.requiresCheckDigit = checkDigitPosition > 0;
            this.checkDigitPosition = checkDigitPosition;
        }
    }

    /// <summary>
    /// Holds one parsed barcode payload: the codeword list, an optional variant with a check digit
    /// appended, the display text, and flags for the special sequences found while parsing.
    /// </summary>
    internal class BarcodeData
    {
        /// <summary>
        /// Marker values all sit above 255, so they cannot be mistaken for the byte values that
        /// SpecialCharToInt adds for encoded characters.
        /// </summary>
        public const int FunctionChar1 = 1001;
        public const int FunctionChar2 = 1002;
        public const int FunctionChar3 = 1003;
        public const int FunctionChar4 = 1004;
        public const int FunctionChar5 = 1005;
        public const int EciMarker = 2001;
        public const int StructuredAppendMarker = 2002;
        public const int ReaderProgrammingMarker = 2003;
        public const int Macro05Marker = 2005;
        public const int Macro06Marker = 2006;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool containsEci;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool containsStructuredAppend;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool containsMacroChar;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool containsReaderProgrammingChar;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> theInts;
        /// <summary>
        /// Stays unassigned until SetTheIntsWithOptionalCheckDigit is called with checkDigitNeeded
        /// set to true.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> theIntsWithOptionalCheckDigit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displayText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string inputText;
        /// <summary>
        /// When null, SpecialCharToInt adds each character's UTF-16 code unit directly instead of
        /// its encoded bytes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Encoding characterOutputEncoding;
        public bool ContainsEci
        {
            get
            {
                return this.containsEci;
            }
            private set
            {
                this.containsEci = value;
            }
        }

        public bool ContainsStructuredAppend
        {
            get
            {
                return this.containsStructuredAppend;
            }
            private set
            {
                this.containsStructuredAppend = value;
            }
        }

        public bool ContainsMacroChar
        {
            get
            {
                return this.containsMacroChar;
            }
            private set
            {
                this.containsMacroChar = value;
            }
        }

        public bool ContainsReaderProgrammingChar
        {
            get
            {
                return this.containsReaderProgrammingChar;
            }
            private set
            {
                this.containsReaderProgrammingChar = value;
            }
        }

        public List<int> TheInts
        {
            get
            {
                return this.theInts;
            }
            private set
            {
                this.theInts = value;
            }
        }

        public List<int> TheIntsWithOptionalCheckDigit
        {
            get
            {
                return this.theIntsWithOptionalCheckDigit;
            }
            private set
            {
                this.theIntsWithOptionalCheckDigit = value;
            }
        }

        public string DisplayText
        {
            get
            {
                return this.displayText;
            }
            private set
            {
                this.displayText = value;
            }
        }

        public string InputText
        {
            get
            {
                return this.inputText;
            }
            private set
            {
                this.inputText = value;
            }
        }

        public Encoding CharacterOutputEncoding
        {
            get
            {
                return this.characterOutputEncoding;
            }
            set
            {
                this.characterOutputEncoding = value;
            }
        }

        public BarcodeData()
        {
            this.characterOutputEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Copies TheInts into a new list, plus InputText and DisplayText. The four flags and
        /// TheIntsWithOptionalCheckDigit are not copied, and the encoding is reset to UTF-8
        /// whatever the source used. The List constructor throws if b.TheInts is null.
        /// </summary>
        public BarcodeData(BarcodeData b)
        {
            this.characterOutputEncoding = Encoding.UTF8;
            this.TheInts = new List<int>(b.TheInts);
            this.InputText = b.InputText;
            this.DisplayText = b.DisplayText;
        }

        /// <summary>
        /// InputText is replaced only when doFormatCode is true; otherwise the earlier InputText
        /// remains, and the check-digit methods rebuild from it. Flags are set to true during
        /// parsing but never cleared, so a second Set keeps any flags raised by the first.
        /// </summary>
        public void Set(string text, bool doFormatCode = true)
        {
            if (doFormatCode)
            {
                this.InputText = text;
            }
            this.TheInts = this.ReplaceSpecialChars(text);
            this.DisplayText = GetReadableCharsOnly(this.TheInts);
        }

        /// <summary>
        /// Each byte becomes one codeword with no escape parsing; InputText and the flags are left
        /// unchanged.
        /// </summary>
        public void Set(byte[] bytes)
        {
            this.TheInts = new List<int>();
            foreach (byte value in bytes)
            {
                this.TheInts.Add(value);
            }
            this.DisplayText = GetReadableCharsOnly(this.TheInts);
        }

        public int this[int index]
        {
            get
            {
                return this.TheInts[index];
            }
        }

        public char GetAtAsChar(int index)
        {
            return (char)this.TheInts[index];
        }

        /// <summary>
        /// Subtracts the code of '0', so '7' (55) yields 7; marker codewords yield large values
        /// such as 951 for FunctionChar1.
        /// </summary>
        public int GetAtAsDigit(int index)
        {
            return (this.TheInts[index] - '0');
        }

        public int GetLength()
        {
            return this.TheInts.Count;
        }

        /// <summary>
        /// Re-parses InputText with the check digit appended, which also raises flags again, then
        /// builds the display from the checked list or the plain list depending on useCheckDigit.
        /// When checkDigitNeeded is false, TheIntsWithOptionalCheckDigit keeps whatever value it
        /// had.
        /// </summary>
        public void SetTheIntsWithOptionalCheckDigit(bool checkDigitNeeded, char checkDigit, bool useCheckDigit)
        {
            if (checkDigitNeeded)
            {
                // A null InputText acts as an empty string in this concatenation, so the result
                // holds only the check digit.
                this.TheIntsWithOptionalCheckDigit = this.ReplaceSpecialChars(this.InputText + checkDigit);
                this.DisplayText = GetReadableCharsOnly(useCheckDigit ? this.TheIntsWithOptionalCheckDigit : this.TheInts);
            }
            else
            {
                this.DisplayText = GetReadableCharsOnly(this.TheInts);
            }
        }

        /// <summary>
        /// Same as the char overload, but lets the appended check text be longer than one
        /// character.
        /// </summary>
        public void SetTheIntsWithOptionalCheckDigit(bool checkDigitNeeded, string checkDigit, bool useCheckDigit)
        {
            if (checkDigitNeeded)
            {
                this.TheIntsWithOptionalCheckDigit = this.ReplaceSpecialChars(this.InputText + checkDigit);
                this.DisplayText = GetReadableCharsOnly(useCheckDigit ? this.TheIntsWithOptionalCheckDigit : this.TheInts);
            }
            else
            {
                this.DisplayText = GetReadableCharsOnly(this.TheInts);
            }
        }

        private List<int> ReplaceSpecialChars(string txt)
        {
            List<int> list = new List<int>();
            // Each regex match is one token: either an escape sequence or a single ordinary
            // character. Empty matches carry nothing and are skipped.
            foreach (Match match in Regex.Matches(txt, f.ex("", 58672), RegexOptions.IgnoreCase))
            {
                if (string.IsNullOrEmpty(match.Value))
                {
                    continue;
                }
                if (match.Value.StartsWith(f.ex("", 58402), true, CultureInfo.InvariantCulture))
                {
                    int eci = 0;
                    // Reads the six characters after the two-character lead, so a shorter match
                    // makes Substring throw. If parsing fails, nothing is added and the ECI flag
                    // stays unset.
                    if (int.TryParse(match.Value.Substring(2, 6), out eci))
                    {
                        list.Add(EciMarker);
                        list.Add(eci);
                        this.ContainsEci = true;
                    }
                    continue;
                }
                if (match.Value.StartsWith(f.ex("", 60934), true, CultureInfo.InvariantCulture))
                {
                    // The flag and marker are added before the fields are parsed, so a malformed
                    // sequence still leaves the marker. Each field is added only if it parses; a
                    // failed position field shifts count and file id one slot earlier. The match
                    // must be at least 11 characters long.
                    this.ContainsStructuredAppend = true;
                    list.Add(StructuredAppendMarker);
                    int symbolPosition = 0;
                    if (int.TryParse(match.Value.Substring(2, 2), out symbolPosition))
                    {
                        list.Add(symbolPosition);
                    }
                    int symbolCount = 0;
                    if (int.TryParse(match.Value.Substring(4, 2), out symbolCount))
                    {
                        list.Add(symbolCount);
                    }
                    int fileId = 0;
                    if (int.TryParse(match.Value.Substring(6, 5), out fileId))
                    {
                        list.Add(fileId);
                    }
                    continue;
                }
                // The macro and reader programming tokens are matched whole and
                // case-insensitively, unlike the prefix checks above.
                if (match.Value.Equals(f.ex("", 58800), StringComparison.InvariantCultureIgnoreCase))
                {
                    list.Add(Macro05Marker);
                    this.ContainsMacroChar = true;
                    continue;
                }
                if (match.Value.Equals(f.ex("", 60587), StringComparison.InvariantCultureIgnoreCase))
                {
                    list.Add(Macro06Marker);
                    this.ContainsMacroChar = true;
                    continue;
                }
                if (match.Value.Equals(f.ex("", 58397), StringComparison.InvariantCultureIgnoreCase))
                {
                    list.Add(ReaderProgrammingMarker);
                    this.ContainsReaderProgrammingChar = true;
                    continue;
                }
                // Anything not matched above is either an ordinary character or a caret escape
                // handled by SpecialCharToInt.
                this.SpecialCharToInt(list, match.Value);
            }
            return list;
        }

        private static string GetReadableCharsOnly(IEnumerable<int> b)
        {
            StringBuilder builder = new StringBuilder();
            foreach (int value in b)
            {
                // Keeps codes 32 to 126 only. Markers, control codes and bytes of 127 or more are
                // dropped, so under UTF-8 'é' becomes bytes 195 and 169, and neither appears in
                // the display.
                if ((value >= ' ') && (value <= '~'))
                {
                    builder.Append((char)value);
                }
            }
            return builder.ToString();
        }

        private void SpecialCharToInt(List<int> list, string text)
        {
            // Only the first character of a non-caret token is used; the regex is expected to
            // yield single-character tokens here.
            if (text[0] != '^')
            {
                if (this.CharacterOutputEncoding == null)
                {
                    list.Add(text[0]);
                }
                else
                {
                    byte[] bytes = this.CharacterOutputEncoding.GetBytes(text[0].ToString());
                    foreach (byte encodedByte in bytes)
                    {
                        list.Add(encodedByte);
                    }
                }
                return;
            }
            // Each special code accepts two alternative spellings, compared with ordinal equality,
            // so case matters here.
            if (text == f.ex("", 62103) || text == f.ex("", 60946))
            {
                list.Add('^');
                return;
            }
            if (text == f.ex("", 62061) || text == f.ex("", 60594))
            {
                list.Add(FunctionChar1);
                return;
            }
            if (text == f.ex("", 59530) || text == f.ex("", 59209))
            {
                list.Add(FunctionChar2);
                return;
            }
            if (text == f.ex("", 62770) || text == f.ex("", 57725))
            {
                list.Add(FunctionChar3);
                return;
            }
            if (text == f.ex("", 62825) || text == f.ex("", 62362))
            {
                list.Add(FunctionChar4);
                return;
            }
            int value = 0;
            // Fallback: the three characters after the caret are read as a decimal code, so "^065"
            // adds 65. Tokens shorter than four characters make Substring throw, and unparsable
            // text adds -1. int.TryParse also accepts a sign, so "^-12" adds -12.
            if (int.TryParse(text.Substring(1, 3), out value))
            {
                list.Add(value);
            }
            else
            {
                list.Add(-1);
            }
        }
    }
}
