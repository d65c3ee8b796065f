/*
 * Splits the input into runs of Data Matrix encodation modes and returns each run's mode and
 * character count. ProcessData walks the input from the start position and keeps a current mode
 * plus a count of the values emitted in that mode. At group boundaries (every third C40/Text/X12
 * value, every fourth Edifact value), at each Base256 byte and at most ASCII characters, it calls
 * LookAheadTest to choose the mode for the next stretch. LookAheadTest resets the six _t cost
 * fields from the current mode, adds each following character's cost, and then decides through
 * StartTest or, at the end of the input, through EndOfData. An unsupported character stops
 * processing, sets Error and makes ProcessData return null.
 */
using System.Collections.Generic;

namespace EvteNix.DataMatrix
{

    internal class DataMatrixAutoEncoder
    {
        /// <summary>
        /// Starts in ASCII. InitializeCount reads this field to set each mode's starting cost, so
        /// it must hold the mode in use before every LookAheadTest call.
        /// </summary>
        private DataMatrixEncoding _currentEncoding = DataMatrixEncoding.Ascii;
        /// <summary>
        /// Runs in input order. AddEncodingWithLength merges equal neighbours, so two adjacent
        /// entries never share a mode.
        /// </summary>
        private readonly List<EncWithLength> _encodings = new List<EncWithLength>();


        private readonly BarcodeData _input;
        /// <summary>
        /// Index of the next character to encode. ProcessData advances it, and LookAheadTest starts
        /// its scan here without moving it.
        /// </summary>
        private int _position;

        //region of Look Ahead Test
        private double _tAsciiEnd;
        /// <summary>
        /// These fields and _tAsciiEnd hold the running cost, in codewords, of encoding from
        /// _position onward in each mode. Fractions carry partly filled C40/Text/X12 triples or
        /// Edifact quads until EndOfData rounds them up.
        /// </summary>
        private double _tBase256End;
        private double _tC40End;
        private double _tEdfEnd;
        private double _tTextEnd;
        private double _tX12End;

        /// <summary>
        /// Replaced by a filled ErrorInfo, with ErrorNumber 20, when a character cannot be written
        /// in the chosen mode.
        /// </summary>
        public ErrorInfo Error { get; set; } = new ErrorInfo();

        public DataMatrixAutoEncoder ( BarcodeData input, int startPosition )
        {
            _input = input;
            _position = startPosition;
        }

        /// <summary>
        /// Adds count characters in the given mode, or extends the last run when it has the same
        /// mode. For example, Ascii 2 followed by Ascii 1 gives a single Ascii run of 3. A count of
        /// zero or less adds nothing.
        /// </summary>
        private void AddEncodingWithLength ( DataMatrixEncoding encoding, int count )
        {
            if ( count <= 0 ) return;
            var createNewItem = true;
            if ( _encodings.Count > 0 ) {
                var lastItem = _encodings[ _encodings.Count - 1 ];
                if ( lastItem.Encoding == encoding ) {
                    lastItem.CountOfCharacters += count;
                    createNewItem = false;
                }
            }
            if ( createNewItem ) {
                _encodings.Add( new EncWithLength {
                    Encoding = encoding,
                    CountOfCharacters = count
                } );
            }
        }

