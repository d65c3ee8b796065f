/*
 * Turns a text message into a PDF417 barcode rendered as a string of font characters. Encode
 * prepares the input and validates it through CheckValid. HighLevelAuto then compacts it into
 * codewords, choosing numeric, text or byte compaction per run and calling the matching Encode
 * routine; Encode pads the result, prepends a length word and derives Reed–Solomon error
 * correction words modulo 929. EncodeIntoDotArray lays the words out as rows of bar patterns
 * between start, indicator and stop columns, Encode wraps that grid in quiet zone and border, and
 * EncodeIntoFontFourBit packs each 2×2 block of dots into one character. The codeword list is
 * mutated in place along the way, and Encode relies on EncodeIntoDotArray having appended the
 * error words when it computes the row count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace EvteNix.Pdf417
{
    [ComVisible(false)]
    class Pdf417
    {
        /// <summary>
        /// Marker values for the latch and shift slots inside the mixed and punctuation tables;
        /// they lie above 255, so ordinary byte values from the input do not match those slots.
        /// </summary>
        private const int AlphaLatch = 256;
        private const int LowerLatch = 257;
        private const int MixedLatch = 258;
        private const int PunctLatch = 259;
        private const int AlphaShift = 260;
        private const int PunctShift = 261;
        /// <summary>
        /// Codes 0–29 inside a text submode; each pair of submode values later becomes one
        /// codeword. A latch changes the submode for the following characters, while a shift
        /// affects only the next one. Several names share a number because the same code means
        /// different things in different submodes.
        /// </summary>
        private const int AlphaToLowerLatch = 27;
        private const int AlphaToMixedLatch = 28;
        private const int AlphaToPunctShift = 29;
        private const int LowerToAlphaShift = 27;
        private const int LowerToMixedLatch = 28;
        private const int LowerToPunctShift = 29;
        private const int MixedToPunctLatch = 25;
        private const int MixedToLowerLatch = 27;
        private const int MixedToAlphaLatch = 28;
        private const int MixedToPunctShift = 29;
        private const int PunctToAlphaLatch = 29;

        /// <summary>
        /// Message prepared by Encode and read by CheckValid, which takes no parameter and
        /// validates this field.
        /// </summary>
        private BarcodeData _data;

        public Pdf417()
        {
            this.CharacterOutputEncoding = Encoding.UTF8;
        }
        //</InterfaceSection_MainParameters>

        /// <summary>
        /// Object that keeps information about warnings and errors.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ErrorInfo _error = new ErrorInfo();
        public ErrorInfo Error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// Keeps last data validation result.
        /// </summary>
        public bool Valid
        {
            get;
            protected set;
        }

        //<InterfaceSection_RenderingParameters>
        private int _borderWidth = 1;
        /// <summary>
        /// Width of the border around the symbol.
        /// </summary>
        public int BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = Math.Max(value, 0); }
        }

        private int _quietZoneWidth = 3;
        /// <summary>
        /// Width of the quiet zone between the border and the symbol.
        /// </summary>
        public int QuietZoneWidth
        {
            // When a border is drawn the quiet zone is at least one dot wide, so the border is
            // separated from the symbol; with no border the stored width, possibly zero, is used.
            get { return (BorderWidth > 0 ? Math.Max(_quietZoneWidth, 1) : _quietZoneWidth); }
            set { _quietZoneWidth = Math.Max(value, 0); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _allowSpecialChars = true;
        /// <summary>
        /// Flag indicating if user messages should be processed for escape characters.
        /// </summary>
        public bool AllowSpecialChars
        {
            get { return _allowSpecialChars; }
            set { _allowSpecialChars = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _lineTerminator = "\r\n"; 
        /// <summary>
        /// Text placed between the output lines.
        /// </summary>
        public string LineTerminator
        {
            get { return _lineTerminator; }
            set { _lineTerminator = value; }
        }

        private int _errorCorrectionLevel = 0;
        //</InterfaceSection_RenderingParameters>

        //<InterfaceSection_PDF417Parameters>
        /// <summary>
        /// Predefined level of error correction.
        /// </summary>
        /// <remarks>
        /// From 0 to 8.
        /// </remarks>
        public int ErrorCorrectionLevel
        {
            get { return _errorCorrectionLevel; }
            set
            {
                if (_errorCorrectionLevel == value)
                    return;
                // Clamped to 0–9; the value is later used as an index into
                // Patterns.ErrCorrWordsPerLevel and Patterns.pCoefficients.
                if (value < 0)
                    _errorCorrectionLevel = 0;
                else if (value > 9)
                    _errorCorrectionLevel = 9;
                else
                    _errorCorrectionLevel = value;
            }
        }

        private int _dataColumns = 1;
        /// <summary>
        /// Number of columns in which data region of whole barcode should be placed.
        /// </summary>
        public int DataColumns
        {
            get { return _dataColumns; }
            set
            {
                // Clamped to 1–30; Encode may still raise it to the minimum column count the data
                // needs.
                if (value < 1)
                    _dataColumns = 1;
                else if (value > 30)
                    _dataColumns = 30;
                else
                    _dataColumns = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _rowHeight = 2;
        /// <summary>
        /// Height of each row, in barcode rows.
        /// </summary>
        public int RowHeight
        {
            // Used unchanged as the number of dot rows each symbol row occupies in the output
            // grid.
            get { return _rowHeight; }
            set { _rowHeight = value; }
        }
        //</InterfaceSection_PDF417Parameters>

        /// <summary>
        /// Encoding to use when byte, alphanumeric data are converted into barcode message.
        /// </summary>
        public Encoding CharacterOutputEncoding
        {
            get;
            set;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isCompact = true;
        /// <summary>
        /// Flag indicating if the symbol is generated in a compact version
        /// </summary>
        public bool IsCompact
        {
            get { return _isCompact; }
            set { _isCompact = value; }
        }

        /// <summary>
        /// Interpret the input string according to the PDF417 standard.
        /// This function produces a message interpretable by font.
        /// </summary>
        public string Encode(string inputData)
        {
            Error.SetNone();

            // Null or empty input sets error 1 and returns an empty string before anything else is
            // built.
            if (string.IsNullOrEmpty(inputData))
            {
                Error = new ErrorInfo() { ErrorNumber = 1, ErrorDescription = "The input string is empty" };
                Valid = false;
                return "";
            }

            // With special characters enabled, the literal token |EOT| becomes control character 4
            // before encoding.
            if (AllowSpecialChars)
                inputData = inputData.Replace("|EOT|", "" + ((char)4));

            BarcodeData bd = new BarcodeData(BarcodeData.Symbology.PDF417)
            {
                CharacterOutputEncoding = this.CharacterOutputEncoding,
            };

            // The line feed is appended before Set, so it is validated and compacted like the rest
            // of the message and is part of every symbol's data.
            inputData += '\n';      // add linefeed
            bd.Set(inputData, true);
            // _data must be assigned before CheckValid runs, because CheckValid reads this field.
            this._data = bd;

            Valid = CheckValid();
            if (!Valid)
            {
                return "";
            }

            // compress into codewords using high level auto algorithm
            var codewords = HighLevelAuto(bd);

            // select the number of data columns
            int numdatacols = DataColumns;          // start with the column level specified by the user
            int minimumColumns = CalculateMinimumColumns(codewords, ErrorCorrectionLevel);         // find the minimum # of columns
            if (minimumColumns > numdatacols) numdatacols = minimumColumns;         // if the min is greater than #cols specified by the user then use the min
            // The limit is checked on the minimum rather than on the user's value, which is
            // already clamped to 30, so only data needing more than 30 columns of at most 90 rows
            // fails here.
            if (minimumColumns > 30)
            {
                Error = new ErrorInfo() { ErrorNumber = 2, ErrorDescription = "Data is too huge to fit insid" };
                Valid = false;
                return "";
            }

            // add codewords for padding
            AddPadCodewords(codewords, ErrorCorrectionLevel, numdatacols);

            // create the error correction codewords, and append them to main codewords list
            var errcorrcwords = ComputeErrorCorrectionCodewords(codewords, ErrorCorrectionLevel);
            // Data, padding, length word and error words together may not exceed 928; beyond that
            // an empty string is returned with error 2.
            if (codewords.Count + errcorrcwords.Count > 928)
            {
                Error = new ErrorInfo() { ErrorNumber = 2, ErrorDescription = "Data is too huge to fit insid" };
                Valid = false;
                return "";
            }

            // now encode the codewords as pattern of black modules        
            var dotarray = EncodeIntoDotArray(codewords, errcorrcwords, numdatacols, ErrorCorrectionLevel, IsCompact);
            int symbolwidthindots = CountSymbolWidthInDots(numdatacols, IsCompact);

            if (dotarray == null)
                Valid = false;

            // This runs after EncodeIntoDotArray, which appended the error words to codewords, so
            // the count covers every row of the symbol. Example: 12 data words and 8 error words
            // in 2 columns give 10 rows.
            int xdotsrows = codewords.Count / numdatacols;              // how many rows of dots does the symbol have (except borders)
            int xdotscols = symbolwidthindots + 2 * QuietZoneWidth + 2 * BorderWidth;   // total number of dot cols in barcode
            // Each symbol row is drawn RowHeight dots tall, and quiet zone and border are added on
            // both sides.
            int ydotsrows = RowHeight * xdotsrows + 2 * QuietZoneWidth + 2 * BorderWidth;

            var output = new BitArray(xdotscols * ydotsrows);

            // copy the symbol in the middle of the barcode
            int i = 0;
            // Cells inside the quiet zone and border take the symbol dots in row-major order,
            // matching the layout of dotarray. The outermost BorderWidth rows and columns are set
            // dark, and the quiet zone between them keeps the BitArray default of false.
            for (int m = 0; m < ydotsrows; m++)
            {
                for (int n = 0; n < xdotscols; n++)
                {
                    if ((m >= (QuietZoneWidth + BorderWidth) && m < (ydotsrows - (QuietZoneWidth + BorderWidth))) &&
                        (n >= (QuietZoneWidth + BorderWidth) && n < (xdotscols - (QuietZoneWidth + BorderWidth))))
                        output[m * xdotscols + n] = dotarray[i++];
                    else if (m < BorderWidth || m >= ydotsrows - BorderWidth)
                        output[m * xdotscols + n] = true;
                    else if (n < BorderWidth || n >= xdotscols - BorderWidth)
                        output[m * xdotscols + n] = true;
                }
            }

            // The rendered text is returned only while Valid is still true; otherwise the result
            // is an empty string.
            return this.Valid ? EncodeIntoFontFourBit(output, xdotscols, ydotsrows) : "";
        }


        #region NonPublicSection_Helpers

        /// <summary>
        /// A column holds at most 90 rows, so the minimum column count is the ceiling of (data
        /// words + 1 length word + error words) / 90. Example: 200 data words and 8 error words
        /// make 209, which needs 3 columns.
        /// </summary>
        private int CalculateMinimumColumns(List<int> codewords, int level)
        {
            int errorCorrectionCodewords = Patterns.ErrCorrWordsPerLevel[level];
            int l = codewords.Count + 1 + errorCorrectionCodewords;
            int n = l / 90;
            if (l % 90 != 0) n++;

            return n;
        }

        /// <summary>
        /// Fills the codeword grid to a whole number of rows, at least 3, padding with 900, and
        /// then inserts the length word at the front; that length counts itself, the data and the
        /// padding but not the error words. Example: 10 data words, 8 error words and 2 columns
        /// give 19, so 10 rows are needed, one pad word is added and 12 is inserted, leaving 12
        /// words plus 8 error words to fill 20 slots.
        /// </summary>
        private void AddPadCodewords(List<int> codewords, int errorCorrectionLevel, int dataColumns)
        {
            int errorCorrectionCodewords = Patterns.ErrCorrWordsPerLevel[errorCorrectionLevel];
            int l = codewords.Count + 1 + errorCorrectionCodewords;
            int n = l / dataColumns;
            int p = l % dataColumns;

            // Padding is needed when the words leave the last row partly empty or make fewer than
            // 3 rows.
            if ((p > 0) || (n < 3))
            {
                if (n < 3) n = 3;
                else n += 1;
                int padCount = (n * dataColumns) - l;
                for (int i = 0; i < padCount; i++)
                    codewords.Add(900);
            }

            codewords.Insert(0, codewords.Count + 1);
        }
        
        /// <summary>
        /// Computes the error words as the remainder of dividing the codeword stream by the level's
        /// generator polynomial, with all arithmetic modulo 929. The k registers start at zero, and
        /// each codeword is combined with the top register and shifted through, subtracting its
        /// multiple of each coefficient. The final values are negated modulo 929 and reversed into
        /// output order. The input must already include padding and the length word.
        /// </summary>
        private List<int> ComputeErrorCorrectionCodewords(List<int> codewords, int level)
        {
            // compute the error correction codewords to use for this message codeword stream  
            var g = Patterns.pCoefficients[level];
            int k = Patterns.ErrCorrWordsPerLevel[level];

            var e = new List<int>(k);
            while (e.Count < k)
            {
                e.Add(0);
            }

            foreach (var cw in codewords)
            {
                // Feedback term: the incoming codeword plus the highest register.
                var x = (cw + e[k - 1]) % 929;
                for (int i = e.Count - 1; i >= 0; i--)
                {
                    var y = (x * g[i]) % 929;
                    // Subtraction modulo 929 is written as adding 929 - y, which keeps every value
                    // non-negative.
                    var z = 929 - y;
                    int w = (i > 0) ? e[i - 1] : 0;
                    e[i] = (w + z) % 929;
                }
            }

            for (int i = 0; i < e.Count; i++)
            {
                // Negates each register modulo 929; a zero stays zero instead of becoming 929.
                if (e[i] != 0) e[i] = 929 - e[i];
            }

            e.Reverse();
            return e;
        }

        // it divides S/D, giving the quotient digits and the remainder
        public bool LongDivision(string S, int D,out string polyForm,out string R)
        {
            // Schoolbook division of a decimal string by D. It takes the first four digits,
            // zero-padded when S is shorter, then divides, appends the quotient digits and carries
            // the remainder in front of the next digit. Example: S = "1123" and D = 900 take one
            // step, giving quotient "1" and remainder "223". The method returns true in every
            // case.
            int TotalDigit = Math.Max(S.Length, 4);
            int i = 3;

            StringBuilder queTemp = new StringBuilder();
            int n = 0;
            string sub = S.Substring(0, Math.Min(S.Length, 4)).PadLeft(4, '0');
            while (i < TotalDigit)
            {
                int intSub = Convert.ToInt32(sub);
                int nn = intSub / D;
                n = intSub % D;
                queTemp.Append(nn.ToString());
                // The last step has no further digit to bring down, so sub is rebuilt only while
                // digits remain.
                if (i < TotalDigit - 1)
                    sub = n.ToString() + S.Substring((i + 1), 1);
                i += 1;
            }
            polyForm = queTemp.ToString();
            R = n.ToString();
            return true;
        }
        #endregion


        #region NonPublicSection_ChooseCompactionMode

        /// <summary>
        /// Splits the message into runs and picks a compaction mode for each: 13 or more digits go
        /// to numeric, 5 or more text characters or a run containing an ECI go to text, and the
        /// rest go to byte compaction. The text submode is carried across runs through submode, so
        /// a text run continues in the submode the previous one ended in. A numeric or byte latch
        /// resets it to Alpha.
        /// </summary>
        public List<int> HighLevelAuto(BarcodeData bd)
        {
            var result = new List<int>();

            int pos = 0;
            AsciiSubmode submode = AsciiSubmode.Alpha;
            // A reader initialisation marker is accepted only at the first position by CheckValid
            // and becomes codeword 921.
            if (bd.TheInts[0] == BarcodeData.ReaderProgrammingMarker)          // reader initialisation
            {
                result.Add(921);
                pos++;
            }

            CompactionMode curmode = CompactionMode.Text;    // we always start in text mode
            int totallen = bd.TheInts.Count;
            while (pos < totallen)
            {
                int numconsecdigits = CountConsecutiveDigits(bd, pos);

                // if stream is big enough, use numeric compaction
                if (numconsecdigits >= 13)
                {
                    submode = AsciiSubmode.Alpha;       // after the latch, we are always in upper alpha submode
                    curmode = CompactionMode.Numeric;         // we are now in numeric mode
                    // 902 switches to numeric compaction for this run.
                    result.Add(902);
                    result.AddRange(EncodeNumbers(bd, pos, numconsecdigits));
                    pos += numconsecdigits;
                    continue;
                }

                // try to encode in text compaction mode
                int numconsectext = CountConsecutiveTextModeChars(bd, pos, out bool hasutf);         // count the number of text mode convertible chars
                if (numconsectext >= 5 || hasutf)
                {
                    // The 900 latch is written only when returning from another mode; the symbol
                    // begins in text mode, so a leading text run needs none.
                    if (curmode != CompactionMode.Text)
                    {
                        curmode = CompactionMode.Text;
                        result.Add(900);
                    }
                    result.AddRange(EncodeText(bd, pos, numconsectext, ref submode));
                    pos += numconsectext;
                    continue;
                }

                // try to encode in byte compaction mode
                int numconsecbytes = CountConsecutiveBytes(bd, pos, out bool conlatch);

                // When no bytes were counted but a 5-character text run was detected, the text
                // count from above is reused as the run length.
                if (numconsecbytes == 0 && conlatch)
                    numconsecbytes = numconsectext;

                // special case: alone byte
                if (numconsecbytes == 0)
                {
                    submode = AsciiSubmode.Alpha;
                }
                else if (numconsecbytes == 1 && curmode == CompactionMode.Text)
                {
                    // 913 shifts to byte mode for the single byte and leaves curmode as text, so
                    // no latch back is written.
                    result.Add(913);     // switching in and out of byte mode for one byte
                    result.AddRange(EncodeBytes(bd, pos, numconsecbytes));
                    pos += numconsecbytes;
                }
                else
                {
                    submode = AsciiSubmode.Alpha;
                    curmode = CompactionMode.Byte;
                    // 924 is chosen when the run length is a multiple of 6, 901 otherwise;
                    // EncodeBytes packs full groups of six either way and writes leftover bytes
                    // one codeword each.
                    result.Add(numconsecbytes % 6 == 0 ? 924 : 901);
                    result.AddRange(EncodeBytes(bd, pos, numconsecbytes));
                    pos += numconsecbytes;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts bytes from pos up to where another mode should take over, stopping before a run
        /// of 13 digits or 5 text-mode characters and leaving that run out of the count; latches
        /// reports the text case. Example: byte 1 followed by "Hello" returns 1 with latches true,
        /// because numbytes is 6 when the fifth text character is seen.
        /// </summary>
        private int CountConsecutiveBytes(BarcodeData bd, int pos, out bool latches)
        {
            // count this many consecutive bytes in a row
            int consecutivedigits = 0;
            int consecutivetext = 0;
            latches = false;

            int numbytes = 0;
            int totallen = bd.TheInts.Count;
            while (pos < totallen)
            {
                int oneint = bd.TheInts[pos];
                if (IsByte(oneint)) numbytes++;

                if (IsNumber(oneint))
                {                     // if we find 13 digits in a row, then it is best to encode it using numeric mode
                    consecutivedigits++;
                    if (consecutivedigits == 13)
                        return numbytes - consecutivedigits;
                }
                else
                {       // otherwise reset counter for digits
                    consecutivedigits = 0;
                }

                if (IsTextMode(oneint))
                {                     // if we find 5 text mode chars in a row, then it is best to encode it using text mode
                    consecutivetext++;
                    if (consecutivetext == 5)
                    {
                        latches = true;
                        return numbytes - consecutivetext;
                    }
                }
                else
                {       // otherwise reset counter for text mode chars
                    consecutivetext = 0;
                }

                pos++;
            }

            return numbytes;
        }

        /// <summary>
        /// Counts text-mode characters from pos. An ECI marker counts as 2, its following value is
        /// skipped, and hasutf records that one was seen. Counting stops at the first other value,
        /// or just before a run of 13 digits, which is left for numeric compaction. Example: "AB"
        /// followed by 13 digits returns 2, since the count is 15 when the 13th digit is reached.
        /// </summary>
        private int CountConsecutiveTextModeChars(BarcodeData bd, int pos, out bool hasutf)
        {
            int count = 0;

            int consecutivedigits = 0;
            hasutf = false;

            int totallen = bd.TheInts.Count;
            while (pos < totallen)
            {
                int oneint = bd.TheInts[pos];

                if (IsTextMode(oneint))
                {
                    count++;
                }
                else if (oneint == BarcodeData.EciMarker)
                {
                    hasutf = true;
                    count += 2;
                    pos++;
                }
                else
                {
                    return count;
                }

                // check if we should switch to numeric mode by counting the number of consecutive digits
                if (IsNumber(oneint))
                {
                    consecutivedigits++;
                    if (consecutivedigits == 13)
                        return count - consecutivedigits;
                }
                else
                {       // otherwise reset counter
                    consecutivedigits = 0;
                }
                pos++;
            }

            return count;
        }

        /// <summary>
        /// Counts characters '0'–'9' from pos; zero when pos is not a digit or is past the end.
        /// </summary>
        private int CountConsecutiveDigits(BarcodeData bd, int pos)
        {
            // count the number of consecutive digits in our int array
            int count = 0;
            int totallen = bd.TheInts.Count;
            while (pos < totallen && IsNumber(bd.TheInts[pos]))
            {
                pos++;
                count++;
            }
            return count;
        }
        #endregion

        #region NonPublicSection_EncodingRoutines

        /// <summary>
        /// Converts a digit run to base 900 in groups of up to 44 digits. Each group gets a leading
        /// 1 so that leading zeros survive. It is divided by 900 with LongDivision until the
        /// quotient is "0", and the remainders, reversed, are its codewords. Example: "123" becomes
        /// "1123", giving remainder 223 with quotient "1", then remainder 1 with quotient "0", so
        /// the codewords are 1 and 223.
        /// </summary>
        private List<int> EncodeNumbers(BarcodeData bd, int pos, int numdigits)
        {
            var codewords = new List<int>();

            var chars = new StringBuilder(numdigits);
            for (int i = pos; i < pos + numdigits; i++)
                chars.Append((char)bd.TheInts[i]);

            int len = chars.Length;
            string data = chars.ToString();
            int n = 0;
            do
            {
                var block = new List<int>();
                // len drops by 44 on each pass, so Math.Min limits the last group to the digits
                // that remain.
                string sub = "1" + data.Substring(n, Math.Min(len, 44));
                do
                {
                    LongDivision(sub, 900, out sub, out string rem);
                    block.Add(Convert.ToInt32(rem));
                } while (sub != "0");
                n += 44;
                len -= 44;

                block.Reverse();
                codewords.AddRange(block);
            } while (len > 0);

            return codewords;
        }
        
        /// <summary>
        /// Builds a list of submode values and then packs each pair into one codeword as 30 × first
        /// + second. A change of submode inserts a latch or shift value before the character. The
        /// submode after the call is passed back through the ref parameter for the next text run.
        /// Example: "Ab" starting in Alpha gives 0, 27 (latch to lower), 1, which packs into 27 and
        /// 59.
        /// </summary>
        private List<int> EncodeText(BarcodeData inputintarray, int startpos, int textcount, ref AsciiSubmode submode)
        {
            var wordarray = new List<int>();

            // double-loop through the message, encoding into words
            // all words are encoded in two character chunks.
            int w = startpos;
            while (w < startpos + textcount)
            {
                int onechar = inputintarray.TheInts[w];

                // if utf char, encode in "eci UTF-8" mode
                if (onechar == BarcodeData.EciMarker)        // utf character
                {                        // if the last word written is an even number, we need to insert a dummy

                    // The marker must land on an even index so that it and its value form one
                    // pair; when the count is odd, a 29 is written first to complete the current
                    // pair.
                    if (wordarray.Count % 2 == 0)    // before the eci character
                    {
                        wordarray.Add(BarcodeData.EciMarker);
                        w++;
                        wordarray.Add(inputintarray.TheInts[w]);
                        // After an ECI the submode is reset to Alpha, in step with the 900 latch
                        // written after the ECI codewords below.
                        submode = AsciiSubmode.Alpha;
                    }
                    else
                    {
                        wordarray.Add(29);
                        wordarray.Add(BarcodeData.EciMarker);
                        w++;
                        wordarray.Add(inputintarray.TheInts[w]);
                        submode = AsciiSubmode.Alpha;
                    }
                    w++;
                    continue;
                }

                int found;

                switch (submode)
                {
                    case AsciiSubmode.Alpha:
                        // The current submode's table is tried first. Lowercase and mixed
                        // characters latch, while punctuation uses a one-character shift, so Alpha
                        // stays the submode after it.
                        if ((found = GetAsciiUppercase(onechar)) >= 0)
                        {                                         // look in main submode
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiLowercase(onechar)) >= 0)
                        {                                          // look in lower submode
                            submode = AsciiSubmode.Lower;
                            wordarray.Add(AlphaToLowerLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiMixed(onechar)) >= 0)
                        {
                            submode = AsciiSubmode.Mixed;
                            wordarray.Add(AlphaToMixedLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiPunctuation(onechar)) >= 0)
                        {
                            wordarray.Add(AlphaToPunctShift);
                            wordarray.Add(found);
                        }
                        else
                        {
                            throw new InvalidOperationException("Internal logic error: " + (int)submode + " : " + onechar);
                        }
                        break;
                    case AsciiSubmode.Lower:
                        if ((found = GetAsciiLowercase(onechar)) >= 0)
                        {                                          // look in lower submode
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiUppercase(onechar)) >= 0)
                        {                                         // look in main submode
                            // Uppercase from Lower uses a one-character shift, so the submode
                            // stays Lower.
                            wordarray.Add(LowerToAlphaShift);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiMixed(onechar)) >= 0)
                        {
                            submode = AsciiSubmode.Mixed;
                            wordarray.Add(LowerToMixedLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiPunctuation(onechar)) >= 0)
                        {
                            wordarray.Add(LowerToPunctShift);
                            wordarray.Add(found);
                        }
                        else
                        {
                            throw new InvalidOperationException("Internal logic error: " + (int)submode + " : " + onechar);
                        }
                        break;
                    case AsciiSubmode.Mixed:
                        if ((found = GetAsciiMixed(onechar)) >= 0)
                        {
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiUppercase(onechar)) >= 0)
                        {                                         // look in main submode
                            submode = AsciiSubmode.Alpha;
                            wordarray.Add(MixedToAlphaLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiLowercase(onechar)) >= 0)
                        {                                          // look in lower submode
                            submode = AsciiSubmode.Lower;
                            wordarray.Add(MixedToLowerLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiPunctuation(onechar)) >= 0)
                        {
                            // look ahead to see if we have all punctuation--if so, we need to switch punctuation mode now
                            int numpunct = CountConsecutivePunctuationOnlyChars(inputintarray, w);
                            // Latches to punctuation only when at least 4 punctuation characters
                            // follow from here, counting this one; shorter runs use a shift and
                            // stay in Mixed.
                            if (numpunct >= 4)
                            {
                                submode = AsciiSubmode.Punct;
                                wordarray.Add(MixedToPunctLatch);
                                wordarray.Add(found);
                            }
                            else
                            {
                                wordarray.Add(MixedToPunctShift);
                                wordarray.Add(found);
                            }
                        }

                        else
                        {
                            throw new InvalidOperationException("Internal logic error: " + (int)submode + " : " + onechar);
                        }
                        break;
                    case AsciiSubmode.Punct:
                        if ((found = GetAsciiPunctuation(onechar)) >= 0)
                        {
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiUppercase(onechar)) >= 0)
                        {                                         // look in main submode
                            submode = AsciiSubmode.Alpha;
                            wordarray.Add(PunctToAlphaLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiLowercase(onechar)) >= 0)
                        {                                          // look in lower submode
                            submode = AsciiSubmode.Lower;
                            // Punct has no direct latch to Lower or Mixed, so the code latches to
                            // Alpha first and then on to the target submode.
                            wordarray.Add(PunctToAlphaLatch);
                            wordarray.Add(AlphaToLowerLatch);
                            wordarray.Add(found);
                        }
                        else if ((found = GetAsciiMixed(onechar)) >= 0)
                        {
                            submode = AsciiSubmode.Mixed;
                            wordarray.Add(PunctToAlphaLatch);
                            wordarray.Add(AlphaToMixedLatch);
                            wordarray.Add(found);
                        }
                        else
                        {
                            throw new InvalidOperationException("Internal logic error: " + (int)submode + " : " + onechar);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                w++;
            }

            var codewords = new List<int>();

            for (int i = 0; i < wordarray.Count; i += 2)
            {
                int digit1 = wordarray[i];
                if (i + 1 < wordarray.Count)
                {
                    int digit2 = wordarray[i + 1];
                    // An ECI pair becomes the ECI codewords followed by 900; the marker was placed
                    // on an even index, so it is read here as the first of its pair.
                    if (digit1 == BarcodeData.EciMarker)
                    {
                        codewords.AddRange(CreateEci(digit2));
                        codewords.Add(900);         // latch back to text compaction after the ECI
                    }
                    else
                    {
                        codewords.Add(30 * digit1 + digit2);
                    }
                }
                else
                {
                    // A lone last value is completed with 29.
                    codewords.Add(30 * digit1 + 29);

                    // In Punct, 29 is the latch back to Alpha, so the padding has moved the
                    // submode there; recording this keeps the next text run in step.
                    if (submode == AsciiSubmode.Punct) submode = AsciiSubmode.Alpha;
                }
            }

            return codewords;
        }

        /// <summary>
        /// Encodes an ECI number in one of three ranges. Up to 899 it is 927 and the number;
        /// 900–810899 is 926 with two words; 810900–811799 is 925 with the offset from 810900.
        /// Example: 1000 gives 926, 0, 100, since 1000 / 900 - 1 = 0 and 1000 % 900 = 100. Values
        /// outside these ranges throw.
        /// </summary>
        private List<int> CreateEci(int bytes)
        {
            var list = new List<int>();

            switch (bytes)
            {
                case int n when bytes >= 0 && bytes <= 899:
                    list.Add(927);
                    list.Add(bytes);
                    break;
                case int n when bytes >= 900 && bytes <= 810899:
                    list.Add(926);
                    list.Add((bytes / 900) - 1);
                    list.Add(bytes % 900);
                    break;
                case int n when bytes >= 810900 && bytes <= 811799:
                    list.Add(925);
                    list.Add(bytes - 810900);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Invalid ECI character: " + bytes);
            }

            return list;
        }

        /// <summary>
        /// Counts punctuation-table characters from pos, including the one at pos, up to the first
        /// character not in that table.
        /// </summary>
        private int CountConsecutivePunctuationOnlyChars(BarcodeData inputintarray, int pos)
        {
            int count = 0;
            for (int i = pos; i < inputintarray.TheInts.Count; i++)
            {
                if (GetAsciiPunctuation(inputintarray.TheInts[i]) >= 0)
                    count++;
                else
                    return count;
            }
            return count;
        }

        #region CharTable_Functions        

        /// <summary>
        /// A–Z map to 0–25 and space to 26; -1 means the character needs another submode.
        /// </summary>
        private int GetAsciiUppercase(int c)
        {            
            switch (c)          
            {                 
                case int n when c >= 'A' && c <= 'Z':            
                    return c - 'A';  
                case int n when c == ' ':
                    return /*Space*/26; 
                default:
                    return -1;  // no match
                
             }
        }

        /// <summary>
        /// a–z map to 0–25 and space to 26, the same space code as in the uppercase table.
        /// </summary>
        private int GetAsciiLowercase(int c)
        {            
            switch (c)          
            {                 
                case int n when c >= 'a' && c <= 'z':            
                    return c - 'a';  
                case int n when c == ' ':
                    return /*Space*/26; 
                default:
                    return -1;  // no match
                
             }
        }

        /// <summary>
        /// The position in this table is the Mixed submode value. Slots 25, 27, 28 and 29 hold
        /// markers whose indices match MixedToPunctLatch, MixedToLowerLatch, MixedToAlphaLatch and
        /// MixedToPunctShift. The loop reads exactly 30 entries, so the table must keep that
        /// length.
        /// </summary>
        private int GetAsciiMixed(int c)
        {
            var mixed = new int[] {
                             '0',
                             '1',
                             '2',  
                             '3',  
                             '4',
                             '5',
                             '6',
                             '7',
                             '8',
                             '9',                         
                             '&',                         
                             '\r', //CR                     
                             '\t',//TAB                         
                             ',',                         
                             ':',                         
                             '#',                     
                             '-',                         
                             '.',                         
                             '$',                         
                             '/',                         
                             '+',                         
                             '%',                         
                             '*',
                             '=',                         
                             '^',
                             PunctLatch,
                             ' ', // space
                             LowerLatch,
                             AlphaLatch,
                             PunctShift,
            };

            for (int i = 0; i < 30; i++)
            {
                if (mixed[i] == c) return i;
            }

            return -1;
        }


        /// <summary>
        /// Punctuation submode values by position; the last slot holds AlphaLatch at 29, the same
        /// code as PunctToAlphaLatch. CR, TAB, comma, colon and several other characters also
        /// appear in the mixed table, and the lookup order in EncodeText decides which table is
        /// used.
        /// </summary>
        private int GetAsciiPunctuation(int c)
        {
            var punct = new int[] {
                               ';',
                               '<',
                               '>',  
                               '@',  
                               '[',
                               '\\',
                              ']',
                               '_',
                               '`',
                               '~',                   
                               '!',                   
                               '\r',//CR                   
                               '\t',//TAB                       
                               ',',                         
                               ':',                         
                               '\n',//LF                        
                               '-',                         
                               '.',                         
                               '$',                         
                               '/',                         
                               '\"',                       
                               '|',                          
                               '*',                         
                               '(',                         
                               ')',                         
                               '?',                         
                               '{',                         
                               '}',                         
                               '\'',
                               AlphaLatch,
                                 };

            for (int i = 0; i < 30; i++)
            {
                if (punct[i] == c) return i;
            }

            return -1;
        }
        #endregion



        /// <summary>
        /// Packs each full group of six bytes into a 48-bit number and writes it as five base-900
        /// digits, most significant first. Bytes left after the last full group are written one
        /// codeword each, holding their byte values. Example: 0, 0, 0, 0, 3, 232 is 1000, which
        /// gives 0, 0, 0, 1, 100.
        /// </summary>
        private List<int> EncodeBytes(BarcodeData inarray, int p, int numbytes)
        {
            var outarray = new List<int>();
            int n = 0;
            for (int i = p; i + 6 <= p + numbytes; i += 6)
            {
                // The multipliers are 256 to the powers 5 down to 0, so the first byte is the most
                // significant.
                ulong value = ((ulong)inarray.TheInts[i] * 1099511627776UL +
                                (ulong)inarray.TheInts[i + 1] * 4294967296UL +
                                (ulong)inarray.TheInts[i + 2] * 16777216UL +
                                (ulong)inarray.TheInts[i + 3] * 65536UL +
                                (ulong)inarray.TheInts[i + 4] * 256UL +
                                (ulong)inarray.TheInts[i + 5]);

                n += 6;

                var group = new List<int>();
                // Five digits are produced for every group; 900^5 exceeds 2^48, so a six-byte
                // value fits.
                do
                {
                    ulong bigmodulus = value % 900;
                    value /= 900;
                    group.Add(Convert.ToInt32(bigmodulus));
                } while (group.Count < 5);

                group.Reverse();
                outarray.AddRange(group);
            }

            while (n < numbytes)
            {
                outarray.Add(inarray.TheInts[p + n]);
                n++;
            }

            return outarray;
        }

        #endregion

        #region NonPublicSection_Predicates

        /// <summary>
        /// Printable ASCII 32–126 plus tab, line feed and carriage return count as text-mode
        /// characters; digits are included.
        /// </summary>
        private bool IsTextMode(int v)
        {
            switch (v)
            {
                case int n when v >= 32 && v <= 126:
                    return true;
                case 9:
                case 10:
                case 13:
                    return true;
                default:
                    return false;
            }
        }

        private bool IsNumber(int i)
        {
            return (i >= '0' && i <= '9');
        }

        private bool IsByte(int i)
        {
            return (i >= 0 && i <= 255);
        }
        #endregion

        #region NonPublicSection_RenderingFunctions
        /// <summary>
        /// Packs the dot grid into characters two columns and two rows at a time. Each block forms
        /// a 4-bit value (top-left 8, top-right 4, bottom-left 2, bottom-right 1) that indexes the
        /// 16-character string. Cells beyond an odd width or height count as light. Example: a
        /// block whose two top dots and bottom-right dot are dark is 13 and selects the fourteenth
        /// character.
        /// </summary>
        private string EncodeIntoFontFourBit(BitArray tempdots, int xdim, int ydim)
        {
            var formulatxt = new StringBuilder();

            for (int t = 0; t < ydim; t += 2)
            {
                for (int s = 0; s < xdim; s += 2)
                {
                    var v = new BitVector32()
                    {
                        [8] = tempdots[t * xdim + s],
                        [4] = s + 1 < xdim ? tempdots[t * xdim + s + 1] : false,
                        [2] = t + 1 < ydim ? tempdots[(t + 1) * xdim + s] : false,
                        [1] = t + 1 < ydim && s + 1 < xdim ? tempdots[(t + 1) * xdim + s + 1] : false,
                    };
                    formulatxt.Append("!\"#$%&'()*+,-./0"[v.Data]);
                    // s + 2 >= xdim marks the last block of a line, and t + 2 < ydim leaves out
                    // the terminator after the final line.
                    if (s + 2 >= xdim && t + 2 < ydim) 
                        formulatxt.Append(LineTerminator);
                }
            }

            return formulatxt.ToString();
        }

        #endregion


        #region NonPublic_RenderingHelpers
        /// <summary>
        /// Accepts values 0–255, a reader programming marker only at index 0, and an ECI marker
        /// whose next value is skipped without a range check; anything else sets an error and
        /// fails. An empty list is rejected.
        /// </summary>
        public bool CheckValid()
        {
            if (_data.TheInts.Count == 0) return false;

            for (int i = 0; i < _data.TheInts.Count; i++)
            {
                var chval = _data.TheInts[i];
                if (chval >= 0 && chval <= 255) continue;

                if (chval == BarcodeData.ReaderProgrammingMarker)      // reader initialisation
                {
                    if (i != 0)
                    {
                        Error = new ErrorInfo()
                        {
                            ErrorNumber = 21,
                            ErrorDescription = "UTF-8 must be in the first position of the message"
                        };
                        return false;
                    }
                }

                else if (chval == BarcodeData.EciMarker && _data.TheInts.Count > i)
                {
                    i++;
                    continue;
                }

                else
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 2,
                        ErrorDescription = "Invalid char passed as input data. not in the range of 0-255" + chval,
                    };
                    return false; // not an ascii 0-255
                }
            }
            return true;
        }    
        
        /// <summary>
        /// Compact width is 17 start + 17 left indicator + 17 per data column + 1 stop dot. The
        /// full width adds a 17-dot right indicator and uses an 18-dot stop instead of 1. Example:
        /// 2 columns are 69 dots compact and 103 full.
        /// </summary>
        private int CountSymbolWidthInDots(int datacolumns, bool isCompact)
        {
            if (isCompact)
                return 17 + (datacolumns + 1) * 17 + 1;
            else
                return 17 + (datacolumns + 2) * 17 + 18;
        }

        // returns zero-th column as left indicator, last column as right column
        private BitArray EncodeIntoDotArray(List<int> wordinputarray, List<int> codewordsforerrcorr, int numdatacolumns, int errcorrlevel, bool compact)
        {
            // figure out how wide each row will be in "dots".  This number must include line start pattern, line stop pattern, 
            // left and right indicator areas.  It also needs to include the extra left row pattern and extra right row pattern
            int symbolwidthindots = CountSymbolWidthInDots(numdatacolumns, compact);

            // Each dot row is symbolwidthindots wide and each symbol row repeats RowHeight times,
            // so the grid holds rowheight × rows × width bits.
            int totalwords = wordinputarray.Count + codewordsforerrcorr.Count;
            int totalrows = totalwords / numdatacolumns;
            int rowheight = RowHeight;
            var array = new BitArray(rowheight * totalrows * symbolwidthindots, false);

            // The first pass draws the fixed columns of every row. These are the start pattern at
            // dot 0 and the left indicator at 17. The right edge gets either a single stop bar or
            // a right indicator followed by the 18-dot final pattern.
            for (int i = 0; i < totalrows; i++)
            {
                // first add a start pattern to the codewords
                InsertAPattern(130728, rowheight, 17, 0, i, symbolwidthindots, ref array);

                // second, add a left row indicator
                int leftrowind = GetLeftRowInd(i, totalrows, numdatacolumns, errcorrlevel);
                // Patterns.ClusterNumbers maps a value to a bar pattern through one of three
                // tables chosen by row modulo 3.
                int symbolnumber = Patterns.ClusterNumbers[i % 3][leftrowind];
                InsertAPattern(symbolnumber, rowheight, 17, 17, i, symbolwidthindots, ref array);

                if (compact)
                {
                    // add a single-module stop bar if this is a compact symbol
                    InsertAPattern(1, rowheight, 1, symbolwidthindots - 1, i, symbolwidthindots, ref array);
                }
                else
                {
                    // third, add a right row indicator if not compact symbol
                    int rightrowind = GetRightRowInd(i, totalrows, numdatacolumns, errcorrlevel);
                    int symbolnumber1 = Patterns.ClusterNumbers[i % 3][rightrowind];
                    InsertAPattern(symbolnumber1, rowheight, 17, symbolwidthindots - 17 - 18, i, symbolwidthindots, ref array);

                    // add final pattern
                    InsertAPattern(260649, rowheight, 18, symbolwidthindots - 18, i, symbolwidthindots, ref array);
                }

            }

            // now copy the strng of codewords into the dot array   
            wordinputarray.AddRange(codewordsforerrcorr);
            // The error words were just appended to the caller's list. Codewords now fill the data
            // columns left to right and row by row, starting at dot 34, right after the start
            // pattern and left indicator.
            int codeword = 0;
            for (int i = 0; i < totalrows; i++)      // loop for the rows
            {
                int startpos = 34;
                for (int j = 0; j < numdatacolumns; j++)   // loop for the columns
                {
                    int pos = startpos + j * 17;

                    int symbolnumber = Patterns.ClusterNumbers[i % 3][wordinputarray[codeword]];
                    InsertAPattern(symbolnumber, rowheight, 17, pos, i, symbolwidthindots, ref array);
                    ++codeword;
                }
            }

            return array;
        }

        /// <summary>
        /// The value is 30 × (row / 3) plus one term chosen by row modulo 3: (rows - 1) / 3 for 0,
        /// level × 3 + (rows - 1) % 3 for 1, and columns - 1 for 2. Example: row 4 of 12 rows at
        /// level 2 is 30 + 6 + 2 = 38.
        /// </summary>
        private int GetLeftRowInd(int rowid, int totalrows, int numdatacolumns, int errorCorrLevel)
        {
            int rowinfo = 0;
            switch (rowid % 3)
            {
                case 0:
                    rowinfo = 30 * (rowid / 3) + (totalrows - 1) / 3;
                    break;
                case 1:
                    rowinfo = 30 * (rowid / 3) + errorCorrLevel * 3 + (totalrows - 1) % 3;
                    break;
                case 2:
                    rowinfo = 30 * (rowid / 3) + (numdatacolumns - 1);
                    break;
            }

            return rowinfo < 0 ? 929 - rowinfo : rowinfo;
        }

        /// <summary>
        /// Uses the same terms as the left indicator, rotated: columns - 1 when row % 3 is 0, the
        /// row-count term on 1 and the level term on 2.
        /// </summary>
        private int GetRightRowInd(int rowid, int totalrows, int numdatacolumns, int errorCorrLevel)
        {
            // create a right row indicator           
            int rowinfo = 0;
            switch (rowid % 3)
            {
                case 0:
                    rowinfo = 30 * (rowid / 3) + (numdatacolumns - 1);
                    break;
                case 1:
                    rowinfo = 30 * (rowid / 3) + (totalrows - 1) / 3;
                    break;
                case 2:
                    rowinfo = 30 * (rowid / 3) + errorCorrLevel * 3 + (totalrows - 1) % 3;
                    break;
            }

            return rowinfo < 0 ? 929 - rowinfo : rowinfo;
        }


        /// <summary>
        /// Writes the low symbolmodulewidth bits of symbolnumber into one symbol row, the highest
        /// of those bits leftmost, and repeats each column for every dot row of that symbol row. A
        /// BitArray built from an int holds bit 0 at index 0, so column q reads bit width - q - 1.
        /// Example: symbolnumber 1 with width 1 draws one dark column.
        /// </summary>
        private static void InsertAPattern(int symbolnumber, int rowheight, int symbolmodulewidth, int xpos, int ypos, int symbolwidthindots, ref BitArray array)
        {
            var bits = new BitArray(new int[] { symbolnumber });
            for (int q = 0; q < symbolmodulewidth; q++)
            {
                for (int r = 0; r < rowheight; r++)
                {
                    // Dot row r of symbol row ypos is ypos × rowheight + r, and the row-major
                    // index adds the column offset xpos + q.
                    int index = (r + ypos * rowheight) * symbolwidthindots + q + xpos;
                    array[index] = bits[symbolmodulewidth - q - 1];
                }
            }
        }
        #endregion


    }
}
