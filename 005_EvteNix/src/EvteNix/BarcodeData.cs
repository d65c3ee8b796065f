/*
 * Turns the text or bytes to be encoded into a list of integers for a barcode generator, and keeps
 * a printable form of it. Set(string) runs the text through ReplaceSpecialChars, which splits it
 * with a regular expression chosen by the symbology and maps each match either to a literal
 * character's code or bytes, or to one of the marker constants, raising the Contains flags as it
 * goes. GetReadableCharsOnly then builds DisplayText from the result.
 * SetTheIntsWithOptionalCheckDigit re-parses the stored InputText with a check digit appended, so
 * it relies on an earlier Set call that kept the input text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace EvteNix
{
    internal class BarcodeData
    {
        /// <summary>
        /// PDF417 is an alias with the same value as Pdf417; ECC200DataMatrix has no case of its
        /// own in ReplaceSpecialChars and takes the default pattern.
        /// </summary>
        public enum Symbology { Gs1128, Pdf417, QrCode, AztecCode, ECC200DataMatrix, PDF417 = Pdf417 }
        private readonly Symbology _symbology;

        /// <summary>
        /// Marker values start above 999, the largest code a three-digit numeric escape can produce
        /// in SpecialCharToInt, and above any byte value, so they cannot equal a byte or a
        /// three-digit escape code.
        /// </summary>
        public const int Fnc1ForCode128 = 1001;
        public const int QrModeFnc1FirstPosition = 1002;
        public const int QrModeFnc1SecondPosition = 1003;
        public const int NonStandardBarcodePadCharacter = 1004;
        public const int NonStandardNewLine = 1005;

        /// <summary>
        /// Each of these is written in place of a matched escape; the ECI and structured append
        /// markers are followed by the numbers parsed from the match.
        /// </summary>
        public const int EciMarker = 2001;
        public const int StructuredAppendMarker = 2002;
        public const int ReaderProgrammingMarker = 2003;
        public const int Macro05Marker = 2005;
        public const int Macro06Marker = 2006;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _containsEci;
        public bool ContainsEci
        {
            get => _containsEci;
            private set => _containsEci = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _containsStructuredAppend;
        public bool ContainsStructuredAppend
        {
            get => _containsStructuredAppend;
            private set => _containsStructuredAppend = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _containsMacroChar;
        public bool ContainsMacroChar
        {
            get => _containsMacroChar;
            private set => _containsMacroChar = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _containsReaderProgrammingChar;
        public bool ContainsReaderProgrammingChar
        {
            get => _containsReaderProgrammingChar;
            private set => _containsReaderProgrammingChar = value;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _theInts;
        public List<int> TheInts
        {
            get => _theInts;
            private set => _theInts = value;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _theIntsWithOptionalCheckDigit;
        public List<int> TheIntsWithOptionalCheckDigit
        {
            get => _theIntsWithOptionalCheckDigit;
            private set => _theIntsWithOptionalCheckDigit = value;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _displayText;
        public string DisplayText
        {
            get => _displayText;
            private set => _displayText = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _inputText;
        public string InputText
        {
            get => _inputText;
            private set => _inputText = value;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Encoding _characterOutputEncoding = Encoding.UTF8;
        public Encoding CharacterOutputEncoding
        {
            get => _characterOutputEncoding;
            set => _characterOutputEncoding = value;
        }

        public BarcodeData(Symbology symbology)
        {
            _symbology = symbology;
        }

        public BarcodeData() : this(Symbology.Gs1128)
        {
        }

        /// <summary>
        /// The copy gets its own TheInts list, so later changes to either list do not affect the
        /// other; TheIntsWithOptionalCheckDigit is left null.
        /// </summary>
        public BarcodeData(BarcodeData barcodeData) : this(barcodeData._symbology)
        {
            CharacterOutputEncoding = barcodeData.CharacterOutputEncoding;
            ContainsEci = barcodeData.ContainsEci;
            ContainsStructuredAppend = barcodeData.ContainsStructuredAppend;
            ContainsMacroChar = barcodeData.ContainsMacroChar;
            ContainsReaderProgrammingChar = barcodeData.ContainsReaderProgrammingChar;
            TheInts = new List<int>(barcodeData.TheInts);
            DisplayText = barcodeData.DisplayText;
            InputText = barcodeData.InputText;
        }

        /// <summary>
        /// Pass setInputText false to re-parse text without replacing InputText, which
        /// SetTheIntsWithOptionalCheckDigit later uses as its base.
        /// </summary>
        public void Set(string text, bool setInputText = true)
        {
            if (setInputText)
                InputText = text;
            TheInts = ReplaceSpecialChars(text);
            DisplayText = GetReadableCharsOnly(TheInts);
        }

        /// <summary>
        /// Each byte is stored unchanged as a value from 0 to 255 without any escape parsing;
        /// InputText and the Contains flags keep their previous values.
        /// </summary>
        public void Set(byte[] bytes)
        {
            TheInts = new List<int>();
            foreach (byte aByte in bytes)
            {
                TheInts.Add(aByte);
            }
            DisplayText = GetReadableCharsOnly(TheInts);
        }

        public int this[int i] => TheInts[i];
        public char GetAtAsChar(int i) => (char)TheInts[i];
        /// <summary>
        /// Subtracts the code of '0', so '7' (55) gives 7; non-digits and markers give values
        /// outside 0 to 9, and Fnc1ForCode128 gives 953.
        /// </summary>
        public int GetAtAsDigit(int i)
        {
            int outValue = TheInts[i] - ('0');
            return outValue;
        }

        public int GetLength() => TheInts.Count;

        /// <summary>
        /// Re-parses InputText plus the check digit rather than appending to TheInts, so the check
        /// digit passes through the same escape handling and the Contains flags are recomputed.
        /// DisplayText shows the check digit only when addCheckDigitToOutputText is true; when
        /// useCheckDigit is false, TheIntsWithOptionalCheckDigit keeps whatever it held before.
        /// </summary>
        public void SetTheIntsWithOptionalCheckDigit(bool useCheckDigit, char checkDigit, bool addCheckDigitToOutputText)
        {
            if (useCheckDigit)
            {
                TheIntsWithOptionalCheckDigit = ReplaceSpecialChars(InputText + checkDigit);

                DisplayText = GetReadableCharsOnly(addCheckDigitToOutputText ? TheIntsWithOptionalCheckDigit : TheInts);
            }
            else
            {
                DisplayText = GetReadableCharsOnly(TheInts);
            }
        }

        /// <summary>
        /// Same as the char overload, but the check digit may be several characters long.
        /// </summary>
        public void SetTheIntsWithOptionalCheckDigit(bool useCheckDigit, string checkDigit, bool addCheckDigitToOutputText)
        {
            if (useCheckDigit)
            {
                TheIntsWithOptionalCheckDigit = ReplaceSpecialChars(InputText + checkDigit);

                DisplayText = GetReadableCharsOnly(addCheckDigitToOutputText ? TheIntsWithOptionalCheckDigit : TheInts);
            }
            else
            {
                DisplayText = GetReadableCharsOnly(TheInts);
            }
        }
        private List<int> ReplaceSpecialChars(string textToProcess)
        {
            List<int> theInts = new List<int>();
            // Flags are cleared first so they reflect only the text being parsed now.
            ContainsEci = ContainsStructuredAppend = ContainsMacroChar = ContainsReaderProgrammingChar = false;

            string specialCharPattern;
            switch (_symbology)
            {
                case Symbology.Gs1128:
                    specialCharPattern = ConstStringsManager.GetConstString("", 59333);
                    break;
                case Symbology.Pdf417:
                    specialCharPattern = ConstStringsManager.GetConstString("", 62270);
                    break;
                case Symbology.QrCode:
                    specialCharPattern = ConstStringsManager.GetConstString("", 61832);
                    break;
                case Symbology.AztecCode:
                    specialCharPattern = ConstStringsManager.GetConstString("", 60471);
                    break;
                default:
                    specialCharPattern = ConstStringsManager.GetConstString("", 59898);
                    break;
            }

            // Matching ignores case, and the prefix and equality checks below also ignore case
            // using the invariant culture.
            MatchCollection mc = Regex.Matches(textToProcess, specialCharPattern, RegexOptions.IgnoreCase);
            foreach (Match match in mc)
            {
                // Empty matches are skipped and add nothing to the list.
                if (string.IsNullOrEmpty(match.Value))
                {
                    continue;
                }

                if (match.Value.StartsWith(ConstStringsManager.GetConstString("", 57572), true, CultureInfo.InvariantCulture))
                {
                    // Characters 2 to 7 of the match hold the ECI number, so the match must be at
                    // least eight characters long; if they do not parse, the match adds nothing at
                    // all.
                    if (int.TryParse(match.Value.Substring(2, 6), out int eci))
                    {
                        theInts.Add(EciMarker);
                        theInts.Add(eci);
                        ContainsEci = true;
                    }
                }
                else if (match.Value.StartsWith(ConstStringsManager.GetConstString("", 59248), true, CultureInfo.InvariantCulture))
                {
                    // The marker is always added, but each of the three fields (characters 2–3,
                    // 4–5 and 6–10) is added only if it parses, so between 0 and 3 values can
                    // follow the marker.
                    ContainsStructuredAppend = true;
                    theInts.Add(StructuredAppendMarker);
                    if (int.TryParse(match.Value.Substring(2, 2), out int fileIndex))
                    {
                        theInts.Add(fileIndex);
                    }
                    if (int.TryParse(match.Value.Substring(4, 2), out int fileCount))
                    {
                        theInts.Add(fileCount);
                    }
                    if (int.TryParse(match.Value.Substring(6, 5), out int fileId))
                    {
                        theInts.Add(fileId);
                    }
                }
                else if (match.Value.Equals(ConstStringsManager.GetConstString("", 61666), StringComparison.InvariantCultureIgnoreCase))
                {
                    theInts.Add(Macro05Marker);
                    ContainsMacroChar = true;
                }
                else if (match.Value.Equals(ConstStringsManager.GetConstString("", 61717), StringComparison.InvariantCultureIgnoreCase))
                {
                    theInts.Add(Macro06Marker);
                    ContainsMacroChar = true;
                }
                else if (match.Value.Equals(ConstStringsManager.GetConstString("", 60197), StringComparison.InvariantCultureIgnoreCase))
                {
                    theInts.Add(ReaderProgrammingMarker);
                    ContainsReaderProgrammingChar = true;
                }
                else
                {
                    // Everything not handled above is a literal character or a caret escape,
                    // resolved in SpecialCharToInt.
                    SpecialCharToInt(theInts, match.Value);
                }
            }

            return theInts;
        }

        /// <summary>
        /// Keeps only printable ASCII (32 to 126), so control codes, marker constants and bytes
        /// from 127 up, including every byte of a multi-byte UTF-8 character, are left out of the
        /// display text.
        /// </summary>
        private static string GetReadableCharsOnly(IEnumerable<int> theInts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (int aChar in theInts)
            {
                if (aChar >= 32 && aChar <= 126)
                    sb.Append((char)aChar);
            }
            return sb.ToString();
        }

        private void SpecialCharToInt(List<int> theInts, string specialChar)
        {
            // Without a leading caret, only the first character of the match is used; with the
            // default UTF-8 encoding a character such as 'é' becomes two values, 195 and 169.
            if (specialChar[0] != '^')
            {
                if (CharacterOutputEncoding == null)
                {
                    theInts.Add(specialChar[0]);
                }
                else
                {
                    byte[] bytes = CharacterOutputEncoding.GetBytes(specialChar[0].ToString());
                    foreach (byte b in bytes)
                    {
                        theInts.Add(b);
                    }
                }
                return;
            }

            // Each escape below is recognised in either of two spellings held as constant strings,
            // and these comparisons are case-sensitive.
            if (specialChar == ConstStringsManager.GetConstString("", 58143) || specialChar == ConstStringsManager.GetConstString("", 58063))
            {
                theInts.Add('^');
                return;
            }
            if (specialChar == ConstStringsManager.GetConstString("", 58026) || specialChar == ConstStringsManager.GetConstString("", 60453))
            {
                theInts.Add(Fnc1ForCode128);
                return;
            }
            if (specialChar == ConstStringsManager.GetConstString("", 60866) || specialChar == ConstStringsManager.GetConstString("", 60142))
            {
                theInts.Add(QrModeFnc1FirstPosition); // It's up to the barcode generator to deal with this.
                return;
            }
            if (specialChar == ConstStringsManager.GetConstString("", 61512) || specialChar == ConstStringsManager.GetConstString("", 61967))
            {
                theInts.Add(QrModeFnc1SecondPosition); // It's up to the barcode generator to deal with this.
                return;
            }
            if (specialChar == ConstStringsManager.GetConstString("", 59597) || specialChar == ConstStringsManager.GetConstString("", 58087))
            {
                theInts.Add(NonStandardBarcodePadCharacter); // It's up to the barcode generator to deal with the pad character.
                return;
            }

            // Any other caret escape is read as a three-digit decimal code from characters 1 to 3,
            // so a caret followed by 065 gives 65; this value bypasses CharacterOutputEncoding,
            // and a non-numeric code is stored as -1.
            if (!int.TryParse(specialChar.Substring(1, 3), out int unicodeValue))
                theInts.Add(-1);
            else
                theInts.Add(unicodeValue); // Unicode character code.
        }
    }
}
