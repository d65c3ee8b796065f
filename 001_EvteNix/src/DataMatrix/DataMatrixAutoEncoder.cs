/*
 * Splits the barcode data, from a start position onward, into runs of Data Matrix encodation modes
 * and returns them as an ordered list of mode and character count. ProcessData walks the input one
 * step at a time in the current mode. Where a switch is allowed, it calls LookAheadTest, which
 * resets the per-mode cost fields through InitializeCount, feeds each following character through
 * the Process...Count methods, and asks StartTest, or EndOfData at the end of input, which mode to
 * use. The cost fields, _currentPos and _currentEncoding are shared instance state, so every look
 * ahead starts from wherever the walk currently stands. A character the active mode cannot take
 * stops the walk, stores an ErrorInfo in Error and returns null.
 */
using System;
using System.Collections.Generic;

namespace EvteNix.DataMatrix
{
    internal class DataMatrixAutoEncoder
    {
        /// <summary>
        /// Holds the failure from ProcessData; it stays a fresh ErrorInfo when no character was
        /// rejected.
        /// </summary>
        public ErrorInfo Error { get; set; } = new ErrorInfo();

        /// <summary>
        /// Estimated codeword cost of the look-ahead span in each mode, counted from _currentPos;
        /// fractions carry partly filled digit pairs or C40, Text, X12 and EDIFACT groups until
        /// EndOfData rounds them up.
        /// </summary>
        private double _currentSizeAscii;
        private double _currentSizeC40;
        private double _currentSizeText;
        private double _currentSizeX12;
        private double _currentSizeEdf;
        private double _currentSizeB256;
        /// <summary>
        /// Mode the walk is in; InitializeCount reads it to decide which mode starts with no latch
        /// cost.
        /// </summary>
        private DataMatrixEncoding _currentEncoding = DataMatrixEncoding.Ascii;
        private readonly List<EncWithLength> _encodingsWithLength = new List<EncWithLength>();
        /// <summary>
        /// Index of the next unprocessed character; startPos lets the walk begin partway into the
        /// data.
        /// </summary>
        private int _currentPos;
        private readonly BarcodeData _data;

        public DataMatrixAutoEncoder(BarcodeData data, int startPos)
        {
            _data = data;
            _currentPos = startPos;
        }

        /// <summary>
        /// Counts of zero or less are dropped; when the last run has the same mode the count is
        /// added to lastEllem, otherwise a new run is appended.
        /// </summary>
        private void AddEncodingWithLength(DataMatrixEncoding encoding, int count)
        {
            if (count <= 0) return;
            for (int i = 0; i < 1; i++)
            {
                if (_encodingsWithLength.Count > 0)
                {
                    EncWithLength lastEllem = _encodingsWithLength[_encodingsWithLength.Count - 1];
                    if (lastEllem.Encoding == encoding)
                    {
                        lastEllem.CountOfCharacters += count;
                        break;
                    }
                }
                _encodingsWithLength.Add(new EncWithLength
                                         {
                                             Encoding = encoding,
                                             CountOfCharacters = count,
                                         });
            }
        }