        /// <returns>null if there is error</returns>
        public List<EncWithLength> ProcessData ()
        {
            // _position and _encodings live in fields, so after one full call a second call finds
            // _position at the end and returns the same list unchanged.
            var input = _input;

            /*
             * C40, Text, X12 are 3 bytes encodings
             * Edf 4 bytes
             */

            //encoding data to Code Words


            var inputLength = input.GetLength();

            // number of values to control the longer than 3
            var valuesInC40Remain = 0;
            // Values emitted so far in the current C40/Text/X12/Edifact stretch. A new look-ahead
            // is taken only when the count is a multiple of the group size, so a mode change falls
            // on a group boundary. Each counter is reset to 0 when the look-ahead leaves its mode.
            var valuesInTextRemain = 0;
            var valuesInX12Remain = 0;
            var valuesInEdfRemain = 0;

            // Each pass either consumes characters or only changes _currentEncoding and continues,
            // so the next pass handles the same character in the new mode.
            while ( _position < inputLength ) {

                //NOTE: we place the analysis of double digit and FNC1 to be right at 
                //the beginning of the loop for each cycle to ensure that we are actually
                //encoding the pair of digits we thought we were. It is possible if it were 
                //elsewhere such as at the start of the for i loop that we could end up encoding 
                //other than the number pair we assumed we were encoding

                if ( input[ _position ] == 2001 ) {
                    // The value 2001 is recorded as a two-character ASCII step and forces ASCII
                    // mode whatever mode was active.
                    AddEncodingWithLength( DataMatrixEncoding.Ascii, 2 );
                    _position += 2;
                    _currentEncoding = DataMatrixEncoding.Ascii;
                } else if ( _currentEncoding == DataMatrixEncoding.Ascii ) {
                    //active encoding method is ASCII.

                    //if the next two characters are digits, 
                    if ( _position + 2 <= inputLength
                        && ( input[ _position ].IsDigit()
                        && input[ _position + 1 ].IsDigit() ) ) {
                        // Two consecutive digits are taken as one two-character ASCII step without
                        // any look-ahead. The _position + 2 <= inputLength check keeps the second
                        // index in range.
                        AddEncodingWithLength( DataMatrixEncoding.Ascii, 2 );
                        _position += 2;
                    }
                    // if it's not a pair of digits or "worth" encoding these as numbers, then see what data types are available
                    else {
                        // If the look-ahead returns ASCII, one character is consumed. Any other
                        // result only latches the new mode, and the next pass encodes in it.
                        var newEncoding = LookAheadTest( input );
                        if ( newEncoding == DataMatrixEncoding.Ascii ) {
                            AddEncodingWithLength( DataMatrixEncoding.Ascii, 1 );
                            _position += 1;
                        } else {
                            _currentEncoding = newEncoding;
                        }
                        continue;
                    }
                } else {
                    if ( _currentEncoding == DataMatrixEncoding.C40 ) {
                        // C40 can be left only at a triple boundary (0, 3, 6 … values). Characters
                        // in the middle of a triple stay in C40.
                        if ( valuesInC40Remain % 3 == 0 ) {
                            //this position has no meaningful purpose except to allow the codes to line up correctly
                            var supposedEncodation = LookAheadTest( input );
                            if ( supposedEncodation != DataMatrixEncoding.C40 ) {
                                _currentEncoding = supposedEncodation;
                                valuesInC40Remain = 0;
                                continue;
                            }
                        }
                        AddEncodingWithLength( DataMatrixEncoding.C40, 1 );

                        // val holds this character's C40 values, and its Count advances the triple
                        // counter, so a character needing two values shifts the boundary. null
                        // means C40 cannot represent the character.
                        var val = DataMatrixTextEncoder.GetC40ValueForAscii( input[ _position ] );
                        if ( val == null ) {
                            var error = new ErrorInfo();
                            error.ErrorNumber = 20;
                            error.ErrorDescription = "The current input character '" + (char)input[ _position ] + "' (" + input[ _position ] + ") is not supported in the C40 encodation mode.";
                            Error = error;
                            return null;
                        }

                        valuesInC40Remain += val.Count;

                        _position++;
                    }

                    // A plain if rather than else-if. A pass that just encoded C40 leaves
                    // _currentEncoding as C40, so this branch does not also run in that pass.
                    if ( _currentEncoding == DataMatrixEncoding.Text ) {
                        if ( valuesInTextRemain % 3 == 0 ) {
                            //this position has no meaningful purpose except to allow the codes to line up correctly

                            var supposedEncodation = LookAheadTest( input );
                            if ( supposedEncodation != DataMatrixEncoding.Text ) {
                                _currentEncoding = supposedEncodation;
                                valuesInTextRemain = 0;
                                continue;
                            }
                        }

                        AddEncodingWithLength( DataMatrixEncoding.Text, 1 );

                        // Same rule as C40, using the Text value table and its own triple counter.
                        var val = DataMatrixTextEncoder.GetTextModeValueForAscii( input[ _position ] );
                        if ( val == null ) {
                            var error = new ErrorInfo();
                            error.ErrorNumber = 20;
                            error.ErrorDescription = "The current input character '" + (char)input[ _position ] + "' (" + input[ _position ] + ") is not supported in the Text encodation mode.";
                            Error = error;
                            return null;
                        }

                        valuesInTextRemain += val.Count;

                        _position++;
                    } else if ( _currentEncoding == DataMatrixEncoding.X12 ) {
                        // X12 counts exactly one value per character, so its boundaries fall every
                        // three characters.
                        if ( valuesInX12Remain % 3 == 0 ) {
                            //this position has no meaningful purpose except to allow the codes to line up correctly
                            var supposedEncodation = LookAheadTest( input );
                            if ( supposedEncodation != DataMatrixEncoding.X12 ) {
                                _currentEncoding = supposedEncodation;
                                valuesInX12Remain = 0;
                                continue;
                            }
                        }

                        // A character outside the X12 set is not an error here. A fresh look-ahead
                        // from this position picks a mode, and the next pass encodes the character
                        // in it.
                        if ( IsNativeX12Char( input[ _position ] ) ) {
                            AddEncodingWithLength( DataMatrixEncoding.X12, 1 );

                            valuesInX12Remain++;
                            _position++;
                        } else {
                            _currentEncoding = LookAheadTest( input );
                            continue;
                        }
                    } else if ( _currentEncoding == DataMatrixEncoding.Edifact ) {
                        // Edifact packs four values per group, so the mode can be left only when
                        // the count is a multiple of 4.
                        if ( valuesInEdfRemain % 4 == 0 ) {
                            //this position has no meaningful purpose except to allow the codes to line up correctly
                            var supposedEncodation = LookAheadTest( input );
                            if ( supposedEncodation != DataMatrixEncoding.Edifact ) {
                                _currentEncoding = supposedEncodation;
                                valuesInEdfRemain = 0;
                                continue;
                            }
                        }

                        // Unlike X12, a character outside the Edifact range ends processing with
                        // an error.
                        if ( IsNativeEdfChar( input[ _position ] ) ) {
                            AddEncodingWithLength( DataMatrixEncoding.Edifact, 1 );

                            valuesInEdfRemain++;
                            _position++;
                        } else {
                            var error = new ErrorInfo();
                            error.ErrorNumber = 20;
                            error.ErrorDescription = "The current input character '" + (char)input[ _position ] + "' (" + input[ _position ] + ") is not supported in the Edifact encodation mode.";
                            Error = error;
                            return null;
                        }
                    }

                    // Base256 has no grouping, so the look-ahead runs before every byte, and any
                    // other result switches mode at once.
                    if ( _currentEncoding == DataMatrixEncoding.Base256 ) {

                        var supposedEncodation = LookAheadTest( input );

                        if ( supposedEncodation != DataMatrixEncoding.Base256 ) {
                            _currentEncoding = supposedEncodation;
                            continue;
                        }

                        AddEncodingWithLength( DataMatrixEncoding.Base256, 1 );
                        _position++;
                    }
                }



            }

            return _encodings;
        }

