/*
 * Converts a BarcodeData stream of character values into Data Matrix data codewords in a
 * caller-supplied byte array. On failure it returns false and fills Error. Encode first writes an
 * optional one- or four-codeword prefix at the start of the buffer (reader programming, macro or
 * structured append). It then passes the rest of the text to the encoder chosen by the
 * constructor's DataMatrixEncoding. For Auto, DataMatrixAutoEncoder splits the text into groups
 * and the per-mode encoders run on them in sequence. The encoders share one write position,
 * _codewordsUsed, and each sets ActualSymbolDescUsed to a symbol that fits what it wrote; C40,
 * Text, X12 and EDIFACT also enlarge the symbol while packing, starting from the size handed to
 * Encode.
 */
using System.Collections.Generic;

namespace EvteNix.DataMatrix
{
    internal class DataMatrixTextEncoder
    {
        /// <summary>
        /// Values above the byte range that the input BarcodeData uses to mark special characters;
        /// the encoders compare input ints against them, and InternalShift appears only inside the
        /// c40Ch1 table.
        /// </summary>
        private const int InternalShift = 2000;
        private const int InternalFnc1 = 1001;
        private const int InternalEci = 2001;
        private const int InternalStructuredAppend = 2002;
        private const int InternalReaderProgramming = 2003;
        private const int InternalMacro05 = 2005;
        private const int InternalMacro06 = 2006;

        /// <summary>
        /// Fixed at construction; picks the branch taken by Encode for the text that follows the
        /// prefix.
        /// </summary>
        private readonly DataMatrixEncoding _encoding;
        /// <summary>
        /// Holds the most recent failure; it is replaced by a new ErrorInfo at each failure and no
        /// successful call resets it.
        /// </summary>
        public ErrorInfo Error { get; set; } = new ErrorInfo();
        
        /// <summary>
        /// Next free index in _byteArray, shared by every encoder. Most encoders copy it into a
        /// local, write, then store the local back only on success, so groups encoded by Auto
        /// append one after another. EncodeByte also advances it codeword by codeword, because the
        /// value doubles as the position used for randomizing.
        /// </summary>
        private int _codewordsUsed;
        /// <summary>
        /// Count of input values taken by the prefix (0, 1 or 4); the body encoders start reading
        /// at this index.
        /// </summary>
        private int _actualLengthUsed;
        /// <summary>
        /// Refers to the array the caller passed in, so every write lands straight in the caller's
        /// buffer; it must be long enough for the prefix plus all codewords, since writes index it
        /// directly.
        /// </summary>
        private byte[] _byteArray;
        /// <summary>
        /// Symbol passed to Encode. The packing encoders start from its DataCodewords and grow from
        /// there, while ASCII and Byte pass it to FindSmallestSymbolForDataCodewords.
        /// </summary>
        private SymbolDesc _forcedSymbolDesc;

        /// <summary>
        /// Symbol chosen by the most recent per-mode encoder run; after Auto it reflects the last
        /// group's result.
        /// </summary>
        public SymbolDesc ActualSymbolDescUsed { get; private set; }

        public DataMatrixTextEncoder(DataMatrixEncoding encoding)
        {
            _encoding = encoding;
        }

        /// <summary>
        /// Resets the write position and prefix length, writes any prefix at index 0, then encodes
        /// the rest of the text. codewordCount is set only when the method reaches its end, so any
        /// early failure leaves the caller's value unchanged.
        /// </summary>
        public bool Encode(BarcodeData fullText, ref byte[] codewords, ref int codewordCount, SymbolDesc sym)
        {
            _byteArray = codewords;
            _codewordsUsed = 0;

            //Actual length is that minus prefix for FNC1 or MACRO
            _actualLengthUsed = 0;

            _forcedSymbolDesc = sym;

            bool retVal = false;

            // Reader programming excludes both macro and structured append; when allowed it takes
            // the first input value and codeword 0.
            if (fullText.ContainsReaderProgrammingChar)
            {
                if (fullText.ContainsMacroChar)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 11,
                        ErrorDescription = "Can not use macro characters and reader programming together."
                    };
                    return false;
                }