        /// <summary>
        /// Each pass either consumes characters into the current mode's run, or changes
        /// _currentEncoding and continues without advancing, so the next pass reads the same
        /// character under the new mode.
        /// </summary>
        public List<EncWithLength> ProcessData()
        {
            BarcodeData data = _data;
            int length = data.GetLength();
            // Values emitted since entering each mode; a switch is tested only when the count
            // fills whole triples (quadruples for EDIFACT), and each count is reset on leaving its
            // mode.
            int c40Count = 0;
            int textCount = 0, x12Count = 0, edfCount = 0;
            while (_currentPos < length)
            {
                // An ECI marker and the value after it are taken as two ASCII characters and force
                // ASCII mode, whatever mode was active.
                if (data[_currentPos] == BarcodeData.EciMarker)
                {
                    AddEncodingWithLength(DataMatrixEncoding.Ascii, 2);
                    _currentPos += 2;
                    _currentEncoding = DataMatrixEncoding.Ascii;
                    continue;
                }
                if (_currentEncoding == DataMatrixEncoding.Ascii)
                {
                    // Two consecutive digits stay in ASCII without a look ahead; the bounds check
                    // keeps the pair test from reading past the last character.
                    if (_currentPos + 2 <= length && (MyExtensions.IsDigit(data[_currentPos]) && MyExtensions.IsDigit(data[_currentPos + 1])))
                    {
                        AddEncodingWithLength(DataMatrixEncoding.Ascii, 2);
                        _currentPos += 2;
                        continue;
                    }
                    DataMatrixEncoding newEncoding = LookAheadTest(data);
                    if (newEncoding != DataMatrixEncoding.Ascii)
                    {
                        _currentEncoding = newEncoding;
                        continue;
                    }
                    AddEncodingWithLength(DataMatrixEncoding.Ascii, 1);
                    _currentPos++;
                }
                else if (_currentEncoding == DataMatrixEncoding.C40)
                {
                    // Look ahead only on triple boundaries: after three plain values c40Count is 3
                    // and a switch can be tested, after two it cannot.
                    if (c40Count % 3 == 0)
                    {
                        var newEncoding = LookAheadTest(data);
                        if (newEncoding != DataMatrixEncoding.C40)
                        {
                            _currentEncoding = newEncoding;
                            c40Count = 0;
                            continue;
                        }
                    }
                    AddEncodingWithLength(DataMatrixEncoding.C40, 1);
                    // GetC40ValueForAscii can return several values for one character, so c40Count
                    // adds all of them to keep the triple boundary aligned with what is produced.
                    var charc = DataMatrixTextEncoder.GetC40ValueForAscii(data[_currentPos]);
                    if (charc == null)
                    {
                        var error = new ErrorInfo();
                        error.ErrorNumber = 20;
                        error.ErrorDescription = "Symbol Character: " + (char) data[_currentPos] + ", Decimal Value: " + data[_currentPos] + " cannot be encoded in C40";
                        Error = error;
                        return null;
                    }
                    c40Count += charc.Count;
                    _currentPos++;
                }
                else if (_currentEncoding == DataMatrixEncoding.Text)
                {
                    if (textCount % 3 == 0)
                    {
                        var newEncoding = LookAheadTest(data);
                        if (newEncoding != DataMatrixEncoding.Text)
                        {
                            _currentEncoding = newEncoding;
                            textCount = 0;
                            continue;
                        }
                    }
                    AddEncodingWithLength(DataMatrixEncoding.Text, 1);
                    var charc = DataMatrixTextEncoder.GetTextModeValueForAscii(data[_currentPos]);
                    if (charc == null)
                    {
                        var error = new ErrorInfo();
                        error.ErrorNumber = 20;
                        error.ErrorDescription = "Symbol Character: " + (char) data[_currentPos] + ", Decimal Value: " + data[_currentPos] + " cannot be encoded in C40";
                        Error = error;
                        return null;
                    }
                    textCount += charc.Count;
                    _currentPos++;
                }
                else if (_currentEncoding == DataMatrixEncoding.X12)
                {
                    if (x12Count % 3 == 0)
                    {
                        var newEncoding = LookAheadTest(data);
                        if (newEncoding != DataMatrixEncoding.X12)
                        {
                            _currentEncoding = newEncoding;
                            x12Count = 0;
                            continue;
                        }
                    }
                    // A character outside the X12 set is not consumed; the mode is re-chosen by
                    // look ahead from the same position.
                    if (IsNativeX12Char(data[_currentPos]))
                    {
                        AddEncodingWithLength(DataMatrixEncoding.X12, 1);
                        x12Count++;
                        _currentPos++;
                    }
                    else
                    {
                        _currentEncoding = LookAheadTest(data);
                        continue;
                    }
                }
                else if (_currentEncoding == DataMatrixEncoding.Edifact)
                {
                    // EDIFACT groups four values, so switches are tested every fourth character.
                    if (edfCount % 4 == 0)
                    {
                        var newEncoding = LookAheadTest(data);
                        if (newEncoding != DataMatrixEncoding.Edifact)
                        {
                            _currentEncoding = newEncoding;
                            edfCount = 0;
                            continue;
                        }
                    }
                    if (IsNativeEdfChar(data[_currentPos]))
                    {
                        AddEncodingWithLength(DataMatrixEncoding.Edifact, 1);
                        edfCount++;
                        _currentPos++;
                    }
                    else
                    {
                        var error = new ErrorInfo();
                        error.ErrorNumber = 20;
                        error.ErrorDescription = "Symbol Character: " + (char) data[_currentPos] + ", Decimal Value: " + data[_currentPos] + " cannot be encoded in C40";
                        Error = error;
                        return null;
                    }
                }
                else if (_currentEncoding == DataMatrixEncoding.Base256)
                {
                    // Base256 has no value grouping to complete, so it looks ahead before every
                    // character.
                    var newEncoding = LookAheadTest(data);
                    if (newEncoding != DataMatrixEncoding.Base256)
                    {
                        _currentEncoding = newEncoding;
                        continue;
                    }
                    AddEncodingWithLength(DataMatrixEncoding.Base256, 1);
                    _currentPos++;
                }
            }
            return _encodingsWithLength;
        }

