using System;
using System.Collections.Generic;
using System.Text;

namespace EvteNix.QrCode
{
  /// <summary>
  /// QR Code encoder after ISO/IEC 18004: versions 1 to 40 of QR Code and, as versions 41 to 44, Micro QR M1 to M4.
  /// The symbol comes back as a four-bit font string: 2 x 2 modules per character.
  /// </summary>
  internal class QrCode
  {
    private const int NumericMode = 0;
    private const int AlphanumericMode = 1;
    private const int ByteMode = 2;
    private const string AlphanumericChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

    // Error correction codewords per block and number of blocks, by level (L, M, Q, H) and version (index 0 unused).
    private static readonly int[][] EcCodewordsPerBlock =
    {
      new[] { 0, 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
      new[] { 0, 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
      new[] { 0, 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
      new[] { 0, 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
    };

    private static readonly int[][] EcBlocks =
    {
      new[] { 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
      new[] { 0, 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
      new[] { 0, 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
      new[] { 0, 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 },
    };

    // Codewords of each version, data and error correction (index 0 unused).
    private static readonly int[] TotalCodewords =
    {
      0, 26, 44, 70, 100, 134, 172, 196, 242, 292, 346, 404, 466, 532, 581, 655, 733, 815, 901, 991, 1085,
      1156, 1258, 1364, 1474, 1588, 1706, 1828, 1921, 2051, 2185, 2323, 2465, 2611, 2761, 2876, 3034, 3196, 3362, 3532, 3706
    };

    // Rows and columns of the alignment pattern centres (ISO/IEC 18004, Annex E).
    private static readonly int[][] AlignmentCentres =
    {
      new int[0], new int[0], new[] { 6, 18 }, new[] { 6, 22 }, new[] { 6, 26 }, new[] { 6, 30 }, new[] { 6, 34 },
      new[] { 6, 22, 38 }, new[] { 6, 24, 42 }, new[] { 6, 26, 46 }, new[] { 6, 28, 50 }, new[] { 6, 30, 54 },
      new[] { 6, 32, 58 }, new[] { 6, 34, 62 }, new[] { 6, 26, 46, 66 }, new[] { 6, 26, 48, 70 }, new[] { 6, 26, 50, 74 },
      new[] { 6, 30, 54, 78 }, new[] { 6, 30, 56, 82 }, new[] { 6, 30, 58, 86 }, new[] { 6, 34, 62, 90 },
      new[] { 6, 28, 50, 72, 94 }, new[] { 6, 26, 50, 74, 98 }, new[] { 6, 30, 54, 78, 102 }, new[] { 6, 28, 54, 80, 106 },
      new[] { 6, 32, 58, 84, 110 }, new[] { 6, 30, 58, 86, 114 }, new[] { 6, 34, 62, 90, 118 },
      new[] { 6, 26, 50, 74, 98, 122 }, new[] { 6, 30, 54, 78, 102, 126 }, new[] { 6, 26, 52, 78, 104, 130 },
      new[] { 6, 30, 56, 82, 108, 134 }, new[] { 6, 34, 60, 86, 112, 138 }, new[] { 6, 30, 58, 86, 114, 142 },
      new[] { 6, 34, 62, 90, 118, 146 }, new[] { 6, 30, 54, 78, 102, 126, 150 }, new[] { 6, 24, 50, 76, 102, 128, 154 },
      new[] { 6, 28, 54, 80, 106, 132, 158 }, new[] { 6, 32, 58, 84, 110, 136, 162 }, new[] { 6, 26, 54, 82, 110, 138, 166 },
      new[] { 6, 30, 58, 86, 114, 142, 170 }
    };

    // Micro QR M1 to M4: data bits and error correction codewords by level (L, M, Q); M1 has error detection only.
    private static readonly int[][] MicroDataBits = { new[] { 20 }, new[] { 40, 32 }, new[] { 84, 68 }, new[] { 128, 112, 80 } };
    private static readonly int[][] MicroEcCodewords = { new[] { 2 }, new[] { 5, 6 }, new[] { 6, 8 }, new[] { 8, 10, 14 } };

    // The QR Code masks that Micro QR masks 0 to 3 are.
    private static readonly int[] MicroMasks = { 1, 4, 6, 7 };

    // The format information's level bits for L, M, Q, H.
    private static readonly int[] FormatLevelBits = { 1, 0, 3, 2 };

    // GF(256) with the field polynomial 0x11D: Antilog[i] is 2^i.
    private static readonly int[] Antilog = new int[255];
    private static readonly int[] Log = new int[256];

    static QrCode()
    {
      for (int i = 0, power = 1; i < 255; i++)
      {
        Antilog[i] = power;
        Log[power] = i;
        power = power < 128 ? power << 1 : power << 1 ^ 0x11D;
      }
    }

    private bool[,] _modules;
    private bool[,] _isFunction;
    private int _size;

    /// <summary>
    /// 1 to 40 for QR Code, 41 to 44 for Micro QR M1 to M4: the smallest symbol to use.
    /// </summary>
    public int QrCodeVersion { get; set; } = 1;

    /// <summary>
    /// 1 to 4: L, M, Q, H.
    /// </summary>
    public int ErrorCorrectionLevel { get; set; } = 1;

    /// <summary>
    /// True hands the text to BarcodeData for its escape sequences; false encodes each character as it is.
    /// </summary>
    public bool AllowSpecialChars { get; set; } = true;

    public Fnc1Mode Fnc1Mode { get; set; } = Fnc1Mode.None;

    private int _borderWidth;
    /// <summary>
    /// Width in modules of the dark border around the symbol.
    /// </summary>
    public int BorderWidth
    {
      get { return _borderWidth; }
      set { _borderWidth = Math.Max(value, 0); }
    }

    private int _quietZoneWidth;
    /// <summary>
    /// Width in modules of the light space around the symbol, inside the border; at least 1 where there is a border.
    /// </summary>
    public int QuietZoneWidth
    {
      get { return BorderWidth > 0 ? Math.Max(_quietZoneWidth, 1) : _quietZoneWidth; }
      set { _quietZoneWidth = Math.Max(value, 0); }
    }

    /// <summary>
    /// Encoding of the characters into bytes; null takes each character's own code.
    /// </summary>
    public Encoding CharacterOutputEncoding { get; set; } = Encoding.UTF8;

    /// <summary>
    /// Text placed between the output lines.
    /// </summary>
    public string LineTerminator { get; set; } = "\r\n";

    public ErrorInfo Error { get; set; } = new ErrorInfo();

    /// <summary>
    /// Encodes the text into a QR Code font string, or returns "" and sets Error.
    /// </summary>
    public string Encode(string text)
    {
      Error.SetNone();
      if (string.IsNullOrEmpty(text))
        return Fail(1, ErrorDesc.EmptyInput);

      int version = QrCodeVersion > 44 ? 40 : Math.Max(QrCodeVersion, 1);
      int level = Math.Min(Math.Max(ErrorCorrectionLevel, 1), 4);
      bool micro = version > 40;
      Fnc1Mode fnc1 = Fnc1Mode;

      if (fnc1 == Fnc1Mode.First)
      {
        text = Gs1128.GetAsQrInputString(text);
        if (string.IsNullOrEmpty(text))
          return Fail(2, ErrorDesc.Gs1TranslationFailed);
      }

      List<int> data = GetData(text);
      if (data == null)
        return "";
      if (data[0] == BarcodeData.QrModeFnc1FirstPosition || data[0] == BarcodeData.QrModeFnc1SecondPosition)
      {
        fnc1 = data[0] == BarcodeData.QrModeFnc1FirstPosition ? Fnc1Mode.First : Fnc1Mode.Second;
        data.RemoveAt(0);
      }
      if (micro && fnc1 != Fnc1Mode.None)
        return Fail(6, ErrorDesc.NoFnc1InMicroQr);

      int applicationIndicator = 0;
      if (fnc1 == Fnc1Mode.Second)
      {
        if (data.Count >= 2 && data[0].IsDigit() && data[1].IsDigit())
        {
          applicationIndicator = (data[0] - '0') * 10 + data[1] - '0';
          data.RemoveRange(0, 2);
        }
        else if (data.Count >= 1 && (data[0].IsUpperCaseLetter() || data[0].IsLowerCaseLetter()))
        {
          applicationIndicator = data[0] + 100;
          data.RemoveAt(0);
        }
        else
          return Fail(7, ErrorDesc.InvalidApplicationIndicator);
      }
      for (int i = 0; i < data.Count; i++)
      {
        if (data[i] == BarcodeData.Fnc1ForCode128)
          data[i] = 0x1D;     // the FNC1 separator of GS1 data is GS
        else if (data[i] < 0 || data[i] > 255)
          return Fail(3, ErrorDesc.InvalidCharacter);
      }

      if (micro && (level == 4 || (version > 41 && level > MicroDataBits[version - 41].Length)))
        return Fail(5, ErrorDesc.LevelNotInMicroQr);

      for (int v = version; v <= (micro ? 44 : 40); v++)
      {
        if (v > 41 && level > MicroDataBits[v - 41].Length)
          continue;
        List<bool> bits = BuildBitStream(data, v, fnc1, applicationIndicator);
        if (bits != null && bits.Count <= DataCapacityBits(v, level))
        {
          BuildMatrix(v, level, bits);
          return EncodeIntoFontFourBit();
        }
      }
      return Fail(4, ErrorDesc.DataTooLong);
    }

    /// <summary>
    /// Prepares human-readable text of GS1 data.
    /// </summary>
    public static string FormatGs1Text(string text, Gs1AiTextFormat format, bool multiLine = false)
    {
      return Gs1128.EncodeText(text, format, multiLine);
    }

    private string Fail(int number, string description)
    {
      Error = new ErrorInfo { ErrorNumber = number, ErrorDescription = description };
      return "";
    }

    private List<int> GetData(string text)
    {
      List<int> data;
      if (AllowSpecialChars)
      {
        var barcodeData = new BarcodeData(BarcodeData.Symbology.QrCode) { CharacterOutputEncoding = CharacterOutputEncoding };
        barcodeData.Set(text, true);
        data = barcodeData.TheInts;
      }
      else
      {
        data = new List<int>();
        foreach (char c in text)
        {
          if (CharacterOutputEncoding == null)
            data.Add(c);
          else
            foreach (byte b in CharacterOutputEncoding.GetBytes(c.ToString()))
              data.Add(b);
        }
      }
      if (data.Count == 0)
      {
        Fail(3, ErrorDesc.NoData);
        return null;
      }
      return data;
    }

    #region bit stream

    private static bool IsMicro(int version)
    {
      return version > 40;
    }

    private static bool HasMode(int version, int mode)
    {
      return !IsMicro(version) || version - 41 >= mode;
    }

    private static int ModeIndicatorBits(int version)
    {
      return IsMicro(version) ? version - 41 : 4;
    }

    private static int ModeIndicator(int version, int mode)
    {
      return IsMicro(version) ? mode : 1 << mode;
    }

    private static int CountBits(int version, int mode)
    {
      if (IsMicro(version))
        return version - 40 + (mode == NumericMode ? 2 : 1);
      int range = version < 10 ? 0 : version < 27 ? 1 : 2;
      switch (mode)
      {
        case NumericMode: return 10 + 2 * range;
        case AlphanumericMode: return 9 + 2 * range;
        default: return range == 0 ? 8 : 16;
      }
    }

    private static bool CanEncode(int mode, int value, bool fnc1)
    {
      switch (mode)
      {
        case NumericMode: return value >= '0' && value <= '9';
        // in FNC1 modes '%' stands for FNC1 in alphanumeric mode, so a '%' of the data goes in byte mode
        case AlphanumericMode: return value < 128 && AlphanumericChars.IndexOf((char)value) >= 0 && !(fnc1 && value == '%');
        default: return true;
      }
    }

    private static int DataBits(int mode, int count)
    {
      switch (mode)
      {
        case NumericMode: return count / 3 * 10 + (count % 3 == 0 ? 0 : count % 3 * 3 + 1);
        case AlphanumericMode: return count / 2 * 11 + count % 2 * 6;
        default: return count * 8;
      }
    }

    private static int DataCapacityBits(int version, int level)
    {
      if (IsMicro(version))
        return MicroDataBits[version - 41][version == 41 ? 0 : level - 1];
      return (TotalCodewords[version] - EcCodewordsPerBlock[level - 1][version] * EcBlocks[level - 1][version]) * 8;
    }

    private static void AppendBits(List<bool> bits, int value, int count)
    {
      for (int i = count - 1; i >= 0; i--)
        bits.Add(((value >> i) & 1) != 0);
    }

    /// <summary>
    /// The data as mode segments of this version, chosen to keep the bit stream short; null when the version
    /// cannot encode a character.
    /// </summary>
    private static List<bool> BuildBitStream(List<int> data, int version, Fnc1Mode fnc1, int applicationIndicator)
    {
      var bits = new List<bool>();
      if (fnc1 == Fnc1Mode.First)
        AppendBits(bits, 5, 4);
      else if (fnc1 == Fnc1Mode.Second)
      {
        AppendBits(bits, 9, 4);
        AppendBits(bits, applicationIndicator, 8);
      }

      int[] modes = ChooseModes(data, version, fnc1 != Fnc1Mode.None);
      if (modes == null)
        return null;

      for (int start = 0; start < data.Count;)
      {
        int mode = modes[start];
        int end = start;
        int maxCount = (1 << CountBits(version, mode)) - 1;
        while (end < data.Count && modes[end] == mode && end - start < maxCount)
          end++;

        AppendBits(bits, ModeIndicator(version, mode), ModeIndicatorBits(version));
        AppendBits(bits, end - start, CountBits(version, mode));
        if (mode == NumericMode)
        {
          for (int i = start; i < end; i += 3)
          {
            int n = Math.Min(3, end - i);
            int value = 0;
            for (int j = i; j < i + n; j++)
              value = value * 10 + data[j] - '0';
            AppendBits(bits, value, n * 3 + 1);
          }
        }
        else if (mode == AlphanumericMode)
        {
          for (int i = start; i < end; i += 2)
          {
            int value = AlphanumericChars.IndexOf((char)data[i]);
            if (i + 1 < end)
              AppendBits(bits, value * 45 + AlphanumericChars.IndexOf((char)data[i + 1]), 11);
            else
              AppendBits(bits, value, 6);
          }
        }
        else
        {
          for (int i = start; i < end; i++)
            AppendBits(bits, data[i], 8);
        }
        start = end;
      }
      return bits;
    }

    /// <summary>
    /// The mode of each character for the shortest bit stream, counted over states of a mode and a group's place.
    /// </summary>
    private static int[] ChooseModes(List<int> data, int version, bool fnc1)
    {
      int[][] groupBits = { new[] { 4, 3, 3 }, new[] { 6, 5 }, new[] { 8 } };   // 3 digits take 10 bits, 2 alphanumerics 11
      const int Start = 9, Unreachable = int.MaxValue / 2;   // the states: mode * 3 + place, and Start
      int n = data.Count;
      int[,] previous = new int[n, Start];
      int[] bits = new int[Start + 1];
      for (int i = 0; i < n; i++)
      {
        int[] next = new int[Start + 1];
        for (int state = 0; state <= Start; state++)
          next[state] = Unreachable;
        for (int mode = 0; mode < 3; mode++)
          for (int state = i == 0 ? Start : 0; state <= Start && HasMode(version, mode) && CanEncode(mode, data[i], fnc1); state++)
          {
            if (bits[state] >= Unreachable)
              continue;
            // the character goes on with its mode's segment, or begins one
            bool goesOn = state / 3 == mode;
            int place = goesOn ? state % 3 : 0;
            int following = mode * 3 + (place + 1) % groupBits[mode].Length;
            int cost = bits[state] + groupBits[mode][place] + (goesOn ? 0 : ModeIndicatorBits(version) + CountBits(version, mode));
            if (cost < next[following] || goesOn && cost == next[following])
            {
              next[following] = cost;
              previous[i, following] = state;
            }
          }
        bits = next;
      }

      int best = 0;
      for (int state = 1; state < Start; state++)
        if (bits[state] < bits[best])
          best = state;
      if (bits[best] >= Unreachable)
        return null;

      int[] modes = new int[n];
      for (int i = n - 1; i >= 0; i--)
      {
        modes[i] = best / 3;
        best = previous[i, best];
      }
      return modes;
    }

    #endregion

    #region codewords

    private static byte[] GetDataCodewords(List<bool> bits, int version, int level)
    {
      int capacity = DataCapacityBits(version, level);
      int terminator = IsMicro(version) ? 3 + 2 * (version - 41) : 4;
      AppendBits(bits, 0, Math.Min(terminator, capacity - bits.Count));
      while (bits.Count % 8 != 0)
        bits.Add(false);

      byte[] codewords = new byte[(capacity + 7) / 8];
      for (int i = 0; i < bits.Count; i++)
        if (bits[i])
          codewords[i / 8] |= (byte)(0x80 >> (i % 8));
      // pad codewords alternate 11101100 and 00010001; a last four-bit codeword (M1, M3) stays 0000
      int last = capacity % 8 == 0 ? codewords.Length : codewords.Length - 1;
      for (int i = bits.Count / 8, pad = 0; i < last; i++, pad++)
        codewords[i] = (byte)(pad % 2 == 0 ? 0xEC : 0x11);
      return codewords;
    }

    private static int GfProduct(int x, int y)
    {
      return x == 0 || y == 0 ? 0 : Antilog[(Log[x] + Log[y]) % 255];
    }

    /// <summary>
    /// Reed-Solomon error correction codewords: the remainder of data * x^degree by (x - 2^0)...(x - 2^(degree-1)).
    /// </summary>
    private static byte[] ReedSolomon(byte[] data, int offset, int length, int degree)
    {
      // the generator's coefficients, of x^degree first
      int[] generator = new int[degree + 1];
      generator[0] = 1;
      for (int root = 0; root < degree; root++)
        for (int j = root + 1; j > 0; j--)
          generator[j] ^= GfProduct(generator[j - 1], Antilog[root]);

      // long division, a codeword at a time
      byte[] dividend = new byte[length + degree];
      Array.Copy(data, offset, dividend, 0, length);
      for (int i = 0; i < length; i++)
        if (dividend[i] != 0)
          for (int j = 1; j <= degree; j++)
            dividend[i + j] ^= (byte)GfProduct(generator[j], dividend[i]);

      byte[] result = new byte[degree];
      Array.Copy(dividend, length, result, 0, degree);
      return result;
    }

    /// <summary>
    /// The bits to place: data and error correction codewords, interleaved by block for QR Code.
    /// </summary>
    private static List<bool> GetCodewordBits(byte[] data, int version, int level)
    {
      var bits = new List<bool>();
      if (IsMicro(version))
      {
        int dataBits = DataCapacityBits(version, level);
        byte[] ec = ReedSolomon(data, 0, data.Length, MicroEcCodewords[version - 41][version == 41 ? 0 : level - 1]);
        for (int i = 0; i < dataBits; i++)
          bits.Add((data[i / 8] & (0x80 >> (i % 8))) != 0);
        foreach (byte b in ec)
          AppendBits(bits, b, 8);
        return bits;
      }

      int blocks = EcBlocks[level - 1][version];
      int ecLength = EcCodewordsPerBlock[level - 1][version];
      int shortDataLength = data.Length / blocks;
      int shortBlocks = blocks - data.Length % blocks;

      var blockData = new List<byte[]>();
      var blockEc = new List<byte[]>();
      for (int i = 0, offset = 0; i < blocks; i++)
      {
        int length = shortDataLength + (i < shortBlocks ? 0 : 1);
        byte[] block = new byte[length];
        Array.Copy(data, offset, block, 0, length);
        blockData.Add(block);
        blockEc.Add(ReedSolomon(data, offset, length, ecLength));
        offset += length;
      }
      for (int i = 0; i <= shortDataLength; i++)
        for (int j = 0; j < blocks; j++)
          if (i < blockData[j].Length)
            AppendBits(bits, blockData[j][i], 8);
      for (int i = 0; i < ecLength; i++)
        for (int j = 0; j < blocks; j++)
          AppendBits(bits, blockEc[j][i], 8);
      return bits;
    }

    #endregion

    #region matrix

    private void SetFunction(int x, int y, bool dark)
    {
      _modules[y, x] = dark;
      _isFunction[y, x] = true;
    }

    private void BuildMatrix(int version, int level, List<bool> bits)
    {
      bool micro = IsMicro(version);
      _size = micro ? 2 * (version - 40) + 9 : 4 * version + 17;
      _modules = new bool[_size, _size];
      _isFunction = new bool[_size, _size];

      DrawFunctionPatterns(version, micro);
      DrawCodewords(GetCodewordBits(GetDataCodewords(bits, version, level), version, level), micro);

      // the mask with the best score: lowest penalty for QR Code, highest edge score for Micro QR
      int best = -1;
      int bestScore = 0;
      for (int mask = 0; mask < (micro ? 4 : 8); mask++)
      {
        ApplyMask(micro ? MicroMasks[mask] : mask);
        DrawFormatBits(version, level, mask);
        int score = micro ? MicroScore() : -Penalty();
        if (best < 0 || score > bestScore)
        {
          best = mask;
          bestScore = score;
        }
        ApplyMask(micro ? MicroMasks[mask] : mask);
      }
      ApplyMask(micro ? MicroMasks[best] : best);
      DrawFormatBits(version, level, best);
    }

    private void DrawFunctionPatterns(int version, bool micro)
    {
      DrawFinder(0, 0);
      if (!micro)
      {
        DrawFinder(_size - 7, 0);
        DrawFinder(0, _size - 7);
        foreach (int row in AlignmentCentres[version])
          foreach (int column in AlignmentCentres[version])
            if (!_isFunction[row, column])   // none on the finder patterns
              for (int y = -2; y <= 2; y++)
                for (int x = -2; x <= 2; x++)
                  SetFunction(column + x, row + y, Math.Abs(x) == 2 || Math.Abs(y) == 2 || x == 0 && y == 0);
      }

      // timing patterns between the separators
      int timing = micro ? 0 : 6;
      for (int i = 8; i < (micro ? _size : _size - 8); i++)
      {
        SetFunction(timing, i, i % 2 == 0);
        SetFunction(i, timing, i % 2 == 0);
      }
      DrawFormatBits(version, 1, 0);   // reserves the format areas

      if (version >= 7 && !micro)
      {
        // bit 0 first, three a row, left of the top right finder; mirrored above the bottom left one
        int versionBits = BchCode(version, 6, 0x1F25, 12);
        int bit = 0;
        for (int row = 0; row < 6; row++)
          for (int column = _size - 11; column < _size - 8; column++, bit++)
          {
            SetFunction(column, row, Bit(versionBits, bit));
            SetFunction(row, column, Bit(versionBits, bit));
          }
      }
    }

    // A finder pattern from (left, top): a dark 7 x 7 ring round a dark 3 x 3 square, in its light separator.
    private void DrawFinder(int left, int top)
    {
      for (int row = -1; row <= 7; row++)
        for (int column = -1; column <= 7; column++)
          if (left + column >= 0 && left + column < _size && top + row >= 0 && top + row < _size)
            SetFunction(left + column, top + row, row >= 0 && row <= 6 && column >= 0 && column <= 6
              && (row % 6 == 0 || column % 6 == 0 || row >= 2 && row <= 4 && column >= 2 && column <= 4));
    }

    // The data bits and their remainder by the generator polynomial.
    private static int BchCode(int data, int dataBits, int generator, int checkBits)
    {
      int remainder = data << checkBits;
      for (int bit = dataBits + checkBits - 1; bit >= checkBits; bit--)
        if (Bit(remainder, bit))
          remainder ^= generator << (bit - checkBits);
      return data << checkBits | remainder;
    }

    private void DrawFormatBits(int version, int level, int mask)
    {
      bool micro = IsMicro(version);
      int data = micro
        ? (version == 41 ? 0 : 2 * (version - 40) - 3 + level - 1) << 2 | mask
        : FormatLevelBits[level - 1] << 3 | mask;
      int bits = BchCode(data, 5, 0x537, 10) ^ (micro ? 0x4445 : 0x5412);

      // bit 14 first, round the top left finder: along row 8, up column 8, over the timing pattern
      int timing = micro ? 0 : 6;
      int bit = 14;
      for (int x = 0; x <= 8; x++)
        if (x != timing)
          SetFunction(x, 8, Bit(bits, bit--));
      for (int y = 7; y >= 0; y--)
        if (y != timing)
          SetFunction(8, y, Bit(bits, bit--));
      if (micro)
        return;

      // the second copy: bit 14 at the foot of column 8, bit 0 at the right end of row 8
      for (int y = _size - 1; y >= _size - 7; y--)
        SetFunction(8, y, Bit(bits, y - _size + 15));
      for (int x = _size - 8; x < _size; x++)
        SetFunction(x, 8, Bit(bits, _size - 1 - x));
      SetFunction(8, _size - 8, true);   // the dark module
    }

    private static bool Bit(int value, int index)
    {
      return ((value >> index) & 1) != 0;
    }

    /// <summary>
    /// Places the bits in columns two modules wide from the right, up and down in turn, right module first, where no
    /// function pattern is; QR Code's vertical timing column is passed over.
    /// </summary>
    private void DrawCodewords(List<bool> bits, bool micro)
    {
      int next = 0;
      bool upwards = true;
      for (int right = _size - 1; right > 0; right -= 2)
      {
        if (!micro && right == 6)
          right--;
        for (int step = 0; step < _size; step++)
        {
          int y = upwards ? _size - 1 - step : step;
          for (int x = right; x >= right - 1; x--)
            if (!_isFunction[y, x])
              _modules[y, x] = next < bits.Count && bits[next++];
        }
        upwards = !upwards;
      }
    }

    private void ApplyMask(int mask)
    {
      for (int y = 0; y < _size; y++)
        for (int x = 0; x < _size; x++)
        {
          bool invert;
          switch (mask)
          {
            case 0: invert = (x + y) % 2 == 0; break;
            case 1: invert = y % 2 == 0; break;
            case 2: invert = x % 3 == 0; break;
            case 3: invert = (x + y) % 3 == 0; break;
            case 4: invert = (x / 3 + y / 2) % 2 == 0; break;
            case 5: invert = x * y % 2 + x * y % 3 == 0; break;
            case 6: invert = (x * y % 2 + x * y % 3) % 2 == 0; break;
            default: invert = ((x + y) % 2 + x * y % 3) % 2 == 0; break;
          }
          if (invert && !_isFunction[y, x])
            _modules[y, x] = !_modules[y, x];
        }
    }

    private int MicroScore()
    {
      int right = 0, bottom = 0;
      for (int i = 1; i < _size; i++)
      {
        if (_modules[i, _size - 1]) right++;
        if (_modules[_size - 1, i]) bottom++;
      }
      return right <= bottom ? right * 16 + bottom : bottom * 16 + right;
    }

    private bool Module(int x, int y, bool columns)
    {
      if (x < 0 || x >= _size)
        return false;
      return columns ? _modules[x, y] : _modules[y, x];
    }

    /// <summary>
    /// The penalty of ISO/IEC 18004 for a masked symbol: runs, blocks, finder-like patterns and dark proportion.
    /// </summary>
    private int Penalty()
    {
      int penalty = 0;
      int dark = 0;
      bool[] finderLike = { true, false, true, true, true, false, true };
      for (int pass = 0; pass < 2; pass++)
      {
        bool columns = pass == 1;
        for (int y = 0; y < _size; y++)
        {
          int run = 1;
          for (int x = 1; x <= _size; x++)
          {
            if (x < _size && Module(x, y, columns) == Module(x - 1, y, columns))
              run++;
            else
            {
              if (run >= 5)
                penalty += run - 2;
              run = 1;
            }
          }
          for (int x = 0; x + 7 <= _size; x++)
          {
            bool match = true;
            for (int k = 0; k < 7 && match; k++)
              match = Module(x + k, y, columns) == finderLike[k];
            if (!match)
              continue;
            bool lightBefore = true, lightAfter = true;
            for (int k = 1; k <= 4; k++)
            {
              lightBefore &= !Module(x - k, y, columns);
              lightAfter &= !Module(x + 6 + k, y, columns);
            }
            if (lightBefore || lightAfter)
              penalty += 40;
          }
        }
      }
      for (int y = 0; y < _size; y++)
        for (int x = 0; x < _size; x++)
        {
          if (_modules[y, x])
            dark++;
          if (x + 1 < _size && y + 1 < _size && _modules[y, x] == _modules[y, x + 1]
              && _modules[y, x] == _modules[y + 1, x] && _modules[y, x] == _modules[y + 1, x + 1])
            penalty += 3;
        }
      int total = _size * _size;
      penalty += Math.Abs(dark * 20 - total * 10) / total * 10;
      return penalty;
    }

    #endregion

    /// <summary>
    /// The symbol with quiet zone and border as font characters: 2 x 2 modules each, value 8 top left, 4 top right,
    /// 2 bottom left, 1 bottom right, character 32 + value; rows joined by LineTerminator.
    /// </summary>
    private string EncodeIntoFontFourBit()
    {
      int margin = QuietZoneWidth + BorderWidth;
      int width = _size + 2 * margin;

      bool Dark(int x, int y)
      {
        if (x >= width || y >= width)
          return false;
        if (x < BorderWidth || y < BorderWidth || x >= width - BorderWidth || y >= width - BorderWidth)
          return true;
        if (x < margin || y < margin || x >= width - margin || y >= width - margin)
          return false;
        return _modules[y - margin, x - margin];
      }

      var sb = new StringBuilder();
      for (int y = 0; y < width; y += 2)
      {
        if (y > 0)
          sb.Append(LineTerminator);
        for (int x = 0; x < width; x += 2)
        {
          int value = (Dark(x, y) ? 8 : 0) + (Dark(x + 1, y) ? 4 : 0) + (Dark(x, y + 1) ? 2 : 0) + (Dark(x + 1, y + 1) ? 1 : 0);
          sb.Append((char)(32 + value));
        }
      }
      return sb.ToString();
    }
  }
}