                if (fullText.ContainsStructuredAppend)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 12,
                        ErrorDescription = "Can not use structured append and reader programming together."
                    };
                    return false;
                }

                // ProcessReaderProgrammingChar writes codeword 0; setting both counters to 1 makes
                // the body encoders start after the prefix in the input and in the output.
                if (ProcessReaderProgrammingChar(fullText))
                {
                    _codewordsUsed = 1;
                    _actualLengthUsed = 1;
                }
                else
                {
                    return false;
                }
            }


            // Checked after reader programming, so a reader-plus-macro input has already failed
            // above with error 11.
            if (fullText.ContainsMacroChar)
            {
                if (fullText.ContainsStructuredAppend)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 11,
                        ErrorDescription = "Can not use structured append and macro character together."
                    };
                    return false;
                }

                // ProcessMacroChar writes codeword 0 and consumes the first input value, just as
                // reader programming does.
                if (ProcessMacroChar(fullText))
                {
                    _codewordsUsed = 1;
                    _actualLengthUsed = 1;
                }
                else
                {
                    return false;
                }
            }

            // Structured append consumes four input values (marker, position, total, ID) and
            // writes four codewords.
            if (fullText.ContainsStructuredAppend)
            {
                if (ProcessStructuredAppend(fullText))
                {
                    _codewordsUsed = 4;
                    _actualLengthUsed = 4;
                }
                else
                {
                    return false;
                }
            }

            // Example: 10 input values with structured append give a body of 6 values starting at
            // index 4.
            int lengthToUse = fullText.GetLength() - _actualLengthUsed;

            switch (_encoding)
            {
                case DataMatrixEncoding.Auto:
                    retVal = EncodeAuto(fullText, _actualLengthUsed);
                    break;
                case DataMatrixEncoding.Ascii:
                    retVal = EncodeAscii(fullText, _actualLengthUsed, lengthToUse);
                    break;
                #region Byte
                case DataMatrixEncoding.Base256:
                    if (fullText.ContainsEci)
                    {
                        // Collects the input indices of every ECI marker, optionally preceded by
                        // the -2 sentinel for a leading plain byte segment.
                        var indexOfEci = new List<int>();

                        //Find first index of ECI
                        bool isFirst = true;
                        int ind = -1;
                        do
                        {
                            ind = fullText.TheInts.IndexOf(InternalEci, ind + 1);

                            // Only the first search can add the sentinel: if the first ECI lies
                            // after the prefix, the values before it form a byte segment of their
                            // own. An ECI right at the prefix end adds no sentinel.
                            if (isFirst && ind > _actualLengthUsed)
                            {
                                //-2 means whole text without ECI should be encoded as byte mode
                                indexOfEci.Add(-2);
                            }

                            if (ind != -1)
                                indexOfEci.Add(ind);

                            isFirst = false;
                        } while (ind != -1);

                        for (int i = 0; i < indexOfEci.Count; i++)
                        {
                            // Each segment ends at the next list entry or at the end of text.
                            // Example: prefix 0, ECIs at 5 and 12, length 20 give entries -2, 5,
                            // 12; this yields bytes 0..4, then ECI at 5 with bytes 7..11, then ECI
                            // at 12 with bytes 14..19.
                            int endIndex = (i + 1 >= indexOfEci.Count) ? fullText.GetLength() : indexOfEci[i + 1];

                            if (indexOfEci[i] == -2)
                            {
                                retVal = EncodeByte(fullText, _actualLengthUsed, endIndex - _actualLengthUsed, false);
                            }
                            else
                            {
                                //Encode ECI sequence
                                //Actually we don't need to use auto here. We know value is 0-999999
                                EncodeAscii(fullText, indexOfEci[i], 2);

                                //Then actual data as byte mode
                                int lengthOfByteEntry = endIndex - (indexOfEci[i] + 2);
                                // Only the final segment is marked as the last group, so only it
                                // may use EncodeByte's zero-length form that runs to the end of
                                // the symbol.
                                bool lastEntry = i == indexOfEci.Count - 1;
                                // The ECI marker and its value take two input entries, so the byte
                                // data starts two entries after the ECI index; an ECI directly
                                // followed by the next ECI or the end of text yields no byte
                                // segment.
                                if (lengthOfByteEntry > 0)
                                    retVal = EncodeByte(fullText, indexOfEci[i] + 2, lengthOfByteEntry, lastEntry);
                            }

                            if (!retVal)
                            {
                                Error = new ErrorInfo()
                                {
                                    ErrorNumber = 20,
                                    ErrorDescription = "Problem with encoding in byte mode using ECI."
                                };
                                return false;
                            }
                        }

                    }
                    else
                    {
                        //Encode without ECI

                        retVal = EncodeByte(fullText, _actualLengthUsed, lengthToUse, true);
                    }

                    break;
                #endregion
                #region SingleModulation
                case DataMatrixEncoding.C40:
                    retVal = EncodeC40OrText(fullText, _actualLengthUsed, lengthToUse, DataMatrixEncoding.C40);
                    break;
                case DataMatrixEncoding.Text:
                    retVal = EncodeC40OrText(fullText, _actualLengthUsed, lengthToUse, DataMatrixEncoding.Text);
                    break;
                case DataMatrixEncoding.X12:
                    retVal = EncodeAnsiX12(fullText, _actualLengthUsed, lengthToUse);
                    break;
                case DataMatrixEncoding.Edifact:
                    retVal = EncodeEdifact(fullText, _actualLengthUsed, lengthToUse, true);
                    break;
                    #endregion
            }

            // Reports the shared write position, which includes the prefix codewords.
            codewordCount = _codewordsUsed;

            return retVal;
        }

        /// <summary>
        /// Asks DataMatrixAutoEncoder for a list of (encoding, character count) groups starting at
        /// startIndex, then runs the matching encoder on each group in order. Only EDIFACT and
        /// Base256 are told whether a group is the last one, since their end-of-data handling
        /// depends on it.
        /// </summary>
        private bool EncodeAuto(BarcodeData fullText, int startIndex)
        {
            var enc = new DataMatrixAutoEncoder(fullText, startIndex);
            var encWithLengths = enc.ProcessData();

            if(encWithLengths == null)
            {
                // A null list means the auto encoder failed; its error number and text are copied
                // into this encoder's Error.
                Error = new ErrorInfo()
                {
                    ErrorNumber = enc.Error.ErrorNumber,
                    ErrorDescription = enc.Error.ErrorDescription
                };
                return false;
            }

            for (int i = 0; i < encWithLengths.Count; i++)
            {
                var encStruct = encWithLengths[i];

                //Is this the last group?
                bool isLastGroup = (i == encWithLengths.Count - 1);

                bool isGroupSucceded;

                switch (encStruct.Encoding)
                {
                    #region SwitchEncoding
                    case DataMatrixEncoding.Ascii:
                        isGroupSucceded = EncodeAscii(fullText, startIndex, encStruct.CountOfCharacters);
                        break;
                    case DataMatrixEncoding.C40:
                        isGroupSucceded = EncodeC40OrText(fullText, startIndex, encStruct.CountOfCharacters, DataMatrixEncoding.C40);
                        break;
                    case DataMatrixEncoding.Text:
                        isGroupSucceded = EncodeC40OrText(fullText, startIndex, encStruct.CountOfCharacters, DataMatrixEncoding.Text);
                        break;
                    case DataMatrixEncoding.X12:
                        isGroupSucceded = EncodeAnsiX12(fullText, startIndex, encStruct.CountOfCharacters);
                        break;
                    case DataMatrixEncoding.Edifact:
                        isGroupSucceded = EncodeEdifact(fullText, startIndex, encStruct.CountOfCharacters, isLastGroup);
                        break;
                    case DataMatrixEncoding.Base256:
                        isGroupSucceded = EncodeByte(fullText, startIndex, encStruct.CountOfCharacters, isLastGroup);
                        break;
                    default:
                        {
                            // Raised for an encoding value the switch has no case for.
                            throw new System.ArgumentOutOfRangeException("encStruct.Encoding",
                                "Should not happen. Missing enum value?");
                        }
                    #endregion
                }

                // The failing encoder has already set Error, so the first bad group stops the
                // whole run.
                if (!isGroupSucceded)
                {
                    return false;
                }

                // Groups take consecutive input values, so each group starts where the previous
                // one ended.
                startIndex += encStruct.CountOfCharacters;
            }

            return true;
        }


        /// <summary>
        /// Prefix with 234.
        /// </summary>
        private bool ProcessReaderProgrammingChar(BarcodeData fullText)
        {
            // Reads only the first input value and writes only codeword 0.
            int first = fullText[0];
            if (first == InternalReaderProgramming)
                _byteArray[0] = 234;
            else
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 13,
                    ErrorDescription = "Reader programming must be followed only by FNC1 character."
                };
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prefix with 236 or 237.
        /// </summary>
        private bool ProcessMacroChar(BarcodeData fullText)
        {
            // Same shape as reader programming: the first input value picks codeword 236 or 237 at
            // index 0, and anything else fails.
            int first = fullText[0];

            //ECC200Macro05 = 236
            //ECC200Macro06 = 237
            if (first == InternalMacro05)
                _byteArray[0] = 236;
            else if (first == InternalMacro06)
                _byteArray[0] = 237;
            else
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 14,ErrorDescription = "Macro must be followed only by character 0 or 1."
                };
                return false;
            }

            return true;
        }

        private bool ProcessStructuredAppend(BarcodeData fullText)
        {
            //ECC200StructAppend = 233;

            if (fullText[0] != InternalStructuredAppend || fullText.GetLength() < 4)
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 15,
                    ErrorDescription = "FNC2 must be first character when defining structured append."
                };
                return false;
            }


            if (fullText.GetLength() < 4)
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 16,
                    ErrorDescription = "Structured append should be followed by symbol position (0-15), total symbols (2-16) and unique ID (1-64516)."
                };
                return false;
            }

            // The three input values after the marker are read as raw integers, not as characters.
            int symbolPos = fullText[1];
            int total = fullText[2];
            int uid = fullText[3];

            // Accepted ranges are position 1-16, total 2-16 and ID 1 to 254*254 = 64516.
            bool isOk = (symbolPos >= 1 && symbolPos <= 16 &&
                total >= 2 && total <= 16 && uid >= 1 && uid <= 254 * 254);

            if (!isOk)
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 16,
                    ErrorDescription = "Structured append should be followed by symbol position (1-16), total symbols (2-16) and unique ID (1-64516)."
                };
                return false;
            }

            _byteArray[0] = 233;

            // Position minus one goes in the high nibble and 17 minus total in the low nibble.
            // Example: position 2 of 5 gives (1 << 4) + 12 = 28.
            int v = (((symbolPos - 1) << 4) + (17 - total));
            _byteArray[1] = (byte)v;

            // The ID minus one is split into base-254 digits, each shifted to 1..254. Example: ID
            // 300 gives 299 / 254 + 1 = 2 and 299 % 254 + 1 = 46.
            _byteArray[2] = (byte)(((uid - 1) / 254) + 1);
            _byteArray[3] = (byte)(((uid - 1) % 254) + 1);

            return true;
        }

        /// <summary>
        /// Writes one codeword per character in the given range, with a few special cases: a digit
        /// pair shares a codeword, FNC1 and ECI markers become their codewords, and values above
        /// 127 get an upper shift. It then picks the smallest symbol for the total codewords and
        /// commits the write position.
        /// </summary>
        private bool EncodeAscii(BarcodeData fullText, int startIndex, int lengthOfText)
        {
            int codewordsUsed = _codewordsUsed;

            for (int i = startIndex; i < startIndex + lengthOfText; i++)
            {
                int actualAsciiVal = fullText[i];

                // The input FNC1 marker becomes codeword 232.
                if (actualAsciiVal == InternalFnc1)
                {
                    _byteArray[codewordsUsed++] = 232;
                }
                else if (actualAsciiVal == InternalEci)
                {
                    _byteArray[codewordsUsed++] = 241;

                    // The input value after the ECI marker is the ECI number, written in 1 to 3
                    // codewords. Example: 3 gives 4; 1000 gives (873 / 254) + 128 = 131 and 873 %
                    // 254 + 1 = 112.
                    int eciValue = fullText[i + 1];
                    if (eciValue >= 0 && eciValue <= 126)
                    {
                        _byteArray[codewordsUsed++] = (byte)(eciValue + 1);
                    }
                    else if (eciValue >= 127 && eciValue <= 16382)
                    {
                        _byteArray[codewordsUsed++] = (byte)((eciValue - 127) / 254 + 128);
                        _byteArray[codewordsUsed++] = (byte)((eciValue - 127) % 254 + 1);
                    }
                    else if (eciValue >= 16383 && eciValue <= 999999)
                    {
                        _byteArray[codewordsUsed++] = (byte)((eciValue - 16383) / 64516 + 192);
                        _byteArray[codewordsUsed++] = (byte)((eciValue - 16383) / 254 % 254 + 1);
                        _byteArray[codewordsUsed++] = (byte)((eciValue - 16383) % 254 + 1);
                    }

                    // Skips the ECI number so it is not encoded again as a character.
                    i++;
                }
                else if (i + 1 < startIndex + lengthOfText && actualAsciiVal.IsDigit() && fullText[i + 1].IsDigit())
                {
                    //Two digits in one codeword
                    int digitPair = 10 * (actualAsciiVal - 48) + fullText[i + 1] - 48 + 130;
                    // The pair is only formed when both digits lie inside this range, so it never
                    // spans a group boundary. Example: '1','2' give 10*1 + 2 + 130 = 142.
                    _byteArray[codewordsUsed++] = (byte)digitPair;
                    i++;
                }
                else if (actualAsciiVal >= 0 && actualAsciiVal <= 127)
                {
                    // Plain values are shifted by one, e.g. 65 becomes 66.
                    _byteArray[codewordsUsed++] = (byte)(actualAsciiVal + 1);
                }
                else if (actualAsciiVal >= 128 && actualAsciiVal <= 255)
                {
                    // Example: 200 is written as 235 then 200 + 1 - 128 = 73.
                    _byteArray[codewordsUsed++] = 235;//Upper_shift
                    _byteArray[codewordsUsed++] = (byte)(actualAsciiVal + 1 - 128);
                }
                else
                {
                    // Any other value above 255 ends up here; the prefix markers get their own
                    // errors because Encode only accepts them at index 0.
                    if (actualAsciiVal == InternalMacro05 || actualAsciiVal == InternalMacro06)
                    {
                        Error = new ErrorInfo()
                        {
                            ErrorNumber = 24,
                            ErrorDescription = "Macro character can only be used at the beginning of the text."
                        };
                        return false;
                    }

                    if (actualAsciiVal == InternalStructuredAppend)
                    {
                        Error = new ErrorInfo()
                        {
                            ErrorNumber = 25,
                            ErrorDescription = "Structured append can only be used at the beginning of the text."
                        };
                        return false;
                    }

                    if (actualAsciiVal == InternalReaderProgramming)
                    {
                        Error = new ErrorInfo()
                        {
                            ErrorNumber = 26,
                            ErrorDescription = "Reader programming can only be used at the beginning of the text."
                        };
                        return false;
                    }

                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 20,
                        ErrorDescription = "Invalid character (Value: " + ((char)actualAsciiVal) +
                            ", ASCII: " + actualAsciiVal.ToString() + ") in ASCII encoding."
                    };
                    return false;
                }
            }

            // The symbol size is computed from the total codeword count, including the prefix and
            // any earlier groups.
            ActualSymbolDescUsed = DataMatrix.FindSmallestSymbolForDataCodewords(codewordsUsed, _forcedSymbolDesc);

            // Committed only on success; on failure the codewords already written stay in the
            // buffer but the write position does not move.
            _codewordsUsed = codewordsUsed;

            return true;
        }

        /// <summary>
        /// Lookup table for GetTextModeValueForAscii's basic set; the index where a value is found
        /// is the value emitted.
        /// </summary>
        private static readonly int[] c40Ch0 = new[]{0,1,2,32,48,49,50,51,52,53,54,55,56,57,97,98,99,100,
            101,102,103,104,105,106,107,108,109,110,111,112,113,114,115,116,117,118,119,120,121,122};

        /// <summary>
        /// Lookup table for GetC40ValueForAscii's basic set; the index of the match is the emitted
        /// value.
        /// </summary>
        private static readonly int[] c40Ch2 = { 0, 1, 2, 32, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 
            69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90 };

        /// <summary>
        /// Shift-2 table shared by C40 and Text; both lookups scan only its first 27 entries.
        /// </summary>
        private static readonly int[] c40Ch1 = { 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 58, 59, 60, 61, 62, 63, 64, 
                91, 92, 93, 94, 95, InternalMacro05, InternalShift, InternalShift, InternalMacro06 };

        /// <summary>
        /// Shift-3 table for Text mode; the emitted value is the index of the match.
        /// </summary>
        private static readonly int[] textMode3 = {96, 65,66,67,68,69,70,71,72,73,74,75,76,77,78,79,80,81,82,83,84,85,86,87,88,89,90,
            123, 124, 125, 126, 127};

        /// <summary>
        /// Table for EncodeAnsiX12; the position of a match is the X12 value packed into codewords.
        /// </summary>
        private static readonly int[] c40Allowed = { 13,42,62,32,48,49,50,51,52,53,54,55,56,57,65,66,67,68,69,70,71,72,
            73,74,75,76,77,78,79,80,81,82,83,84,85,86,87,88,89,90};


        /// <summary>
        /// Writes the C40 or Text latch, maps every character to its list of values (one value, or
        /// a shift plus a value, with extended characters adding two more), then packs them three
        /// at a time into two codewords. The tail depends on how many data codewords the current
        /// symbol still holds. When no rule fits, the symbol is enlarged and the same triple is
        /// tried again.
        /// </summary>
        private bool EncodeC40OrText(BarcodeData fullText, int startIndex, int lengthOfWholeText, DataMatrixEncoding encoding)
        {
            int codewordsUsed = _codewordsUsed;

            //C40/Text switch mode
            if (encoding == DataMatrixEncoding.C40)
                _byteArray[codewordsUsed++] = (byte)230;
            else if (encoding == DataMatrixEncoding.Text)
                _byteArray[codewordsUsed++] = (byte)239;

            var characterValues = new List<int>();

            // Raw last input value; the tail rules write it in ASCII when only one value is left
            // over.
            int lastChar = fullText[startIndex + lengthOfWholeText - 1];

            for (int i = startIndex; i < startIndex + lengthOfWholeText; i++)
            {
                List<int> tempValues = null;

                int actualAsciiVal = fullText[i];

                switch (encoding)
                {
                    case DataMatrixEncoding.C40:
                        tempValues = GetC40ValueForAscii(actualAsciiVal);
                        break;
                    case DataMatrixEncoding.Text:
                        tempValues = GetTextModeValueForAscii(actualAsciiVal);
                        break;
                }

                if (tempValues == null)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 20,
                        ErrorDescription = "Invalid character (Value: " + ((char)(fullText[i])) +
                            ", ASCII: " + fullText[i].ToString() + ") in C40 encoding."
                    };

                    return false;
                }

                characterValues.AddRange(tempValues);
            }


            // Counts mapped values rather than input characters, so an extended character can add
            // up to four values.
            int lengthOfText = characterValues.Count;

            SymbolDesc tempSymbolDesc = _forcedSymbolDesc;

            bool addUnlatchAtTheEnd = false;

            for (int i = 0; i < lengthOfText; i += 3)
            {
                // Precondition: _forcedSymbolDesc must be non-null, because its DataCodewords is
                // read before any symbol is chosen here.
                int remainingInSymbol = tempSymbolDesc.DataCodewords - codewordsUsed;
                int remainingInText = (lengthOfText - i);

                if (remainingInSymbol >= 3 && remainingInText >= 3)
                {
                    // Example: values 1, 2, 3 give 1600 + 80 + 3 + 1 = 1684, written as 6 and 148.
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + (characterValues[i + 2]) + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    // Room remains after this pair, so the run may need an unlatch once the text
                    // ends.
                    addUnlatchAtTheEnd = true;

                    continue;
                }

                if (remainingInSymbol >= 3 && remainingInText == 2)
                {
                    // The missing third value counts as 0. Example: 1, 2 give 1681, written as 6
                    // and 145.
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    addUnlatchAtTheEnd = true;

                    continue;
                }

                if (remainingInSymbol >= 3 && remainingInText == 1)
                {
                    //This is special situation. 
                    //Check to see if we are at the end of C40 encodation
                    //If we are we need to check extra X40_PAD at the end

                    bool useX40Pad = true;

                    if (i >= 3)
                    {
                        // The previous triple was shift 2, upper shift (30) and shift value 0-2,
                        // which is how an extended character starts. The last leftover value is
                        // then its remainder.
                        if (characterValues[i - 3] == 1 && characterValues[i - 2] == 30 && (characterValues[i - 1] == 0 || 
                            characterValues[i - 1] == 1 || characterValues[i - 1] == 2))
                        {
                            //Circumstance -  shift symbol, upper_shift, ASCII value (0-31)
                            //This can cause error. When only one character is left and value of that character is between 0-31.
                            //In that case, don't use X40_Pad. Just don't use the circumstance part

                            useX40Pad = false;

                            // Steps back over the two codewords just written for that triple and
                            // replaces it with an unlatch plus an ASCII upper-shifted character.
                            codewordsUsed -= 2;

                            _byteArray[codewordsUsed++] = (byte)254;//Just switch back to ascii

                            _byteArray[codewordsUsed++] = (byte)235;//Upper_shift
                            _byteArray[codewordsUsed++] = (byte)(lastChar + 1 - 128);//lastChar is value 0-31
                        }
                    }
                    
                    if(useX40Pad)
                    {
                        // Example: a leftover last character of 200 is written as 254, 235, 73; a
                        // last character of 65 is written as 254, 66.
                        _byteArray[codewordsUsed++] = (byte)254;//Just switch back to ascii
                        if (lastChar > 127)
                            _byteArray[codewordsUsed++] = (byte)235;//Upper_shift
                        _byteArray[codewordsUsed++] = (byte)(lastChar % 128 + 1);
                    }

                    addUnlatchAtTheEnd = false;
                    continue;
                }




                if (remainingInSymbol == 2 && remainingInText == 3)
                {
                    // These two codewords fill the symbol exactly, so no unlatch is needed
                    // afterwards.
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + (characterValues[i + 2]) + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    addUnlatchAtTheEnd = false;

                    continue;
                }

                if (remainingInSymbol == 2 && remainingInText == 2)
                {
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    addUnlatchAtTheEnd = false;

                    continue;
                }

                //Important. Since X pad will be used with C40 encoding instead of shift
                //No checks are made for values 0-31
                if (remainingInSymbol == 2 && remainingInText == 1)
                {
                    // Two codewords left for one value: unlatch plus the ASCII form of lastChar.
                    // If lastChar is above 127 nothing is written here and the symbol is enlarged
                    // below.
                    addUnlatchAtTheEnd = false;
                    if (lastChar >= 0 && lastChar <= 127)
                    {
                        _byteArray[codewordsUsed++] = (byte)254;//To ascii
                        _byteArray[codewordsUsed++] = (byte)(lastChar + 1);
                        continue;
                    }
                }

                // With one codeword left, the ASCII value is written directly without an unlatch;
                // values above 127 fall through to enlarging the symbol.
                if (remainingInSymbol == 1 && remainingInText == 1)
                {
                    addUnlatchAtTheEnd = false;
                    if (lastChar >= 0 && lastChar <= 127)
                    {
                        _byteArray[codewordsUsed++] = (byte)(lastChar + 1);
                        continue;
                    }
                }

                //Every other conditions

                tempSymbolDesc = DataMatrix.FindSmallestSymbolForDataCodewords(
                    System.Math.Max(tempSymbolDesc.DataCodewords + 1, codewordsUsed + remainingInText), tempSymbolDesc.IsSquare()
                );

                // Reached when no rule fits. The call above asked for a symbol of the same shape
                // with at least one more data codeword than before, and at least the codewords
                // used plus the values remaining; null means no such symbol exists.
                if (tempSymbolDesc == null)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 30,
                        ErrorDescription = "Could not determine data matrix symbol automatically (shouldn't happen here)."
                    };
                    return false;
                }

                // Together with the loop's i += 3, this retries the same triple against the larger
                // symbol; codewords already written are kept.
                i -= 3;//Process current 3 characters again
            }


            // Reports the possibly enlarged symbol rather than the one passed in.
            ActualSymbolDescUsed = tempSymbolDesc;

            //Unlatch
            if (addUnlatchAtTheEnd)
                _byteArray[codewordsUsed++] = 254;

            // The shared position is updated only here, after all packing succeeded.
            _codewordsUsed = codewordsUsed;

            return true;
        }


        /// <summary>
        /// Returns the Text-mode value list for one input value, or null when no branch accepts it.
        /// Characters outside the basic set get a shift value (0, 1 or 2) first, and extended
        /// characters get 1, 30 and then the mapping of val - 128.
        /// </summary>
        public static List<int> GetTextModeValueForAscii(int val)
        {
            var charMap = new List<int>(2);

            // Recurses on val - 128, so an extended character yields the shift-2/upper-shift pair
            // followed by one or two values.
            if (val.IsExtAscii())
            {
                //Add shift 2 and 30 and then get the regular encoding chars
                charMap.Add(1);
                charMap.Add(30);

                var otherMaps = GetTextModeValueForAscii(val - 128);
                charMap.AddRange(otherMaps);
            }
            else if (val == InternalFnc1)
            {
                // FNC1 is shift 2 followed by 27.
                charMap.Add(1);
                charMap.Add(27);
            }
            else if (val == ' ' || val.IsDigit() || val.IsLowerCaseLetter())
            {
                // Returns the index of the match in c40Ch0 as a single value.
                for (int i = 0; i <= 39; i++)
                {
                    if (c40Ch0[i] == val)
                    {
                        charMap.Add(i);
                        return charMap;
                    }
                }
            }
            else if (val >= 0 && val <= 31)
            {
                charMap.Add(0);//This is Shift 1
                charMap.Add(val);//ASCII value of 0-31
            }
            else if ((val >= 33 && val <= 47) || (val >= 58 && val <= 64) || (val >= 91 && val <= 95))
            {
                // Emits shift 2 and the index of the match among the first 27 entries of c40Ch1.
                for (int i = 0; i < 27; i++)
                {
                    if (c40Ch1[i] == val)
                    {
                        charMap.Add(1);
                        charMap.Add(i);//Value of the character
                        return charMap;
                    }
                }
            }
            else if (val == 96 || val.IsUpperCaseLetter() || (val >= 123 && val <= 127))
            {
                // Emits shift 3 and the index of the match in textMode3.
                for (int i = 0; i < textMode3.Length; i++)
                {
                    if (val == textMode3[i])
                    {
                        charMap.Add(2);
                        charMap.Add(i);
                        return charMap;
                    }
                }
            }
            else
            {
                // Returns null for values no branch accepts, which the caller reports as an
                // invalid character.
                return null;
            }

            return charMap;
        }


        /// <summary>
        /// C40 counterpart of GetTextModeValueForAscii, using the same shift structure and the same
        /// shift-2 table. Its basic set comes from c40Ch2, and its shift-3 value is computed as val
        /// - 96, e.g. 97 gives 2, 1.
        /// </summary>
        public static List<int> GetC40ValueForAscii(int val)
        {
            var charMap = new List<int>(2);

            if (val.IsExtAscii())
            {
                //Add shift 2 and 30 and then get the regular encoding chars
                charMap.Add(1);
                charMap.Add(30);

                var otherMaps = GetC40ValueForAscii(val - 128);
                charMap.AddRange(otherMaps);
            }
            else if (val == InternalFnc1)
            {
                charMap.Add(1);
                charMap.Add(27);
            }
            else if (val == ' ' || val.IsDigit() || val.IsUpperCaseLetter())
            {
                for (int i = 0; i <= 39; i++)
                {
                    if (c40Ch2[i] == val)
                    {
                        charMap.Add(i);
                        return charMap;
                    }
                }
            }
            else if (val >= 0 && val <= 31)
            {
                charMap.Add(0);//This is Shift 1
                charMap.Add(val);//ASCII value of 0-31
            }
            else if ((val >= 33 && val <= 64) || (val >= 91 && val <= 95))
            {
                for (int i = 0; i < 27; i++)
                {
                    if (c40Ch1[i] == val)
                    {
                        charMap.Add(1);
                        charMap.Add(i);//Value of the character
                        return charMap;
                    }
                }
            }
            else if (val >= 96 && val <= 127)
            {
                charMap.Add(2);
                charMap.Add(val - 96);
            }
            else
            {
                return null;
            }

            return charMap;
        }

        /// <summary>
        /// Writes the X12 latch, maps each character to its position in c40Allowed, and packs three
        /// values into two codewords. A tail of one or two characters is written in ASCII after an
        /// unlatch, and when no rule fits the symbol is enlarged and the triple retried.
        /// </summary>
        private bool EncodeAnsiX12(BarcodeData fullText, int startIndex, int lengthOfWholeText)
        {
            int codewordsUsed = _codewordsUsed;

            //Switch mode
            _byteArray[codewordsUsed++] = (byte)238;


            var characterValues = new int[lengthOfWholeText];
            int lengthArrayCount = 0;

            //The remaining 2 characters
            int secondToLastChar = -1, lastChar = -1;
            if (fullText.GetLength() > 1)
                secondToLastChar = fullText[startIndex + lengthOfWholeText - 2];

            // Raw input values of the last two characters, used when the tail is written in ASCII
            // instead of packed.
            lastChar = fullText[startIndex + lengthOfWholeText - 1];


            for (int i = startIndex; i < startIndex + lengthOfWholeText; i++)
            {
                int actualAsciiVal = fullText[i];

                bool found = false;

                for (int c = 0; c < c40Allowed.Length; c++)
                {
                    if (c40Allowed[c] == actualAsciiVal)
                    {
                        characterValues[lengthArrayCount++] = c;
                        found = true;
                        break;
                    }
                }

                // Any character missing from c40Allowed fails the whole run with error 21.
                if (!found)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 21,
                        ErrorDescription = "Invalid character (Value: " + ((char)(fullText[i])) +
                            ", ASCII: " + fullText[i].ToString() + ") in ANSIx12 encoding."
                    };

                    return false;
                }
            }


            // Every character maps to exactly one value here, so the count equals the input length
            // of this range.
            int lengthOfText = lengthArrayCount;

            SymbolDesc tempSymbolDesc = _forcedSymbolDesc;

            bool addUnlatchAtTheEnd = false;

            for (int i = 0; i < lengthOfText; i += 3)
            {
                int remainingInSymbol = tempSymbolDesc.DataCodewords - codewordsUsed;
                int remainingInText = (lengthOfText - i);

                // Same packing as C40: 1600*a + 40*b + c + 1, split into high and low bytes.
                if (remainingInSymbol >= 3 && remainingInText >= 3)
                {
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + (characterValues[i + 2]) + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    addUnlatchAtTheEnd = true;

                    continue;
                }

                // With two characters left, unlatch and write both raw characters plus one in
                // ASCII.
                if (remainingInSymbol >= 3 && remainingInText == 2)
                {
                    //switch to ascii
                    _byteArray[codewordsUsed++] = (byte)254;
                    _byteArray[codewordsUsed++] = (byte)(secondToLastChar + 1);
                    _byteArray[codewordsUsed++] = (byte)(lastChar + 1);

                    // The 254 written above already ends the X12 run, so none is added after the
                    // loop.
                    addUnlatchAtTheEnd = false;//This is already Unlatch

                    continue;
                }

                if (remainingInSymbol >= 3 && remainingInText == 1)
                {
                    //Switch to ascii
                    _byteArray[codewordsUsed++] = (byte)254;
                    _byteArray[codewordsUsed++] = (byte)(lastChar + 1);

                    addUnlatchAtTheEnd = false;

                    continue;
                }

                // Fills the symbol exactly, so no unlatch follows.
                if (remainingInSymbol == 2 && remainingInText == 3)
                {
                    int toChangeInto16 = 1600 * characterValues[i] + 40 * characterValues[i + 1] + (characterValues[i + 2]) + 1;

                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 / 256);
                    _byteArray[codewordsUsed++] = (byte)(toChangeInto16 % 256);

                    addUnlatchAtTheEnd = false;

                    continue;
                }

                // The unlatch is always written here, while the ASCII codeword is written only for
                // values 0-127.
                if (remainingInSymbol == 2 && remainingInText == 1)
                {
                    _byteArray[codewordsUsed++] = (byte)254;//To ascii

                    if (lastChar >= 0 && lastChar <= 127)
                    {
                        _byteArray[codewordsUsed++] = (byte)(lastChar + 1);
                    }

                    addUnlatchAtTheEnd = false;
                    continue;
                }

                // One codeword left: write the ASCII value with no unlatch.
                if (remainingInSymbol == 1 && remainingInText == 1)
                {
                    if (lastChar >= 0 && lastChar <= 127)
                    {
                        _byteArray[codewordsUsed++] = (byte)(lastChar + 1);
                    }

                    addUnlatchAtTheEnd = false;
                    continue;
                }

                //Every other conditions

                tempSymbolDesc = DataMatrix.FindSmallestSymbolForDataCodewords(
                    System.Math.Max(tempSymbolDesc.DataCodewords + 1, codewordsUsed + remainingInText), tempSymbolDesc.IsSquare()
                );

                // The symbol was enlarged above using the same rule as C40: one more data codeword
                // than before, or the codewords used plus the values remaining, whichever is
                // larger.
                if (tempSymbolDesc == null)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 30,
                        ErrorDescription = "Could not determine data matrix symbol automatically (shouldn't happen here)."
                    };
                    return false;
                }

                // With i += 3 this reprocesses the same triple against the larger symbol.
                i -= 3;//Process current 3 characters again
            }


            ActualSymbolDescUsed = tempSymbolDesc;

            //Unlatch
            if (addUnlatchAtTheEnd)
                _byteArray[codewordsUsed++] = (byte)254;

            _codewordsUsed = codewordsUsed;

            return true;
        }

        /// <summary>
        /// Writes the Base256 latch, then picks the smallest symbol that holds latch, length and
        /// data. It then writes the length field and every data byte, each byte randomized by its
        /// 1-based codeword position. EncodeByte advances the shared position as it goes instead of
        /// committing it at the end.
        /// </summary>
        private bool EncodeByte(BarcodeData fullText, int startIndex, int lengthOfByteText, bool atLastGroup)
        {
            int codewordsUsed = _codewordsUsed;

            _byteArray[codewordsUsed++] = (byte)231;

            // The field is moved in step with the local, so each later ++_codewordsUsed yields the
            // 1-based position of the codeword being written.
            _codewordsUsed++;

            // The capacity asked for is the codewords used, one length codeword and the data
            // bytes.
            ActualSymbolDescUsed = DataMatrix.FindSmallestSymbolForDataCodewords(
                codewordsUsed + 1 + lengthOfByteText,
                _forcedSymbolDesc
            );

            if (ActualSymbolDescUsed == null)
            {
                Error = new ErrorInfo()
                {
                    ErrorNumber = 30,
                    ErrorDescription = "Could not determine data matrix symbol automatically (shouldn't happen here)."
                };
                return false;
            }

            //Exact amount of data codewords is used
            if (atLastGroup && (codewordsUsed + 1 + lengthOfByteText == ActualSymbolDescUsed.DataCodewords))
            {
                // When the last group fills the symbol exactly, a length of 0 is written, meaning
                // the data runs to the end of the symbol.
                _byteArray[codewordsUsed++] = State255Randomize(0, ++_codewordsUsed);
            }
            //Less than 250
            else if (lengthOfByteText < 250)
            {
                // Lengths up to 249 take one codeword before randomizing.
                _byteArray[codewordsUsed++] = State255Randomize(lengthOfByteText, ++_codewordsUsed);
            }
            //Greater than 250
            else
            {
                // Longer lengths take two codewords. Example: 600 gives 600 / 250 + 249 = 251 and
                // 600 % 250 = 100, each then randomized.
                _byteArray[codewordsUsed++] = State255Randomize(lengthOfByteText / 250 + 249, ++_codewordsUsed);
                _byteArray[codewordsUsed++] = State255Randomize(lengthOfByteText % 250, ++_codewordsUsed);
            }

            for (int i = 0; i < lengthOfByteText; i++)
            {
                int asciiVal = fullText[i + startIndex];

                // Only values 0-255 are allowed; anything else, such as a special marker, fails
                // with error 22.
                if (asciiVal < 0 || asciiVal > 255)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 22,
                        ErrorDescription = "Invalid character (Value: " + ((char)(asciiVal)) +
                            ", ASCII: " + asciiVal.ToString() + ") in Byte encoding."
                    };

                    return false;
                }

                //No need to put unlatch code since byte is always at the end
                _byteArray[codewordsUsed++] = State255Randomize(asciiVal, ++_codewordsUsed);
            }

            return true;
        }

        /// <summary>
        /// Adds a position-dependent offset and wraps into a byte. Example: position 1 gives 149 %
        /// 255 + 1 = 150, so value 10 becomes 160; position 2 gives 44, so value 250 becomes 294 -
        /// 256 = 38.
        /// </summary>
        private static byte State255Randomize(int val, int pos)
        {
            int pseudoRnd = ((149 * pos) % 255) + 1;
            int addRes = val + pseudoRnd;
            if (addRes <= 255) return (byte)addRes;
            else return (byte)(addRes - 256);
        }

        /// <summary>
        /// Maps 64-94 to val - 64 and keeps 32-63 as they are; e.g. 65 gives 1 and 32 gives 32.
        /// Other values give null.
        /// </summary>
        private static int? GetEdifactChar(int val)
        {
            if (val >= 64 && val <= 94)
                return val - 64;
            else if (val >= 32 && val <= 63)
                return val;
            else 
                return null;
        }

        /// <summary>
        /// Writes the EDIFACT latch, maps every character through GetEdifactChar, then packs four
        /// 6-bit values into three bytes. A shorter tail is padded with 31 (the unlatch value).
        /// With only two codewords left, the last characters are written directly in ASCII. When no
        /// rule fits, the symbol grows by one data codeword and the group is retried.
        /// </summary>
        private bool EncodeEdifact(BarcodeData fullText, int startIndex, int lengthOfWholeText, bool atLastGroup)
        {
            int codewordsUsed = _codewordsUsed;
            //Switch mode
            _byteArray[codewordsUsed++] = (byte)240;

            var characterValues = new int[lengthOfWholeText];
            int lengthArrayCount = 0;

            //The remaining 2 characters
            int secondToLastChar = -1, lastChar = -1;
            if (fullText.GetLength() > 1)
                secondToLastChar = fullText[startIndex + lengthOfWholeText - 2];

            // Raw input values of the last two characters, used by the two-codewords-left rules
            // that write ASCII directly.
            lastChar = fullText[startIndex + lengthOfWholeText - 1];



            for (int i = startIndex; i < startIndex + lengthOfWholeText; i++)
            {
                int actualAsciiVal = fullText[i];

                int? tempCV = GetEdifactChar(actualAsciiVal);
                if (tempCV == null)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 23,
                        ErrorDescription = "Invalid character (Value: " + ((char)(fullText[i])) +
                            ", ASCII: " + fullText[i].ToString() + ") in EDIFACT encoding."
                    };
                    return false;
                }

                characterValues[lengthArrayCount++] = tempCV.Value;
            }


            var tempSymbolDesc = _forcedSymbolDesc;


            // Steps four values at a time; remainingInSymbol is measured from the running write
            // position, including the latch.
            for (int i = 0; i < lengthArrayCount; i += 4)
            {
                int remainingInSymbol = tempSymbolDesc.DataCodewords - codewordsUsed;
                int remainingInText = (lengthArrayCount - i);

                if (remainingInSymbol >= 3 && remainingInText >= 4)
                {
                    // Example: values 1, 2, 3, 4 give 270532 = 0x0420C4, written as 4, 32 and 196.
                    int buildFrom24Bits = (characterValues[i] << 18) + (characterValues[i + 1] << 12)
                        + (characterValues[i + 2] << 6) + characterValues[i + 3];

                    int p1 = (buildFrom24Bits & 0xFF0000) >> 16;
                    int p2 = (buildFrom24Bits & 0x00FF00) >> 8;
                    int p3 = buildFrom24Bits & 0x0000FF;

                    _byteArray[codewordsUsed++] = (byte)p1;
                    _byteArray[codewordsUsed++] = (byte)p2;
                    _byteArray[codewordsUsed++] = (byte)p3;

                    if (remainingInText == 4 && (!(atLastGroup && remainingInSymbol >= 4) || remainingInSymbol > 6))//We should put unlatch char if not using full space or the final part of grouping
                    {
                        // 124 is the unlatch value 31 in the top six bits of a byte. Going by the
                        // condition above, it is left out only for the last group when the symbol
                        // had 4 to 6 codewords left before these three.
                        _byteArray[codewordsUsed++] = 31 << 2;
                    }

                    continue;
                }

                //3 remaining chars in text
                if (remainingInSymbol >= 3 && remainingInText == 3)
                {
                    // The fourth 6-bit slot holds 31, which ends the run, so no separate unlatch
                    // byte is written.
                    int buildFrom24Bits = (characterValues[i] << 18) + (characterValues[i + 1] << 12)
                        + (characterValues[i + 2] << 6) + (31);

                    int p1 = (buildFrom24Bits & 0xFF0000) >> 16;
                    int p2 = (buildFrom24Bits & 0x00FF00) >> 8;
                    int p3 = buildFrom24Bits & 0x0000FF;

                    _byteArray[codewordsUsed++] = (byte)p1;
                    _byteArray[codewordsUsed++] = (byte)p2;
                    _byteArray[codewordsUsed++] = (byte)p3;

                    continue;
                }

                if (remainingInSymbol >= 3 && remainingInText == 2)
                {
                    // Slots three and four hold 31 and 0, which still ends the run within three
                    // bytes.
                    int buildFrom24Bits = (characterValues[i] << 18) + (characterValues[i + 1] << 12)
                        + (31 << 6);

                    int p1 = (buildFrom24Bits & 0xFF0000) >> 16;
                    int p2 = (buildFrom24Bits & 0x00FF00) >> 8;
                    int p3 = buildFrom24Bits & 0x0000FF;

                    _byteArray[codewordsUsed++] = (byte)p1;
                    _byteArray[codewordsUsed++] = (byte)p2;
                    _byteArray[codewordsUsed++] = (byte)p3;

                    continue;
                }

                if (remainingInSymbol >= 3 && remainingInText == 1)
                {
                    // One value needs only two bytes. Example: value 1 gives 0x05F000, written as
                    // 5 and 240.
                    int buildFrom24Bits = (characterValues[i] << 18) + (31 << 12);

                    int p1 = (buildFrom24Bits & 0xFF0000) >> 16;
                    int p2 = (buildFrom24Bits & 0x00FF00) >> 8;

                    _byteArray[codewordsUsed++] = (byte)p1;
                    _byteArray[codewordsUsed++] = (byte)p2;


                    continue;
                }

                // With exactly two codewords left for two characters, the raw characters plus one
                // are written directly with no unlatch.
                if(codewordsUsed > 1 && remainingInSymbol == 2 && remainingInText == 2)
                {
                    _byteArray[codewordsUsed++] = (byte)(secondToLastChar + 1);
                    _byteArray[codewordsUsed++] = (byte)(lastChar + 1);


                    continue;                
                }

                //2 remaining characters in symbol and 1 character in text
                if(codewordsUsed > 1 && remainingInSymbol == 2 && remainingInText == 1)
                {
                    // Written only when MyExtensions.IsLowerAscii accepts lastChar; otherwise
                    // nothing is written and the loop ends.
                    if (MyExtensions.IsLowerAscii(lastChar))
                        _byteArray[codewordsUsed++] = (byte)(lastChar + 1);

                    continue;
                }

                //Every other conditions
                tempSymbolDesc = DataMatrix.FindSmallestSymbolForDataCodewords(
                    tempSymbolDesc.DataCodewords + 1, 
                    tempSymbolDesc.IsSquare()
                );

                // The symbol above grew by exactly one data codeword and kept its shape; null
                // means no larger symbol exists.
                if (tempSymbolDesc == null)
                {
                    Error = new ErrorInfo()
                    {
                        ErrorNumber = 30,
                        ErrorDescription = "Could not determine data matrix symbol automatically (shouldn't happen here)."
                    };
                    return false;
                }

                // Together with i += 4, this retries the same four values against the larger
                // symbol.
                i -= 4;//Process current 4 characters again
            }


            // Reports the possibly enlarged symbol; the shared position is committed just after.
            ActualSymbolDescUsed = tempSymbolDesc;

            _codewordsUsed = codewordsUsed;

            return true;
        }
    }
}
