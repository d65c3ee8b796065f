/*
 * Turns a sequence of integer input tokens into Data Matrix data codewords and writes them into a
 * byte array that the caller supplies. It uses either one fixed encodation scheme or, in Auto
 * mode, the segment list that DataMatrixAutoEncoder produces. Encode first writes any reader
 * programming, macro or structured append header at the front of the array, then hands the rest to
 * the ASCII, C40/Text, X12, EDIFACT or Base256 routine. Those routines share
 * HowManyDataCodewordsUsedUp as the write cursor and DataTokensConsumed as the token cursor; each
 * continues from the codeword cursor and leaves it just past what it wrote, so segments must be
 * encoded in order. C40/Text, X12 and EDIFACT track the remaining capacity and step up to a larger
 * symbol when the next group does not fit, and the symbol finally chosen is exposed through
 * ActualSymbolDescUsed. Failures return false with a numbered ErrorInfo in Error, except for an
 * unknown segment scheme in Auto mode, which throws.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvteNix.DataMatrix
{
    /// <summary>
    /// The DataMatrixTextEncoder is responsible for converting the provided input
    /// data respectively the <paramref name="data"/> into the respective barcode bytes aka
    /// data codewords. This function handles the construction and filling
    /// of data codewords and the eventual switching to another symbol size.
    /// </summary>
    internal class DataMatrixTextEncoder
    {
        /// <summary>
        /// Position in this table is the Text-mode basic-set value. GetTextModeValueForAscii
        /// searches it for space, digits and lowercase letters and emits the matching index, so
        /// reordering entries changes the encoded output.
        /// </summary>
        private static readonly int[] TextBasicChars = new int[]
        {
            0, 1, 2, 32, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57,
            97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115,
            116, 117, 118, 119, 120, 121, 122
        };

        /// <summary>
        /// Plays the same role as TextBasicChars for C40 mode. GetC40ValueForAscii searches it for
        /// space, digits and uppercase letters, and the index it finds becomes the single C40
        /// value.
        /// </summary>
        private static readonly int[] C40BasicChars = new int[]
        {
            0, 1, 2, 32, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57,
            65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83,
            84, 85, 86, 87, 88, 89, 90
        };

        /// <summary>
        /// Shift 2 set shared by C40 and Text: a match at index p yields the value pair 1, p. Both
        /// lookups search only the first 27 entries, so they never reach the entries after that.
        /// </summary>
        private static readonly int[] Shift2Chars = new int[]
        {
            33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47,
            58, 59, 60, 61, 62, 63, 64, 91, 92, 93, 94, 95, 2005, 2000, 2000, 2006
        };

        /// <summary>
        /// Text-mode Shift 3 set: a match at index p yields 2, p. C40 computes its Shift 3 values
        /// arithmetically instead of using a table.
        /// </summary>
        private static readonly int[] TextShift3Chars = new int[]
        {
            96, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78,
            79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90,
            123, 124, 125, 126, 127
        };

        /// <summary>
        /// X12 value table. EncodeAnsiX12 replaces each input token with its index here, and a
        /// token absent from the table makes the segment fail with error 21.
        /// </summary>
        private static readonly int[] X12Chars = new int[]
        {
            13, 42, 62, 32, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57,
            65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83,
            84, 85, 86, 87, 88, 89, 90
        };

        /// <summary>
        /// Scheme fixed at construction. Encode switches on it once per call, and Auto hands the
        /// per-segment choice to DataMatrixAutoEncoder.
        /// </summary>
        private readonly DataMatrixEncoding _encodingScheme;
        /// <summary>
        /// Count of codewords already written to CodewordsList, and therefore the index of the next
        /// write. Header processing sets it, every segment encoder starts from it, and Encode
        /// returns it through usedBytes.
        /// </summary>
        private int HowManyDataCodewordsUsedUp = 0;
        /// <summary>
        /// Index of the next input token to encode. Headers move it past their own tokens, and
        /// EncodeAuto advances it by each segment's CountOfCharacters.
        /// </summary>
        private int DataTokensConsumed;
        /// <summary>
        /// The caller's encBytes array, written in place. Writes index it directly, so its length
        /// must cover every codeword written, including those needed for an enlarged symbol.
        /// </summary>
        private byte[] CodewordsList;
        /// <summary>
        /// Symbol the caller asked for. The capacity checks in C40/Text, X12 and EDIFACT start from
        /// its DataCodewords, and ASCII and Base256 pass it to the symbol search.
        /// </summary>
        private SymbolDesc TargetSymbolDesc;
        /// <summary>
        /// Each failure replaces this object with a new one, so it only describes the latest error.
        /// </summary>
        public ErrorInfo Error { get; set; } = new ErrorInfo();
        /// <summary>
        /// Set by whichever segment encoder ran last, so in Auto mode it reflects the choice made
        /// for the final segment.
        /// </summary>
        public SymbolDesc ActualSymbolDescUsed { get; private set; }

        public DataMatrixTextEncoder(DataMatrixEncoding encodingScheme)
        {
            _encodingScheme = encodingScheme;
        }
        /// <summary>
        /// Resets both cursors, writes at most one kind of header, then encodes the remaining
        /// tokens with the configured scheme. Combinations are refused in a fixed order: reader
        /// programming with a macro gives error 11, reader programming with structured append gives
        /// error 12, and a macro with structured append gives error 11. The early header and ECI
        /// failures return without assigning usedBytes.
        /// </summary>
        public bool Encode(BarcodeData data, ref byte[] encBytes, ref int usedBytes, SymbolDesc desc)
        {
            // Arrays are reference types, so every write through CodewordsList lands in the
            // caller's encBytes.
            CodewordsList = encBytes;
            // Reset on every call so that a reused encoder starts writing at index 0 and reading
            // at token 0.
            HowManyDataCodewordsUsedUp = 0;
            DataTokensConsumed = 0;
            TargetSymbolDesc = desc;

            bool retVal = false;

            if (data.ContainsReaderProgrammingChar)
            {
                if (data.ContainsMacroChar)
                {
                    Error = new ErrorInfo { ErrorNumber = 11, ErrorDescription = "" };
                    return false;

                }
                if (data.ContainsStructuredAppend)
                {
                    Error = new ErrorInfo { ErrorNumber = 12, ErrorDescription = "" };
                    return false;
                }
                if (ProcessReaderProgrammingChar(data))
                {
                    // The header occupies codeword 0 and replaces token 0, so one codeword and one
                    // token count as used.
                    HowManyDataCodewordsUsedUp = 1;
                    DataTokensConsumed = 1;

                }
                else
                {
                    return false;
                }

            }
            // A macro marker must be token 0. ProcessMacroChar turns it into one header codeword,
            // and encoding then continues from codeword 1 and token 1.
            if (data.ContainsMacroChar)
            {
                if (data.ContainsStructuredAppend)
                {
                    Error = new ErrorInfo { ErrorNumber = 11, ErrorDescription = "" };
                    return false;
                }
                if (ProcessMacroChar(data))
                {
                    HowManyDataCodewordsUsedUp = 1;
                    DataTokensConsumed = 1;
                }
                else
                {
                    return false;
                }
            }

            if (data.ContainsStructuredAppend)
            {
                if (ProcessStructuredAppend(data))
                {
                    // Structured append consumes the marker plus three parameter tokens and writes
                    // four header codewords, so both cursors start at 4.
                    HowManyDataCodewordsUsedUp = 4;
                    DataTokensConsumed = 4;
                }
                else
                {
                    return false;
                }
            }

            // Tokens left after the header, which the fixed-scheme encoders take as their segment
            // length. Example: 10 tokens behind a structured append header leave 6.
            int peekOfCodewordsLength = data.GetLength() - DataTokensConsumed;

            switch (_encodingScheme)
            {
                case DataMatrixEncoding.Auto:
                    // Auto does not use peekOfCodewordsLength, because the auto encoder returns
                    // its own segment lengths.
                    retVal = EncodeAuto(data, DataTokensConsumed);
                    break;
                case DataMatrixEncoding.Ascii:
                    retVal = EncodeAscii(data, DataTokensConsumed, peekOfCodewordsLength);
                    break;
                case DataMatrixEncoding.Base256:
                    // When ECI markers are present, the data is cut into Base256 runs separated by
                    // ECI designators, and the designators are written through the ASCII routine.
                    if (data.ContainsEci)
                    {
                        List<int> indicesOfEciSecondParts = new List<int>();
                        // Starting at -1 makes the first IndexOf search from index 0. The loop
                        // ends when IndexOf reports -1, and that -1 is never added to the list.
                        int indexOf2001 = -1;
                        bool first = true;
                        do
                        {
                            indexOf2001 = data.TheInts.IndexOf(BarcodeData.EciMarker, indexOf2001 + 1);
                            // The sentinel is added only when the first marker lies after the
                            // header tokens; a marker directly at DataTokensConsumed needs no
                            // leading byte run.
                            if (first && indexOf2001 > DataTokensConsumed)
                            {
                                //Mark tokens that are not supposed to be included in eci encoding.
                                indicesOfEciSecondParts.Add(-2);
                            }
                            if (indexOf2001 != -1)
                                indicesOfEciSecondParts.Add(indexOf2001);
                            first = false;
                        } while (indexOf2001 != -1);

                        // Each entry starts a run that ends at the next entry's index or at the
                        // end of the data. Example: 15 tokens with no header and markers at 3 and
                        // 9 give the list -2, 3, 9. The runs are bytes 0 to 2, then ECI at 3 to 4
                        // with bytes 5 to 8, then ECI at 9 to 10 with bytes 11 to 14.
                        for (int k = 0; k < indicesOfEciSecondParts.Count; k++)
                        {
                            int endIndex = k + 1 < indicesOfEciSecondParts.Count ? indicesOfEciSecondParts[k + 1] : data.GetLength();
                            if (indicesOfEciSecondParts[k] == -2)
                            {
                                retVal = EncodeByte(data, DataTokensConsumed, endIndex - DataTokensConsumed, false);
                            }
                            else
                            {
                                // The marker and its ECI value are exactly two tokens, written as
                                // ASCII codeword 241 plus one to three value codewords.
                                EncodeAscii(data, indicesOfEciSecondParts[k], 2);
                                int length = endIndex - (indicesOfEciSecondParts[k] + 2);
                                // Only the run after the last marker may use the end-of-symbol
                                // length form in EncodeByte; the leading sentinel run always
                                // passes false.
                                bool end = k == indicesOfEciSecondParts.Count - 1;
                                if (length > 0)
                                    retVal = EncodeByte(data, indicesOfEciSecondParts[k] + 2, length, end);
                            }
                            if (!retVal)
                            {
                                Error = new ErrorInfo()
                                {
                                    ErrorNumber = 20,
                                    ErrorDescription =
                                        "Error encoding an eci part of the data. Some data may have been destroyed."
                                };
                                return false;
                            }
                        }
                    }
                    else
                    {
                        retVal = EncodeByte(data, DataTokensConsumed, peekOfCodewordsLength, true);
                    }
                    break;
                case DataMatrixEncoding.C40:
                    retVal = EncodeC40OrText(data, DataTokensConsumed, peekOfCodewordsLength, DataMatrixEncoding.C40);
                    break;
                case DataMatrixEncoding.Text:
                    retVal = EncodeC40OrText(data, DataTokensConsumed, peekOfCodewordsLength, DataMatrixEncoding.Text);
                    break;
                case DataMatrixEncoding.X12:
                    retVal = EncodeAnsiX12(data, DataTokensConsumed, peekOfCodewordsLength);
                    break;
                case DataMatrixEncoding.Edifact:
                    retVal = EncodeEdifact(data, DataTokensConsumed, peekOfCodewordsLength, true);

                    break;
            }
            usedBytes = HowManyDataCodewordsUsedUp;
            return retVal;
        }
        /// <summary>
        /// In the provided <paramref name="DataMatrixEncoding">Auto</paramref> encoding, the <see cref="DataMatrixEncoding">encoder</see>
        /// decides for itself, whenever to transit into an another <see cref="DataMatrixEncoding">encoding scheme</see>.
        /// Similarly to e.g. Code128, Qr-Code, PDF417, this is done to make the <see cref="ResultBarcode">Result</see> more compact.
        /// This will result in data partitions being encoded in the respectively most profitable encoding scheme.
        /// To determine this most profitable scheme, this function simulates an "encoding" process and writes to a virtual output tape, which is simply a list
        /// with objects that count how many characters/codewords remaining in the current <see cref="SymbolDesc">symboldescription</see> the current
        /// simulated <see cref="EncWithLength">encoding</see> will fill.
        /// </summary>
        /// <param name="data"> The input data.</param>
        /// <param name="startIndex"> Number of tokens in <paramref name="data"/>, that are not meant to be encoded.</param>
        /// <returns>True, if there was no encoding error, else false</returns>
        private bool EncodeAuto(BarcodeData data, int startIndex)
        {
            // The auto encoder simulates the schemes from startIndex and returns the segments in
            // order. A null list means it failed, and its error number and text are copied into
            // this encoder's Error.
            DataMatrixAutoEncoder autoenc = new DataMatrixAutoEncoder(data, startIndex);
            List<EncWithLength> encodings = autoenc.ProcessData();
            if (encodings == null)
            {
                Error = new ErrorInfo
                {
                    ErrorNumber = autoenc.Error.ErrorNumber,
                    ErrorDescription = autoenc.Error.ErrorDescription
                };
                return false;
            }
            for (int k = 0; k < encodings.Count; k++)
            {
                EncWithLength t = encodings[k];
                // Only EDIFACT and Base256 receive the last-segment flag, since they are the
                // routines whose ending depends on whether more data follows.
                bool end = k == encodings.Count - 1;
                bool success;
                switch (t.Encoding)
                {
                    case DataMatrixEncoding.Ascii:
                        success = EncodeAscii(data, DataTokensConsumed, t.CountOfCharacters);
                        break;
                    case DataMatrixEncoding.C40:
                        success = EncodeC40OrText(data, DataTokensConsumed, t.CountOfCharacters, DataMatrixEncoding.C40);
                        break;
                    case DataMatrixEncoding.Text:
                        success = EncodeC40OrText(data, DataTokensConsumed, t.CountOfCharacters, DataMatrixEncoding.Text);
                        break;
                    case DataMatrixEncoding.X12:
                        success = EncodeAnsiX12(data, DataTokensConsumed, t.CountOfCharacters);
                        break;
                    case DataMatrixEncoding.Edifact:
                        success = EncodeEdifact(data, DataTokensConsumed, t.CountOfCharacters, end);
                        break;
                    case DataMatrixEncoding.Base256:
                        success = EncodeByte(data, DataTokensConsumed, t.CountOfCharacters, end);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(t.Encoding), "This encoding scheme is not known.");
                }

                if (!success)
                {
                    return false;
                }
                // Segments are contiguous, so the token cursor moves by exactly the count just
                // encoded before the next segment starts.
                DataTokensConsumed += t.CountOfCharacters;
            }
            return true;
        }

        /// <summary>
        ///  This function processes a reader programming char at the start of the <paramref name="Data">BarcodeData</paramref>.
        ///  Only token 2003 is supported; it is encoded as codeword 234.
        /// </summary>
        /// <param name="Data">The alphanumeric input data.</param>
        /// <returns>Function returns true, if recognition and processing of the function was as expected, else it returns false</returns>
        private bool ProcessReaderProgrammingChar(BarcodeData Data)
        {
            // Only token 0 is examined; any other value there yields error 13 and writes nothing.
            switch (Data[0])
            {
                case BarcodeData.ReaderProgrammingMarker:
                    // 234 is the Data Matrix reader programming codeword.
                    CodewordsList[0] = 234;
                    return true;
                default:
                    Error = new ErrorInfo { ErrorNumber = 13, ErrorDescription = "Unknown reader programming char." };
                    break;
            }
            return false;
        }

        /// <summary>
        /// For explanation of usage of macro 05 and macro 06, see standard ISO/IEC 16022:2006 Section 5.2.3 on Page 24 
        /// Bytes 236 and 237 are encoded in macro char and therefore needed for header.
        /// Data codeword at index 0 must be 2005 or 2006 (Macro05 and Macro06), else the function returns false.
        /// </summary>
        /// <param name="Data">The alphanumeric input data.</param>
        /// <returns>True, if the macro char was processed, else false.</returns>
        private bool ProcessMacroChar(BarcodeData Data)
        {

            // Token 0 selects header codeword 236 or 237; every other value falls through to error
            // 14.
            switch (Data[0])
            {
                case BarcodeData.Macro05Marker:
                    CodewordsList[0] = 236;
                    return true;
                case BarcodeData.Macro06Marker:
                    CodewordsList[0] = 237;
                    return true;

            }
            Error = new ErrorInfo { ErrorNumber = 14, ErrorDescription = "Macro char only covers [)>RS05;GSto{SE/} and [)>RS06;GSto{SE/} encodings." };
            return false;
        }

        private bool ProcessStructuredAppend(BarcodeData Data)
        {
            // Token 0 must be the marker and at least four tokens must exist, otherwise the call
            // reports error 15.
            if (Data[0] != BarcodeData.StructuredAppendMarker || Data.GetLength() < 4)
            {
                Error = new ErrorInfo { ErrorNumber = 15, ErrorDescription = "Not enough tokens for a complete structured append info token. Expected is something like 2002, 33, 17, 45123" };
                return false;
            }
            if (Data.GetLength() < 4)
            {
                Error = new ErrorInfo { ErrorNumber = 16, ErrorDescription = "'Create structured barcodes' was checked, but not enough data." };
                return false;
            }

            // Tokens 1 to 3 carry M, D and P. The check below accepts M from 1 to 16, D from 2 to
            // 16 and P from 1 to 64516; anything else gives error 16.
            int M = Data[1];
            int D = Data[2];
            int P = Data[3];

            if (!(M >= 1 && M <= 16 &&
                D >= 2 && D <= 16 &&
                P >= 1) || P > 64516)
            {
                Error = new ErrorInfo { ErrorNumber = 16, ErrorDescription = "Structured append row length error: Either the total count \r\nof symbols M or the 0 based consecutive number of the symbol P is given wrong." };
                return false;
            }
            // 233 is the Data Matrix structured append codeword.
            CodewordsList[0] = 233;
            // M - 1 goes into the high four bits and 17 - D into the low four. Example: M = 3 and
            // D = 5 give (2 << 4) | 12 = 44.
            int secondCw = (((M - 1) << 4) | (17 - D));
            CodewordsList[1] = (byte)secondCw;
            // P - 1 is split into two base-254 digits, each raised by 1 so that neither codeword
            // is 0. Example: P = 300 gives 299 / 254 + 1 = 2 and 299 % 254 + 1 = 46. The limit
            // 64516 is 254 squared, the most that two such digits hold.
            CodewordsList[2] = (byte)((P - 1) / 254 + 1);
            CodewordsList[3] = (byte)((P - 1) % 254 + 1);

            return true;
        }
        /// <summary>
        /// Decision tree for encoding the peekOfCodewordsLength ascii characters. If peekOfCodewordsLength == 1 , it encodes either a single
        /// ascii char, digit pair, or extended ( >127) ascii char. For the "Upper Shift" Semantic see:
        /// ISO/IEC 16022:2006(E)  Page 19 "Upper shift shifts the following codeword up by 128.
        /// </summary>
        /// <param name="Data">The alphanumeric input data</param>
        /// <param name="startIndex">The codeword position, encoding shall start at.</param>
        /// <param name="peekOfCodewordsLength"> Number of Chars that shall be encoded in succession in ascii mode.</param>
        /// <returns>True, if all chars could be encoded, else false.</returns>
        private bool EncodeAscii(BarcodeData Data, int startIndex, int peekOfCodewordsLength)
        {
            // Works on a local copy of the write cursor and stores it back only after the whole
            // segment succeeded. An early false return leaves HowManyDataCodewordsUsedUp at its
            // entry value even though some codewords may already be in the array.
            int codewordsUsed = HowManyDataCodewordsUsedUp;
            int adds;
            // The loop bound counts tokens, but one iteration can consume two tokens (a digit pair
            // or an ECI pair) and emit up to four codewords.
            for (int k = startIndex; k < startIndex + peekOfCodewordsLength; k++)
            {
                int current = Data[k];
                if (current == BarcodeData.FunctionChar1)
                {
                    //FNC1 is substituted in ascii mode with byte 232, see standard
                    adds = 232;
                }
                else if (current == BarcodeData.EciMarker)
                {
                    // The ECI value is the token right after the marker, and its range decides
                    // whether one, two or three value codewords follow.
                    CodewordsList[codewordsUsed++] = 241; //241 is eci_indicator 
                    int k1 = Data[k + 1];
                    // Example: ECI value 10 is written as the single codeword 11.
                    if (k1 >= 0 && k1 <= 126)
                    {
                        CodewordsList[codewordsUsed++] = (byte)(k1 + 1);
                    }
                    else if (k1 >= 127 && k1 <= 16382)
                    {
                        // Values from 127 to 16382 use two codewords: a first byte from 128 upward
                        // and a base-254 remainder plus 1. Example: 200 becomes 73 after
                        // subtracting 127, which gives 73 / 254 + 128 = 128 and 73 % 254 + 1 = 74.
                        CodewordsList[codewordsUsed++] = (byte)((k1 - 127) / 254 + 128);
                        CodewordsList[codewordsUsed++] = (byte)((k1 - 127) % 254 + 1);
                    }
                    else if (k1 >= 16383 && k1 <= 999999)
                    {
                        // Values from 16383 use three codewords: a first byte from 192 upward and
                        // two base-254 digits. Example: 20000 becomes 3617, giving 192, then 3617
                        // / 254 % 254 + 1 = 15, then 3617 % 254 + 1 = 62. A value above 999999
                        // writes only the 241.
                        CodewordsList[codewordsUsed++] = (byte)((k1 - 16383) / 64516 + 192);
                        CodewordsList[codewordsUsed++] = (byte)((k1 - 16383) / 254 % 254 + 1);
                        CodewordsList[codewordsUsed++] = (byte)((k1 - 16383) % 254 + 1);


                    }
                    // Skips the value token, so the loop's own increment lands on the token after
                    // the ECI pair.
                    k++;
                    continue;
                }
                else if ((k + 1) < startIndex + peekOfCodewordsLength && (current.IsDigit()) && (Data[k + 1].IsDigit()))
                {
                    // Two adjacent digits inside this segment become one codeword: 130 plus their
                    // two-digit number. Example: the digits 4 and 2 give 40 + 2 + 130 = 172. The
                    // bounds test keeps a pair from reaching into the next segment.
                    int pairValue = (10 * (current - 48)) + (Data[k + 1] - 48) + 130;
                    adds = pairValue;
                    k++;
                }
                else if (current >= 0 && current <= 127)
                {
                    // Plain ASCII is written as value + 1, so 0 becomes 1.
                    adds = current + 1;
                }
                else if (current >= 128 && current <= 255)
                {
                    // Values from 128 to 255 need the upper shift codeword 235 followed by value -
                    // 127. Example: 200 gives 235 and then 73.
                    CodewordsList[codewordsUsed++] = 235;
                    adds = current + 1 - 128;
                }
                else
                {
                    // Header markers are handled as token 0 before any segment encoder runs, so
                    // meeting one here returns one of errors 24 to 26.
                    if (current == BarcodeData.Macro05Marker || current == BarcodeData.Macro06Marker)
                    {
                        Error = new ErrorInfo
                        {
                            ErrorNumber = 24,
                            ErrorDescription = "Macro not supported in ascii constituent of composite code. Symbol nrs. 2005 and 2006 did not make it to the encoder."
                        };
                        return false;
                    }
                    if (current == BarcodeData.StructuredAppendMarker)
                    {
                        Error = new ErrorInfo
                        {
                            ErrorNumber = 25,
                            ErrorDescription = "ECI symbol nr. 2002 did not make it to the encoder."
                        };
                        return false;
                    }
                    if (current == BarcodeData.ReaderProgrammingMarker)
                    {
                        Error = new ErrorInfo
                        {
                            ErrorNumber = 26,
                            ErrorDescription = "READER_PROG_HUFFMAN symbol nr. 2003 did not make it to the encoder."
                        };
                        return false;
                    }
                    // Any other token that none of the branches above handles ends the segment
                    // with error 20.
                    Error = new ErrorInfo
                    {
                        ErrorNumber = 20,
                        ErrorDescription = "Unsupported character : '" + (char)current + "' with Unicode value " + current + "."
                    };
                    return false;



                }

                CodewordsList[codewordsUsed++] = (byte)adds;
            }
            // Records the smallest symbol, searched relative to TargetSymbolDesc, that holds
            // codewordsUsed data codewords.
            ActualSymbolDescUsed = DataMatrix.FindSmallestSymbolForDataCodewords(codewordsUsed, TargetSymbolDesc);

            HowManyDataCodewordsUsedUp = codewordsUsed;
            return true;
        }



        /// <summary>
        /// Encodes the given chars in C40 or Text mode, switching to a larger symbol if the capacity does not suffice.
        /// </summary>
        /// <param name="Data">The alphanumeric input data</param>
        /// <param name="startIndex">The codeword position, encoding shall start at.</param>
        /// <param name="peekOfCodewordsLength"> Number of chars that shall be encoded in succession in C40 mode.</param>
        /// <param name="encoding">Whether C40 or Text encoding (somehow C40 and Text are interchangeable).</param>
        /// <returns>True, if all chars could be encoded, else false.</returns>
        private bool EncodeC40OrText(BarcodeData Data, int startIndex, int peekOfCodewordsLength, DataMatrixEncoding encoding)
        {
            // The latch codeword comes first: 230 for C40 and 239 for Text.
            int codewordsUsed = HowManyDataCodewordsUsedUp;
            if (encoding == DataMatrixEncoding.C40)
            {
                CodewordsList[codewordsUsed++] = 230;
            }
            else if (encoding == DataMatrixEncoding.Text)
                CodewordsList[codewordsUsed++] = 239;

            // Holds the mode values of every token, where one token can contribute one to four
            // values. The packing loop below consumes them three at a time, regardless of where
            // one token ends and the next begins.
            List<int> intermediate = new List<int>();
            // eci holds the segment's last token. The one-value tails below write it directly as
            // an ASCII codeword instead of packing it into a triplet.
            int eci = Data[startIndex + peekOfCodewordsLength - 1];

            for (int k = startIndex; k < startIndex + peekOfCodewordsLength; k++)
            {
                int current = Data[k];
                List<int> tripletMemLocation = null;
                switch (encoding)
                {
                    case DataMatrixEncoding.C40:

                        tripletMemLocation = GetC40ValueForAscii(current);
                        break;
                    case DataMatrixEncoding.Text:
                        tripletMemLocation = GetTextModeValueForAscii(current);
                        break;
                }

                // An unsupported token stops the segment before any triplet is written, although
                // the latch codeword is already in the array.
                if (tripletMemLocation == null)
                {
                    Error = new ErrorInfo
                    {
                        ErrorNumber = 20,
                        ErrorDescription = "Unsupported character '" + (char)current + "' with Unicode value " + current + "."
                    };
                    return false;
                }
                intermediate.AddRange(tripletMemLocation);

            }
            int quantityOfCharsToFollow = intermediate.Count;
            SymbolDesc destinedDescription = TargetSymbolDesc;
            bool codewordOnlyTriplets = false;
            // ptr walks the value list in steps of three. Each case below chooses how to proceed
            // from capacity (the codewords left in the current symbol) and rest (the values still
            // to write).
            for (int ptr = 0; ptr < quantityOfCharsToFollow; ptr += 3)
            {
                int capacity = destinedDescription.DataCodewords - codewordsUsed;
                int rest = quantityOfCharsToFollow - ptr;
                bool tripletFailure;
                if ((capacity >= 3) && (rest >= 3))
                {
                    // Three values pack into 1600*a + 40*b + c + 1, split into a high byte and a
                    // low byte. Example: 14, 15 and 16 give 22400 + 600 + 16 + 1 = 23017, written
                    // as 89 and 233.
                    int value = (1600 * intermediate[ptr + 0]) + (40 * intermediate[ptr + 1]) + (1 * intermediate[ptr + 2]) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(value / 256);
                    CodewordsList[codewordsUsed++] = (byte)(value % 256);
                    // The symbol still has room after this pair, so an unlatch 254 must close the
                    // segment unless a later step writes one.
                    codewordOnlyTriplets = true;
                    tripletFailure = false;
                }
                else if ((capacity >= 3) && (rest == 2))
                {
                    // When two values are left, 0 serves as the third, and the triplet costs the
                    // same two codewords as a full one.
                    int value = (1600 * intermediate[ptr + 0]) + (40 * intermediate[ptr + 1]) + (1 * 0) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(value / 256);
                    CodewordsList[codewordsUsed++] = (byte)(value % 256);
                    codewordOnlyTriplets = true;
                    tripletFailure = false;
                }
                else if ((capacity >= 3) && (rest == 1))
                {
                    // Here the previous triplet was 1, 30, s: the upper-shift prefix and the shift
                    // value of an extended last token whose final value is the one left over. That
                    // triplet's two codewords are taken back and replaced by unlatch 254, upper
                    // shift 235 and the last token minus 127. Example: a last token of 200 ends as
                    // 254, 235, 73.
                    if (ptr >= 3 && intermediate[ptr - 3] == 1 && intermediate[ptr - 2] == 30 && (intermediate[ptr - 1] == 0 || intermediate[ptr - 1] == 1 || intermediate[ptr - 1] == 2))
                    {
                        codewordsUsed -= 2;
                        CodewordsList[codewordsUsed++] = (byte)254;
                        CodewordsList[codewordsUsed++] = (byte)235;
                        CodewordsList[codewordsUsed++] = (byte)(eci + 1 - 128);
                    }
                    else
                    {
                        // Otherwise the code unlatches and writes the last token in ASCII, adding
                        // upper shift 235 when the token is above 127. eci % 128 + 1 keeps its low
                        // seven bits plus one.
                        CodewordsList[codewordsUsed++] = (byte)254;
                        if (eci > 127)
                            CodewordsList[codewordsUsed++] = (byte)235;
                        CodewordsList[codewordsUsed++] = (byte)(eci % 128 + 1);


                    }
                    // The segment has just ended with its own 254, so no extra unlatch is added
                    // after the loop.
                    codewordOnlyTriplets = false;
                    tripletFailure = false;
                }
                else if ((capacity == 2) && (rest == 3))
                {
                    // With two codewords left and three values, the triplet fills the symbol, so
                    // no unlatch follows.
                    int value = (1600 * intermediate[ptr + 0]) + (40 * intermediate[ptr + 1]) + (1 * intermediate[ptr + 2]) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(value / 256);
                    CodewordsList[codewordsUsed++] = (byte)(value % 256);
                    codewordOnlyTriplets = false;
                    tripletFailure = false;
                }
                else if ((capacity == 2) && (rest == 2))
                {
                    // Two values padded with 0 exactly fill the last two codewords, so no unlatch
                    // follows.
                    int value = (1600 * intermediate[ptr + 0]) + (40 * intermediate[ptr + 1]) + (1 * 0) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(value / 256);
                    CodewordsList[codewordsUsed++] = (byte)(value % 256);
                    codewordOnlyTriplets = false;
                    tripletFailure = false;


                }
                else if ((capacity == 2) && (rest == 1))
                {
                    // With one value and two codewords left, the code writes an unlatch plus one
                    // ASCII codeword, which works only for a last token up to 127; otherwise the
                    // symbol grows.
                    if (eci >= 0 && eci <= 127)
                    {
                        CodewordsList[codewordsUsed++] = 254;
                        CodewordsList[codewordsUsed++] = (byte)(eci + 1);
                        tripletFailure = false;
                    }
                    else
                        tripletFailure = true;

                    codewordOnlyTriplets = false;
                }
                else if ((capacity == 1) && (rest == 1))
                {
                    // With a single codeword left, the last token is written in ASCII with no
                    // unlatch before it, which fills the symbol.
                    if (eci >= 0 && eci <= 127)
                    {
                        CodewordsList[codewordsUsed++] = (byte)(eci + 1);
                        tripletFailure = false;
                    }
                    else
                        tripletFailure = true;

                    codewordOnlyTriplets = false;
                }
                else
                    tripletFailure = true;

                if (tripletFailure)
                {

                    /*If there is not enough space left in the data matrix symbol, but still data to encode, switch to the smallest larger symbol that fits
                     */
                    destinedDescription = DataMatrix.FindSmallestSymbolForDataCodewords(Math.Max(destinedDescription.DataCodewords + 1, codewordsUsed + rest), destinedDescription.IsSquare());
                    if (destinedDescription == null)
                    {
                        Error = new ErrorInfo { ErrorNumber = 30, ErrorDescription = "Out of symbol capacity. Encoding cannot continue." };
                        return false;
                    }
                    // Undoes the loop's step so the same values are retried against the larger
                    // symbol. The search asks for at least one more codeword than the current
                    // symbol and at least codewordsUsed + rest, and it keeps the current square or
                    // rectangular shape. If no symbol matches, the segment fails with error 30.
                    ptr -= 3;


                }



            }
            // The possibly enlarged symbol becomes the result, while TargetSymbolDesc itself stays
            // unchanged for later segments.
            ActualSymbolDescUsed = destinedDescription;

            // A final 254 is added only when the last step was a triplet with room left after it.
            if (codewordOnlyTriplets)
                CodewordsList[codewordsUsed++] = 254;

            HowManyDataCodewordsUsedUp = codewordsUsed;
            return true;
        }


        /// <summary>
        /// C40 and Text mode represent each char by a triplet, i.e. maximum 3 characters in their extended form, which
        /// is given in the standard ISO/IEC 16022:2006 in Table 28.
        /// </summary>
        /// <param name="i">Char, for which triplet code shall be retrieved.</param>
        /// <returns>The Text mode values of the char, or null if the char is not known in Text mode.</returns>
        public static List<int> GetTextModeValueForAscii(int i)
        {
            // Returns one value for the basic set and two for the shifted sets. For extended
            // tokens it returns the prefix 1, 30 followed by the base token's values, and null
            // means the token has no Text representation.
            List<int> triplet = new List<int>(2);
            // Tokens that IsExtAscii accepts become the upper-shift pair 1, 30 followed by the
            // values for token - 128.
            if (i.IsExtAscii())
            {
                triplet.Add(1);
                triplet.Add(30);
                List<int> a = GetTextModeValueForAscii(i - 128);
                triplet.AddRange(a);
                return triplet;
            }
            // FNC1 becomes the Shift 2 value 27.
            if (i == BarcodeData.FunctionChar1)
            {
                triplet.Add(1);
                triplet.Add(27);
                return triplet;
            }


            // Space, digits and lowercase letters map to their index in TextBasicChars.
            if (i == 32 || i.IsDigit() || i.IsLowerCaseLetter())
            {
                for (int p0 = 0; p0 <= 39; p0++)
                {
                    if (TextBasicChars[p0] == i)
                    {
                        triplet.Add(p0);
                        return triplet;
                    }
                }
                return triplet;
            }
            // Control values 0 to 31 use Shift 1 followed by the value itself.
            if (i >= 0 && i <= 31)
            {
                triplet.Add(0);
                triplet.Add(i);
                return triplet;
            }
            // The punctuation ranges map to Shift 2 plus their index in Shift2Chars. Example: 33
            // is at index 0, giving 1, 0.
            if (i <= 47 && i >= 33 || i <= 64 && i >= 58 || i <= 95 && i >= 91)
            {
                for (int p1 = 0; p1 < 27; p1++)
                {
                    if (Shift2Chars[p1] == i)
                    {
                        triplet.Add(1);
                        triplet.Add(p1);
                        return triplet;
                    }
                }
                return triplet;
            }
            // The remaining printable values use Shift 3 plus their TextShift3Chars index.
            // Example: 96 is at index 0, giving 2, 0.
            if (i == 96 || i.IsUpperCaseLetter() || i >= 123 && i <= 127)
            {
                for (int p2 = 0; p2 < TextShift3Chars.Length; p2++)
                {
                    if (i == TextShift3Chars[p2])
                    {
                        triplet.Add(2);
                        triplet.Add(p2);
                        return triplet;
                    }
                }
                return triplet;
            }
            // char not known in text mode
            return null;
        }

        /// <summary>
        /// In C40 mode, it's possible to encode all 128 ascii chars.
        /// </summary>
        /// <param name="i"> The Unicode value of an ascii character. </param>
        /// <returns>The C40 values of the char, or null if the char is not known in C40 mode.</returns>

        public static List<int> GetC40ValueForAscii(int i)
        {
            // Follows the same steps as GetTextModeValueForAscii, but uses C40BasicChars as the
            // basic set and computes Shift 3 values arithmetically.
            List<int> triplet = new List<int>(2);
            if (i.IsExtAscii())
            {
                triplet.Add(1);
                triplet.Add(30);
                List<int> a = GetC40ValueForAscii(i - 128);
                triplet.AddRange(a);
                return triplet;
            }
            if (i == BarcodeData.FunctionChar1)
            {
                triplet.Add(1);
                triplet.Add(27);
                return triplet;
            }

            // Space, digits and uppercase letters map to their index in C40BasicChars.
            if (i == 32 || i.IsDigit() || i.IsUpperCaseLetter())
            {
                for (int p0 = 0; p0 <= 39; p0++)
                {
                    if (C40BasicChars[p0] == i)
                    {
                        triplet.Add(p0);
                        return triplet;
                    }
                }

                return triplet;
            }
            if (i >= 0 && i <= 31)
            {
                triplet.Add(0);
                triplet.Add(i);
                return triplet;
            }
            // The range 33 to 64 (digits are already handled above) and the range 91 to 95 map to
            // Shift 2 plus their Shift2Chars index.
            if (i <= 64 && i >= 33 || i <= 95 && i >= 91)
            {
                for (int p1 = 0; p1 < 27; p1++)
                {
                    if (Shift2Chars[p1] == i)
                    {
                        triplet.Add(1);
                        triplet.Add(p1);
                        return triplet;
                    }
                }

                return triplet;
            }
            // Values from 96 to 127 use Shift 3 with i - 96. Example: 97 gives 2, 1.
            if (i <= 127 && i >= 96)
            {
                triplet.Add(2);
                triplet.Add(i - 96);
                return triplet;
            }
            // Any token not matched above has no C40 value.
            return null;
        }
        /// <summary>
        /// Encodes a segment in X12: it writes latch 238, replaces each token by its X12Chars index
        /// and packs three values into two codewords. Capacity checks grow the symbol when needed,
        /// and one or two leftover values are written as ASCII.
        /// </summary>
        private bool EncodeAnsiX12(BarcodeData Data, int startIndex, int peekOfCodewordsLength)
        {
            int codewordsUsed = HowManyDataCodewordsUsedUp;
            CodewordsList[codewordsUsed++] = 238;
            // Sized by the segment length; dataPtr counts how many values have been stored.
            int[] IntermediateBytesPtr = new int[peekOfCodewordsLength];
            int dataPtr = 0;
            // ecivalue and lastData are the segment's last two tokens, used when a short tail is
            // written as ASCII codewords. ecivalue stays -1 when the whole input has only one
            // token.
            int ecivalue = -1;
            if (Data.GetLength() > 1)
                ecivalue = Data[startIndex + peekOfCodewordsLength - 2];
            int lastData = Data[startIndex + peekOfCodewordsLength - 1];

            for (int k = startIndex; k < startIndex + peekOfCodewordsLength; k++)
            {
                int current = Data[k];
                bool valueFound = false;
                for (int p0 = 0; p0 < X12Chars.Length; p0++)
                {
                    if (X12Chars[p0] == current)
                    {
                        IntermediateBytesPtr[dataPtr++] = p0;
                        valueFound = true;
                        break;
                    }
                }
                // An unknown token returns error 21 after the latch codeword has already been
                // written.
                if (!valueFound)
                {
                    Error = new ErrorInfo
                    {
                        ErrorNumber = 21,
                        ErrorDescription = "Input char '" + (char)current + "' with value " + current + " cannot be encoded in ANSI X 12."
                    };
                    return false;
                }
            }
            SymbolDesc destinedDescription = TargetSymbolDesc;
            bool tripletLossSuspect = false;
            for (int ptr = 0; ptr < dataPtr; ptr += 3)
            {
                int capacity = destinedDescription.DataCodewords - codewordsUsed;
                int rest = dataPtr - ptr;

                // Uses the same triplet formula as C40: 1600*a + 40*b + c + 1, split into the high
                // byte and then the low byte.
                if ((capacity >= 3) && (rest >= 3))
                {
                    int tripletVal = (1600 * IntermediateBytesPtr[ptr + 0]) + (40 * IntermediateBytesPtr[ptr + 1]) + (1 * IntermediateBytesPtr[ptr + 2]) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(tripletVal / 256);
                    CodewordsList[codewordsUsed++] = (byte)(tripletVal % 256);
                    // Room remains after this pair, so an unlatch is owed unless a later step
                    // writes one.
                    tripletLossSuspect = true;
                    continue;
                }
                // Two values left: the code unlatches, then writes both tokens as ASCII codewords
                // (value + 1), three codewords in all.
                if ((capacity >= 3) && (rest == 2))
                {
                    CodewordsList[codewordsUsed++] = 254;
                    CodewordsList[codewordsUsed++] = (byte)(ecivalue + 1);
                    CodewordsList[codewordsUsed++] = (byte)(lastData + 1);
                    tripletLossSuspect = false;
                    continue;

                }
                // One value left: the code unlatches and writes one ASCII codeword.
                if ((capacity >= 3) && (rest == 1))
                {
                    CodewordsList[codewordsUsed++] = 254;
                    CodewordsList[codewordsUsed++] = (byte)(lastData + 1);
                    tripletLossSuspect = false;
                    continue;
                }
                // The triplet exactly fills the symbol, so no unlatch follows.
                if ((capacity == 2) && (rest == 3))
                {
                    int tripletVal = (1600 * IntermediateBytesPtr[ptr + 0]) + (40 * IntermediateBytesPtr[ptr + 1]) + (1 * IntermediateBytesPtr[ptr + 2]) + 1;
                    CodewordsList[codewordsUsed++] = (byte)(tripletVal / 256);
                    CodewordsList[codewordsUsed++] = (byte)(tripletVal % 256);
                    tripletLossSuspect = false;
                    continue;
                }
                // With two codewords left, the code writes an unlatch and, for a token up to 127,
                // one ASCII codeword.
                if ((capacity == 2) && (rest == 1))
                {
                    CodewordsList[codewordsUsed++] = 254;

                    if (lastData >= 0 && lastData <= 127)
                    {
                        CodewordsList[codewordsUsed++] = (byte)(lastData + 1);

                    }

                    tripletLossSuspect = false;
                    continue;
                }
                // With one codeword left, the token goes in as ASCII with no unlatch before it.
                if ((capacity == 1) && (rest == 1))
                {
                    if (lastData >= 0 && lastData <= 127)
                    {
                        CodewordsList[codewordsUsed++] = (byte)(lastData + 1);
                    }

                    tripletLossSuspect = false;
                    continue;
                }
                /*If there is not enough space left in the data matrix symbol, but still data to encode, switch to the smallest larger symbol that fits
                     */
                destinedDescription = DataMatrix.FindSmallestSymbolForDataCodewords(Math.Max(destinedDescription.DataCodewords + 1, codewordsUsed + rest), destinedDescription.IsSquare());
                if (destinedDescription == null)
                {
                    Error = new ErrorInfo { ErrorNumber = 30, ErrorDescription = "Out of symbol capacity. Encoding cannot continue." };
                    return false;
                }
                // Retries the same three values against the larger symbol found just above. Any
                // capacity and rest combination not matched earlier, including two values with two
                // codewords left, reaches this path.
                ptr -= 3;


            }
            ActualSymbolDescUsed = destinedDescription;

            // A closing 254 follows only when the last step written was a full triplet with room
            // after it.
            if (tripletLossSuspect)
                CodewordsList[codewordsUsed++] = 254;
            HowManyDataCodewordsUsedUp = codewordsUsed;

            return true;
        }
        /// <summary>
        /// This function is called every time the encoding must be switched to base256 mode.
        /// </summary>
        /// <param name="Data">The alphanumeric input data</param>
        /// <param name="startIndex">The codeword position, encoding shall start at.</param>
        /// <param name="length"> Number of Chars that shall be encoded in succession in Byte mode.</param>
        /// <param name="end">Whether this is the last segment of the data.</param>
        /// <returns>True, if all chars could be encoded, else false.</returns>
        private bool EncodeByte(BarcodeData Data, int startIndex, int length, bool end)
        {
            // Base256 writes directly through HowManyDataCodewordsUsedUp and increments it once
            // per codeword, so each pre-increment gives the 1-based position that the randomizer
            // needs.
            int codewordsUsed = HowManyDataCodewordsUsedUp;
            // Latch 231 is written without randomizing.
            CodewordsList[codewordsUsed++] = 231;
            HowManyDataCodewordsUsedUp++;
            // Sizes the symbol for the codewords so far (the latch included), one length codeword
            // and the data bytes.
            ActualSymbolDescUsed = DataMatrix.FindSmallestSymbolForDataCodewords(codewordsUsed + 1 + length, TargetSymbolDesc);
            if (ActualSymbolDescUsed == null)
            {
                Error = new ErrorInfo { ErrorNumber = 30, ErrorDescription = "Out of symbol capacity. Encoding cannot continue." };
                return false;
            }

            // When this is the last segment and the data exactly fills the chosen symbol, the
            // length field is 0, meaning the field runs to the end of the symbol.
            if (end && ActualSymbolDescUsed.DataCodewords == codewordsUsed + 1 + length)
            {
                CodewordsList[codewordsUsed++] = State255Randomize(0, ++HowManyDataCodewordsUsedUp);
            }
            else if (length < 250)
            {
                // Lengths below 250 fit in one length codeword.
                CodewordsList[codewordsUsed++] = State255Randomize(length, ++HowManyDataCodewordsUsedUp);
            }
            else
            {
                // Longer runs use two length codewords: length / 250 + 249 and length % 250.
                // Example: 300 gives 250 and 50.
                CodewordsList[codewordsUsed++] = State255Randomize(length / 250 + 249, ++HowManyDataCodewordsUsedUp);
                CodewordsList[codewordsUsed++] = State255Randomize(length % 250, ++HowManyDataCodewordsUsedUp);
            }
            int upper = length;
            // Each byte is randomized with its own position. A token outside 0 to 255 stops with
            // error 22, and the bytes already written stay in the array.
            for (int k = 0; k < upper; k++)
            {
                int current = Data[k + startIndex];


                if (current > 255 || current < 0)
                {
                    Error = new ErrorInfo { ErrorNumber = 22, ErrorDescription = "Input char '" + (char)current + "' with value " + current + " cannot be encoded in byte mode." };
                    return false;
                }
                else
                    CodewordsList[codewordsUsed++] = State255Randomize(current, ++HowManyDataCodewordsUsedUp);
            }
            return true;

        }

        /// <summary>
        /// Adds 149 * position % 255 + 1 to the value and wraps results above 255 by subtracting
        /// 256. Example: value 10 at position 2 gets 298 % 255 + 1 = 44 added, giving 54.
        /// </summary>
        private static byte State255Randomize(int value, int position)
        {
            int pseudoRandIndex = 149 * position % 255 + 1;
            int randomized = value + pseudoRandIndex;
            if (randomized <= 255)
                return (byte)randomized;
            else
                return (byte)(randomized - 256);
        }



        /// <summary>
        /// Returns the 6-bit EDIFACT value: 64 to 94 drop by 64 and 32 to 63 stay as they are, so
        /// 65 gives 1. Anything else yields null.
        /// </summary>
        private static int? GetEdifactChar(int current)
        {

            if (current <= 94 && current >= 64)
            {
                return current - 64;
            }
            if (current >= 32 && current <= 63)
                return current;
            return null;


        }
        /// <summary>
        /// Encodes a segment in EDIFACT: latch 240, then four 6-bit values per three codewords,
        /// with shorter groups padded by the value 31. The symbol grows when space runs out, and
        /// end decides whether the closing unlatch may be left out.
        /// </summary>
        private bool EncodeEdifact(BarcodeData Data, int startIndex, int peekOfCodewordsLength, bool end)
        {
            int codewordsUsed = HowManyDataCodewordsUsedUp;
            CodewordsList[codewordsUsed++] = 240;
            // All values are collected first, so an invalid token returns error 23 before any
            // group is written, although the latch already is.
            int[] edifactValues = new int[peekOfCodewordsLength];
            int HowManyEdifactCharsToFollow = 0;
            // ecivalue and lastData are the segment's last two tokens, written as ASCII when only
            // two codewords remain.
            int ecivalue = -1;
            if (Data.GetLength() > 1)
                ecivalue = Data[startIndex + peekOfCodewordsLength - 2];
            int lastData = Data[startIndex + peekOfCodewordsLength - 1];

            for (int k = startIndex; k < startIndex + peekOfCodewordsLength; k++)
            {
                int current = Data[k];
                int? r = GetEdifactChar(current);
                if (!r.HasValue)
                {
                    Error = new ErrorInfo
                    {
                        ErrorNumber = 23,
                        ErrorDescription =
                            "Input char '" + (char)current + "' with value " + current + " cannot be encoded in Edifact."
                    };
                    return false;
                }
                edifactValues[HowManyEdifactCharsToFollow++] = r.Value;
            }

            SymbolDesc destinedDescription = TargetSymbolDesc;
            for (int k = 0; k < HowManyEdifactCharsToFollow; k += 4)
            {
                int capacity = destinedDescription.DataCodewords - codewordsUsed;
                int rest = HowManyEdifactCharsToFollow - k;
                // A full group of four values needs three codewords.
                if (capacity >= 3 && rest >= 4)
                {
                    // Four 6-bit values form a 24-bit word, read out high byte first. Example: 1,
                    // 2, 3 and 4 give 270532, written as 4, 32 and 196.
                    int w = (edifactValues[k + 0] << 18) + (edifactValues[k + 1] << 12) + (edifactValues[k + 2] << 6) + edifactValues[k + 3];
                    int first = (w & 0x00FF0000) >> 16;
                    int second = (w & 0x0000FF00) >> 8;
                    int third = (w & 0x000000FF);
                    CodewordsList[codewordsUsed++] = (byte)first;
                    CodewordsList[codewordsUsed++] = (byte)second;
                    CodewordsList[codewordsUsed++] = (byte)third;

                    // After the last full group an unlatch codeword 124 is added, which is the
                    // 6-bit value 31 followed by two zero bits. It is left out only when this is
                    // the final segment and capacity was 4 to 6, which leaves one to three
                    // codewords free in the symbol.
                    if (rest == 4 && (!end || capacity < 4 || capacity > 6))
                        CodewordsList[codewordsUsed++] = 124;

                    continue;
                }
                // Three values left: the fourth slot carries 31, and the group still costs three
                // codewords.
                if (capacity >= 3 && rest == 3)
                {
                    int w = (edifactValues[k + 0] << 18) + (edifactValues[k + 1] << 12) + (edifactValues[k + 2] << 6) + 31;

                    int first = (w & 0x00FF0000) >> 16;
                    int second = (w & 0x0000FF00) >> 8;
                    int third = (w & 0x000000FF);
                    CodewordsList[codewordsUsed++] = (byte)first;
                    CodewordsList[codewordsUsed++] = (byte)second;
                    CodewordsList[codewordsUsed++] = (byte)third;


                    continue;
                }
                // Two values left: 31 fills the third slot and the fourth is zero.
                if (capacity >= 3 && rest == 2)
                {
                    int w = (edifactValues[k + 0] << 18) + (edifactValues[k + 1] << 12) + (31 << 6);

                    int first = (w & 0x00FF0000) >> 16;
                    int second = (w & 0x0000FF00) >> 8;
                    int third = (w & 0x000000FF);
                    CodewordsList[codewordsUsed++] = (byte)first;
                    CodewordsList[codewordsUsed++] = (byte)second;
                    CodewordsList[codewordsUsed++] = (byte)third;


                    continue;
                }
                // One value left: 31 fills the second slot, and only the two codewords holding
                // those 12 bits are written.
                if (capacity >= 3 && rest == 1)
                {
                    int w = (edifactValues[k + 0] << 18) + (31 << 12);

                    int first = (w & 0x00FF0000) >> 16;
                    int second = (w & 0x0000FF00) >> 8;
                    CodewordsList[codewordsUsed++] = (byte)first;
                    CodewordsList[codewordsUsed++] = (byte)second;


                    continue;
                }
                // With exactly two codewords and two tokens left, both tokens are written as ASCII
                // codewords (value + 1) instead of as a group.
                if (codewordsUsed > 1 && capacity == 2 && rest == 2)
                {
                    CodewordsList[codewordsUsed++] = (byte)(ecivalue + 1);
                    CodewordsList[codewordsUsed++] = (byte)(lastData + 1);


                    continue;
                }
                // With one token and two codewords left, an ASCII codeword is written only when
                // IsLowerAscii accepts the token.
                if (codewordsUsed > 1 && capacity == 2 && rest == 1)
                {
                    if (lastData.IsLowerAscii())
                        CodewordsList[codewordsUsed++] = (byte)(lastData + 1);
                    continue;
                }

                // Any other case grows to the smallest symbol with at least one more data codeword
                // than the current one, keeping its shape. If no such symbol exists, the segment
                // fails with error 30.
                destinedDescription = DataMatrix.FindSmallestSymbolForDataCodewords(destinedDescription.DataCodewords + 1 , destinedDescription.IsSquare());
                if (destinedDescription == null)
                {
                    Error = new ErrorInfo { ErrorNumber = 30, ErrorDescription = "Out of symbol capacity. Encoding cannot continue." };
                    return false;
                }
                // Retries the same group against the larger symbol.
                k -= 4;
            }

            // No unlatch is added after the loop; only a full last group writes 124.
            ActualSymbolDescUsed = destinedDescription;

            HowManyDataCodewordsUsedUp = codewordsUsed;

            return true;
        }
    }
}