        /// <summary>
        /// Resets the costs from the current mode, then adds costs one character at a time from
        /// _position. Once five characters are counted, StartTest is asked after each further
        /// character and its first non-null answer is returned. If the input ends first, EndOfData
        /// decides on the totals.
        /// </summary>
        private DataMatrixEncoding LookAheadTest ( BarcodeData input )
        {
            InitializeCount();

            for ( var lookAheadPosition = _position; lookAheadPosition < input.GetLength(); lookAheadPosition++ ) {
                ProcessAsciiCount( input[ lookAheadPosition ] );
                ProcessC40Count( input[ lookAheadPosition ] );
                ProcessTextCount( input[ lookAheadPosition ] );
                ProcessX12Count( input[ lookAheadPosition ] );
                ProcessEdfCount( input[ lookAheadPosition ] );
                ProcessB256Count( input[ lookAheadPosition ] );

                // Offsets 0 to 4 must all be counted before StartTest runs, so at least five
                // characters are always weighed.
                if ( ( lookAheadPosition - _position ) >= 4 ) {
                    var test = StartTest( input, lookAheadPosition );
                    if ( test.HasValue )
                        return test.Value;
                }
            }

            return EndOfData();
        }

        /// <summary>
        /// Sets the starting costs. Staying in the current mode costs 0. Switching to ASCII from
        /// another mode costs 1. Switching to any other mode costs 1 from ASCII or 2 from a
        /// non-ASCII mode, and Base256 costs 0.25 more. An encoding value not listed in the switch
        /// throws.
        /// </summary>
        private void InitializeCount ()
        {
            if ( _currentEncoding == DataMatrixEncoding.Ascii ) {
                _tAsciiEnd = 0;
                _tC40End = 1;
                _tTextEnd = 1;
                _tX12End = 1;
                _tEdfEnd = 1;
                _tBase256End = 1.25;
            } else {

                _tAsciiEnd = 1;
                _tC40End = 2;
                _tTextEnd = 2;
                _tX12End = 2;
                _tEdfEnd = 2;
                _tBase256End = 2.25;

                switch ( _currentEncoding ) {
                    case DataMatrixEncoding.C40:
                        _tC40End = 0;
                        break;
                    case DataMatrixEncoding.Text:
                        _tTextEnd = 0;
                        break;
                    case DataMatrixEncoding.X12:
                        _tX12End = 0;
                        break;
                    case DataMatrixEncoding.Edifact:
                        _tEdfEnd = 0;
                        break;
                    case DataMatrixEncoding.Base256:
                        _tBase256End = 0;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Rounds every total up to whole codewords and picks a mode. Example for "ABCDE" from
        /// ASCII: ASCII 5, C40 and X12 4.33 → 5, Edifact 4.75 → 5, Text 7.67 → 8, Base256 6.25 → 7.
        /// ASCII ties the minimum, so ASCII is chosen.
        /// </summary>
        private DataMatrixEncoding EndOfData ()
        {
            _tAsciiEnd = System.Math.Ceiling( _tAsciiEnd );
            _tC40End = System.Math.Ceiling( _tC40End );
            _tTextEnd = System.Math.Ceiling( _tTextEnd );
            _tX12End = System.Math.Ceiling( _tX12End );
            _tEdfEnd = System.Math.Ceiling( _tEdfEnd );
            _tBase256End = System.Math.Ceiling( _tBase256End );

            // ASCII wins ties. The other modes need a strict lead and are tested in the order
            // Base256, Edifact, Text, X12. C40 is the fallback when none of them leads, including
            // when C40 shares the minimum with another mode.
            if ( _tAsciiEnd <= MyExtensions.MyMin( _tC40End, _tTextEnd, _tX12End, _tEdfEnd, _tBase256End ) ) return DataMatrixEncoding.Ascii;
            if ( _tBase256End < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tTextEnd, _tX12End, _tEdfEnd ) ) return DataMatrixEncoding.Base256;
            if ( _tEdfEnd < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tTextEnd, _tX12End, _tBase256End ) ) return DataMatrixEncoding.Edifact;
            if ( _tTextEnd < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tX12End, _tEdfEnd, _tBase256End ) ) return DataMatrixEncoding.Text;
            if ( _tX12End < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tTextEnd, _tEdfEnd, _tBase256End ) ) return DataMatrixEncoding.X12;