        /// <summary>
        /// Estimates what each mode would cost from _currentPos onward and returns the mode to use.
        /// StartTest may decide early once five or more characters are counted; otherwise EndOfData
        /// decides on the whole remainder. With nothing left to read, EndOfData compares the
        /// starting costs from InitializeCount.
        /// </summary>
        private DataMatrixEncoding LookAheadTest(BarcodeData data)
        {
            InitializeCount();
            for (int pos = _currentPos; pos < data.GetLength(); pos++)
            {
                ProcessAsciiCount(data[pos]);
                ProcessC40Count(data[pos]);
                ProcessTextCount(data[pos]);
                ProcessX12Count(data[pos]);
                ProcessEdfCount(data[pos]);
                ProcessB256Count(data[pos]);
                if (pos - _currentPos >= 4)
                {
                    DataMatrixEncoding? test = StartTest(data, pos);
                    if (test != null)
                        return test.Value;
                }
            }
            return EndOfData();
        }

        /// <summary>
        /// Seeds each cost with the price of latching from the current mode: from ASCII the other
        /// modes cost 1 and Base256 1.25; from any other mode ASCII costs 1, the others 2 and
        /// Base256 2.25. The active mode is then zeroed.
        /// </summary>
        private void InitializeCount()
        {
            if (_currentEncoding == DataMatrixEncoding.Ascii)
            {
                _currentSizeAscii = 0;
                _currentSizeC40 = _currentSizeText = _currentSizeX12 = _currentSizeEdf = 1;
                _currentSizeB256 = 1.25;
            }
            else
            {
                _currentSizeAscii = 1;
                _currentSizeC40 = _currentSizeText = _currentSizeX12 = _currentSizeEdf = 2;
                _currentSizeB256 = 2.25;
            }
            switch (_currentEncoding)
            {
                case DataMatrixEncoding.Ascii:
                    break;
                case DataMatrixEncoding.C40:
                    _currentSizeC40 = 0;
                    break;
                case DataMatrixEncoding.Text:
                    _currentSizeText = 0;
                    break;
                case DataMatrixEncoding.X12:
                    _currentSizeX12 = 0;
                    break;
                case DataMatrixEncoding.Edifact:
                    _currentSizeEdf = 0;
                    break;
                case DataMatrixEncoding.Base256:
                    _currentSizeB256 = 0;
                    break;
                default:
                    // Reached only for an enum value outside the six handled modes.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rounds every cost up to whole codewords and picks ASCII if it is no larger than all the
        /// others. Any other mode must be strictly cheapest, tested as Base256, EDIFACT, Text, X12,
        /// with C40 taking what is left, including ties among non-ASCII modes. Example: ASCII 3,
        /// C40 2.67, Text 4, X12 2.67, EDIFACT 3.25 and Base256 4 round to 3, 3, 4, 3, 4, 4, and
        /// ASCII wins the tie.
        /// </summary>
        private DataMatrixEncoding EndOfData()
        {
            _currentSizeAscii = Math.Ceiling(_currentSizeAscii);
            _currentSizeC40 = Math.Ceiling(_currentSizeC40);
            _currentSizeText = Math.Ceiling(_currentSizeText);
            _currentSizeX12 = Math.Ceiling(_currentSizeX12);
            _currentSizeEdf = Math.Ceiling(_currentSizeEdf);
            _currentSizeB256 = Math.Ceiling(_currentSizeB256);
            if (_currentSizeAscii <= MyExtensions.MyMin(new[] { _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.Ascii;
            else if (_currentSizeB256 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeEdf }))
                return DataMatrixEncoding.Base256;
            else if (_currentSizeEdf < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeB256 }))
                return DataMatrixEncoding.Edifact;
            else if (_currentSizeText < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeX12, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.Text;
            else if (_currentSizeX12 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeText, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.X12;
            else return DataMatrixEncoding.C40;
        }

        /// <summary>
        /// A digit adds half a codeword, since ProcessData packs digit pairs. Any other character
        /// first rounds up to close an open pair, then adds 1, or 2 for an extended character.
        /// Example: from 0, '1' gives 0.5, then 'A' gives ceil(0.5) + 1 = 2.
        /// </summary>
        private void ProcessAsciiCount(int i)
        {
            if (MyExtensions.IsDigit(i))
            {
                _currentSizeAscii += 0.5;
            }
            else if (MyExtensions.IsExtAscii(i))
            {
                _currentSizeAscii = Math.Ceiling(_currentSizeAscii) + 2;
            }
            else
                _currentSizeAscii = Math.Ceiling(_currentSizeAscii) + 1;
        }
        /// <summary>
        /// Three values fill two codewords, so a native character costs 2/3, any other 4/3 and an
        /// extended one 8/3.
        /// </summary>
        private void ProcessC40Count(int i)
        {
            if (IsNativeC40Char(i))
            {
                _currentSizeC40 += 2.0 / 3.0;
            }
            else if (MyExtensions.IsExtAscii(i))
            {
                _currentSizeC40 += 8.0 / 3.0;
            }
            else
                _currentSizeC40 += 4.0 / 3.0;
        }
        /// <summary>
        /// Same weights as C40, but with lower-case letters native instead of upper-case.
        /// </summary>
        private void ProcessTextCount(int i)
        {
            if (IsNativeTextChar(i))
            {
                _currentSizeText += 2.0 / 3.0;
            }
            else if (MyExtensions.IsExtAscii(i))
            {
                _currentSizeText += 8.0 / 3.0;
            }
            else
                _currentSizeText += 4.0 / 3.0;
        }
        /// <summary>
        /// Non-native characters cost 10/3 or 13/3, more than in C40, so look ahead turns away from
        /// X12 when such characters follow.
        /// </summary>
        private void ProcessX12Count(int i)
        {
            if (IsNativeX12Char(i))
            {
                _currentSizeX12 += 2.0 / 3.0;
            }
            else if (MyExtensions.IsExtAscii(i))
            {
                _currentSizeX12 += 13.0 / 3.0;
            }
            else
                _currentSizeX12 += 10.0 / 3.0;
        }
        /// <summary>
        /// Four values fill three codewords, so a native character costs 3/4, others 13/4, or 17/4
        /// when extended.
        /// </summary>
        private void ProcessEdfCount(int i)
        {
            if (IsNativeEdfChar(i))
            {
                _currentSizeEdf += 3.0 / 4.0;
            }
            else if (MyExtensions.IsExtAscii(i))
            {
                _currentSizeEdf += 17.0 / 4.0;
            }
            else
                _currentSizeEdf += 13.0 / 4.0;
        }
        /// <summary>
        /// One codeword per byte, but FunctionChar1 and EciMarker cost 4 each.
        /// </summary>
        private void ProcessB256Count(int i)
        {
            switch (i)
            {
                case BarcodeData.FunctionChar1:
                case BarcodeData.EciMarker:
                    _currentSizeB256 += 4;
                    break;
                default:
                    _currentSizeB256++;
                    break;
            }
        }

        /// <summary>
        /// Early decision during look ahead: a mode wins only by beating the others by at least one
        /// codeword (ASCII and Base256 accept ties), checked as ASCII, Base256, EDIFACT, Text, X12,
        /// C40. Null means keep reading. The C40 test leaves X12 out of its minimum and settles
        /// that pair below, returning null when C40 costs more than X12.
        /// </summary>
        private DataMatrixEncoding? StartTest(BarcodeData data, int pos)
        {
            if (_currentSizeAscii + 1 <= MyExtensions.MyMin(new[] { _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.Ascii;
            else if (_currentSizeB256 + 1 <= _currentSizeAscii || _currentSizeB256 + 1 < MyExtensions.MyMin(new[] { _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeEdf }))
                return DataMatrixEncoding.Base256;
            else if (_currentSizeEdf + 1 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeText, _currentSizeX12, _currentSizeB256 }))
                return DataMatrixEncoding.Edifact;
            else if (_currentSizeText + 1 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeX12, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.Text;
            else if (_currentSizeX12 + 1 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeC40, _currentSizeText, _currentSizeEdf, _currentSizeB256 }))
                return DataMatrixEncoding.X12;
            else if (_currentSizeC40 + 1 < MyExtensions.MyMin(new[] { _currentSizeAscii, _currentSizeText, _currentSizeEdf, _currentSizeB256 }))
            {
                if (_currentSizeC40 < _currentSizeX12)
                    return DataMatrixEncoding.C40;
                // The 0.01 tolerance absorbs rounding from adding thirds. On a tie the data from
                // pos decides: the first X12 terminator or separator selects X12, the first
                // character outside X12 selects C40, and reaching the end selects C40.
                if (Math.Abs(_currentSizeC40 - _currentSizeX12) < 0.01)
                {
                    int length = data.GetLength();
                    for (int i = pos; i < length; i++)
                    {
                        int c = data[i];
                        bool notNativeX12Char = !IsNativeX12Char(c);
                        // This test must come first because those characters also count as native
                        // X12.
                        if (IsX12TerminatorSeparator(c))
                            return DataMatrixEncoding.X12;
                        if (notNativeX12Char)
                            return DataMatrixEncoding.C40;
                    }
                    return DataMatrixEncoding.C40;
                }
            }
            return null;
        }

        private static bool IsNativeC40Char(int i)
        {
            return MyExtensions.IsDigit(i) || MyExtensions.IsUpperCaseLetter(i) || i == 32;
        }

        private static bool IsNativeTextChar(int i)
        {
            return MyExtensions.IsDigit(i) || MyExtensions.IsLowerCaseLetter(i) || i == 32;
        }

        /// <summary>
        /// The X12 native set is the C40 native set plus the three codes IsX12TerminatorSeparator
        /// accepts.
        /// </summary>
        private static bool IsNativeX12Char(int i)
        {
            return IsX12TerminatorSeparator(i) || MyExtensions.IsDigit(i) || MyExtensions.IsUpperCaseLetter(i) || i == 32;
        }

        private static bool IsX12TerminatorSeparator(int i)
        {
            return i == 13 || i == 42 || i == 62;
        }

        private static bool IsNativeEdfChar(int i)
        {
            // Codes 32 through 94 inclusive.
            return i >= 32 && i <= 94;
        }
    }
}