            return DataMatrixEncoding.C40;
        }


        #region add to the counters
        /// <summary>
        /// Digits add half a codeword, so a pair shares one. Any other character first rounds a
        /// pending half up, then adds 1, or 2 when IsExtAscii holds. Example from 0: '1', '2', 'A'
        /// gives 0.5, then 1, then 2.
        /// </summary>
        private void ProcessAsciiCount ( int inputChar )
        {
            //if the character is a digit, it only needs half a byte, otherwise it's a full byte, plus extended ascii characters
            if ( inputChar.IsDigit() )
                _tAsciiEnd += 0.5;
            else if ( inputChar.IsExtAscii() )
                _tAsciiEnd = System.Math.Ceiling( _tAsciiEnd ) + 2;
            else
                _tAsciiEnd = System.Math.Ceiling( _tAsciiEnd ) + 1;
        }

        //separate methods for each encodation method to add to the counters

        private void ProcessC40Count ( int inputChar )
        {

            // Three native values fit in two codewords, so each costs 2/3. Other characters cost
            // twice that (4/3), and those for which IsExtAscii holds cost 8/3.
            if ( IsNativeC40Char( inputChar ) ) _tC40End += 2.0 / 3.0;
            else if ( inputChar.IsExtAscii() ) _tC40End += 8.0 / 3.0;
            else _tC40End += 4.0 / 3.0;
        }

        private void ProcessTextCount ( int inputChar )
        {

            // Same weights as C40, but measured against the Text native set.
            if ( IsNativeTextChar( inputChar ) ) _tTextEnd += 2.0 / 3.0;
            else if ( inputChar.IsExtAscii() ) _tTextEnd += 8.0 / 3.0;
            else _tTextEnd += 4.0 / 3.0;
        }

        private void ProcessX12Count ( int inputChar )
        {

            // X12 costs 2/3 for its native set. Other characters are weighted far higher (10/3, or
            // 13/3 when IsExtAscii holds).
            if ( IsNativeX12Char( inputChar ) ) _tX12End += 2.0 / 3.0;
            else if ( inputChar.IsExtAscii() ) _tX12End += 13.0 / 3.0;
            else _tX12End += 10.0 / 3.0;
        }

        private void ProcessEdfCount ( int inputChar )
        {

            // Edifact fits four values in three codewords, so a native character costs 3/4. Others
            // cost 13/4, or 17/4 when IsExtAscii holds.
            if ( IsNativeEdfChar( inputChar ) ) _tEdfEnd += 3.0 / 4.0;
            else if ( inputChar.IsExtAscii() ) _tEdfEnd += 17.0 / 4.0;
            else _tEdfEnd += 13.0 / 4.0;
        }

        private void ProcessB256Count ( int inputChar )
        {
            // Each byte costs one codeword, except the values 1001 and 2001, which cost 4.
            if ( inputChar == 1001 ||
                inputChar == 2001 )
                _tBase256End += 4;
            else
                _tBase256End += 1;
        }
        #endregion

        //now the logic for 'is a certain encodation starting here?'
        private DataMatrixEncoding? StartTest ( BarcodeData input, int currentCharPosition )
        {
            // A mode is chosen only when it leads the others by a full codeword. ASCII needs its
            // cost plus 1 to be at most every other cost, and the rest need strict leads, checked
            // in this order. A null result makes LookAheadTest count another character.
            if ( ( _tAsciiEnd + 1 ) <= MyExtensions.MyMin( _tC40End, _tTextEnd, _tX12End, _tEdfEnd, _tBase256End ) ) {
                return DataMatrixEncoding.Ascii;
            }

            // Base256 also wins when its cost plus 1 does not exceed the ASCII cost alone,
            // whatever the other modes cost.
            if ( ( ( _tBase256End + 1 ) <= _tAsciiEnd ) ||
                 ( ( _tBase256End + 1 ) < MyExtensions.MyMin( _tC40End, _tTextEnd, _tX12End, _tEdfEnd ) ) ) {
                return DataMatrixEncoding.Base256;
            }

            if ( ( _tEdfEnd + 1 ) < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tTextEnd, _tX12End, _tBase256End ) ) {
                return DataMatrixEncoding.Edifact;
            }

            if ( ( _tTextEnd + 1 ) < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tX12End, _tEdfEnd, _tBase256End ) ) {
                return DataMatrixEncoding.Text;
            }

            if ( ( _tX12End + 1 ) < MyExtensions.MyMin( _tAsciiEnd, _tC40End, _tTextEnd, _tEdfEnd, _tBase256End ) ) {
                return DataMatrixEncoding.X12;
            }

            // C40 must lead every mode except X12 by one codeword. Against X12 it wins when
            // cheaper. On a near tie (within 0.01), the input from currentCharPosition decides:
            // the first 13, 42 or 62 picks X12, the first character outside the X12 set picks C40,
            // and reaching the end picks C40.
            if ( ( _tC40End + 1 ) < MyExtensions.MyMin( _tAsciiEnd, _tTextEnd, _tEdfEnd, _tBase256End ) ) {
                if ( _tC40End < _tX12End ) return DataMatrixEncoding.C40;
                if ( System.Math.Abs( _tC40End - _tX12End ) < 0.01 ) {
                    for ( var p = currentCharPosition; p < input.GetLength(); p++ ) {
                        var inputChar = input[ p ];
                        var noC40 = !IsNativeX12Char( inputChar );
                        if ( IsX12TerminatorSeparator( inputChar ) ) return DataMatrixEncoding.X12;
                        if ( noC40 ) return DataMatrixEncoding.C40;
                    }
                    return DataMatrixEncoding.C40;
                }
            }

            return null;
        }


        #region native characters functions

        /// <summary>
        /// Characters with a single C40 value: digits, upper-case letters and 32.
        /// </summary>
        private static bool IsNativeC40Char ( int inputChar )
           => inputChar.IsDigit() ||
           inputChar.IsUpperCaseLetter() ||
           inputChar == 32;

        /// <summary>
        /// Text differs from C40 only in taking lower-case instead of upper-case letters.
        /// </summary>
        private static bool IsNativeTextChar ( int inputChar )
          => inputChar.IsDigit() ||
          inputChar.IsLowerCaseLetter() ||
          inputChar == 32;

        /// <summary>
        /// The X12 set is the C40 native set plus the three values of IsX12TerminatorSeparator.
        /// </summary>
        private static bool IsNativeX12Char ( int inputChar )
          => IsX12TerminatorSeparator( inputChar ) ||
          inputChar.IsDigit() ||
          inputChar.IsUpperCaseLetter() ||
          inputChar == 32;

        private static bool IsX12TerminatorSeparator ( int inputChar )
          => inputChar == 13 ||
          inputChar == 42 ||
          inputChar == 62;

        /// <summary>
        /// Edifact accepts the contiguous range 32 to 94 inclusive.
        /// </summary>
        private static bool IsNativeEdfChar ( int inputChar ) => inputChar >= 32 && inputChar <= 94;

        #endregion
    }
}
