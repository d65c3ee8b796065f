using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace EvteNix.DataMatrix
{
    ///<summary>
    ///DataMatrix barcode encoder enables you to turn DataMatrix type data
    ///into binary data that can be used to create a DataMatrix image.
    ///</summary>
    [ComVisible(false)]
    class DataMatrix
    {
        #region member variables

        private BarcodeData theBarcodeData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ErrorInfo error = new ErrorInfo();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool valid = false;

        private static Dictionary<DataMatrixSize, SymbolDesc> symbolDescriptions;

        #endregion

        #region public members

        ///<summary>
        ///Chosen encoding (8x8, 8x16, ... , auto)
        ///</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DefaultValue(DataMatrixEncoding.Auto)]
        [Description("Chosen encoding (8x8, 8x16, ... , auto)"), Category("Design")]
        public DataMatrixEncoding DataMatrixEncoding { get; set; }

        ///<summary>
        ///The thickness of border around the symbol. That border is that dark border around the symbol,
        ///like the one that looks like an L in this drawing.
        ///</summary>
        [DefaultValue(0)]
        [Description("The thickness in number of dots of that dark border around the symbol, like the one that looks like an L in this drawing.")]
        [Category("Structure")]
        public int BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                borderWidth = Math.Max(value, 0);
            }
        }
        private int borderWidth = 0;

        ///<summary>
        ///When a border is drawn, the quiet zone is at least 1.
        ///This quiet zone can be white space that surrounds a symbol.
        ///</summary>
        [DefaultValue(0)]
        [Description("The thickness in number of dots of white space that surrounds a symbol.")]
        [Category("Design")]
        public int QuietZoneWidth
        {
            get
            {
                if (BorderWidth > 0)
                    return Math.Max(quietZoneWidth, 1);
                else
                    return quietZoneWidth;
            }
            set
            {
                quietZoneWidth = Math.Max(value, 0);
            }
        }
        private int quietZoneWidth = 0;

        ///<summary>
        ///true if chars 27h,5Ch,5Eh,5Fh,60h,7Ch,7Eh displayed as characters,
        ///false if handled by escape sequence
        ///</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DefaultValue(true)]
        [Description("true if chars 39, 5C, 94, 95, 96, 124, 126 displayed as themselves, false if handled by escape sequence")]
        [Category("Behavior")]
        public bool AllowSpecialChars
        {
            get { return allowSpecialChars; }
            set { allowSpecialChars = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool allowSpecialChars = true;

        ///<summary>
        ///true if data is in GS1-128 format
        ///</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DefaultValue(false)]
        [Description("true if data is in GS1-128 format")]
        [Category("Behavior")]
        public bool IsGs1
        {
            get { return isGS1; }
            set { isGS1 = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isGS1 = false;

        /// <summary>
        /// Every row of pixels end with this string.
        /// It can be Environment.NewLine.
        /// If you want to visualize the text file more easily, be sure to have the default value of "\n".
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DefaultValue("\n")]
        [Description("Every row of pixels end with this string. It can be Environment.NewLine or \"\\n\".")]
        [Category("Design")]
        public string LineTerminator
        {
            get { return lineTerminator; }
            set { lineTerminator = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string lineTerminator = "\n";
        #endregion

        #region public properties

        ///<summary>
        ///Gets error details.<br></br>
        ///If Encode fails, an error will be generated and the barcode
        ///will not be created.
        ///</summary>
        public ErrorInfo Error { get { return error; } set { error = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool Valid { get { return valid; } set { valid = value; } }

        public static Dictionary<DataMatrixSize, SymbolDesc> AllSymbolDescriptions
        {
            get
            {
                if (symbolDescriptions == null)
                    LoadSymbolDesc();
                return symbolDescriptions;
            }
        }

        public SymbolDesc BarcodeDescription
        {
            get
            {
                return AllSymbolDescriptions[DataMatrixVersionUsed];
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataMatrixSize dataMatrixVersionUsed;

        [Description("The smallest symbol size to be used. Default is 10x10."), Category("Behavior")]
        [DefaultValue(DataMatrixSize.SquareSmallest)]
        public DataMatrixSize MinimumSize
        {
            get
            {
                return this.minimumSize;
            }
            set
            {
                if (this.minimumSize == value)
                    return;
                this.minimumSize = value;
                DataMatrixVersionUsed = value;
            }
        }

        [Description("The character encoding to be used to encode your barcode value in eventual intermediary bytes arrays. Using UTF-8, you guarantee that the underlying producted image barcode will correctly encode your text, as long as your barcode scanner supports UTF-8.")]
        public Encoding CharacterEncoding { get; set; }

        DataMatrixSize minimumSize = DataMatrixSize.SquareSmallest;

        DataMatrixSize DataMatrixVersionUsed { get { return dataMatrixVersionUsed; } set { dataMatrixVersionUsed = value; } }

        #endregion

        public DataMatrix()
        {
            MinimumSize = DataMatrixSize.SquareSmallest;
            this.DataMatrixEncoding = DataMatrixEncoding.Auto;
            CharacterEncoding = Encoding.UTF8;
        }

        #region public methods
        ///<summary>
        ///Constructs a DataMatrix barcode and returns 1's and 0's as a string.
        ///</summary>
        ///<param name="data">The data to encode.</param>
        ///<returns>If successful, a string of  1's and 0's. Throws error if invalid.</returns>
        public string Encode(string data)
        {
            Error.SetNone();

            if (String.IsNullOrEmpty(data))
            {
                Error = new ErrorInfo { ErrorNumber = 1, ErrorDescription = "No string to encode" };
                valid = false;
                return "";
            }

            if (!AllowSpecialChars)
                data = data.Replace("\x001b", "\x005c");

            if (IsGs1)
            {
                data = Gs1128.GetAsCode128InputString(data);
                if (String.IsNullOrEmpty(data))
                {
                    Error = new ErrorInfo { ErrorNumber = 2, ErrorDescription = "GS-1 translation failed" };
                    valid = false;
                    return "";
                }
                else
                {
                    const string FNC1 = "\x001d";
                    data += (data.Contains(FNC1)) ? "\x001b\x0020\x001b\x001e" : "\x001b\x001e";

                    this.theBarcodeData = new BarcodeData() { CharacterOutputEncoding = CharacterEncoding};
                    this.theBarcodeData.Set(data, true);
                }
            }
            else
            {
                this.theBarcodeData = new BarcodeData() { CharacterOutputEncoding = CharacterEncoding};
                this.theBarcodeData.Set(data + "\x001b\x001e", true);
            }
            
            valid = CheckValid();

            BitArray barcode = BuildPattern();
            if (barcode == null) valid = false;

            if (valid)
            {
                return EncodeIntoFontFourBit(barcode);
            }
            else
                return "";
        }

        private string EncodeIntoFontFourBit(BitArray barcode)
        {
            int width = BarcodeDescription.SymbolSizeCols + (this.QuietZoneWidth * 2) + (this.BorderWidth * 2);
            int height = BarcodeDescription.SymbolSizeRows + (this.QuietZoneWidth * 2) + (this.BorderWidth * 2);

            StringBuilder sb = new StringBuilder();

            for (int y = 0; y < height; y += 2)
            {
                for (int x = 0; x < width; x += 2)
                {
                    BitVector32 b = new BitVector32(0);

                    b[8] = barcode[y * width + x];
                    b[4] = (x + 1 < width) ? barcode[y * width + x + 1] : false;

                    b[2] = (y + 1 < height) ? barcode[(y + 1) * width + x] : false;
                    b[1] = (y + 1 < height && x + 1 < width) ? barcode[(y + 1) * width + x + 1] : false;

                    sb.Append("        !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~ "[b.Data]); // space is last

                    if (x + 2 >= width && y + 2 < height)
                        sb.Append(LineTerminator);
                }
            }

            return sb.ToString();
        }

        private string EncodeIntoFontSixBit(BitArray barcode)
        {
            int width = BarcodeDescription.SymbolSizeCols + (this.QuietZoneWidth * 2) + (this.BorderWidth * 2);
            int height = BarcodeDescription.SymbolSizeRows + (this.QuietZoneWidth * 2) + (this.BorderWidth * 2);

            StringBuilder sb = new StringBuilder();

            for (int y = 0; y < height; y += 3)
            {
                for (int x = 0; x < width; x += 2)
                {
                    BitVector32 b = new BitVector32(0);

                    b[32] = barcode[y * width + x];
                    b[16] = (x + 1 < width) ? barcode[y * width + x + 1] : false;

                    b[8] = (y + 1 < height) ? barcode[(y + 1) * width + x] : false;
                    b[4] = (y + 1 < height && x + 1 < width) ? barcode[(y + 1) * width + x + 1] : false;

                    b[2] = (y + 2 < height) ? barcode[(y + 2) * width + x] : false;
                    b[1] = (y + 2 < height && x + 1 < width) ? barcode[(y + 2) * width + x + 1] : false;

                    sb.Append(" !\"#$%&'()+,-./0123456789:;<=>?ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_abcdefghijklmnopqrstuvwxyz{|}~¡¢£¤¥¦§¨©ª«¬ ®¯°±²³´µ ¶·¸¹º»¼½¾¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîï"[b.Data]);
                    if (x + 2 >= width && y + 3 < height)
                        sb.Append(LineTerminator);
                }
            }

            return sb.ToString();
        }

        public static string FormatGs1Text(string text, Gs1AiTextFormat format, bool option = false)
        {
            return Gs1128.EncodeText(text, format, option);
        }

        private BitArray BuildPattern()
        {
            SymbolDesc proposedSize = DataMatrix.AllSymbolDescriptions[this.minimumSize];

            BitArray bits;
            SymbolDesc actualSize;

            if (!this.EncodeBarcode(this.theBarcodeData, out bits, proposedSize, out actualSize))
                return null;

            DataMatrixVersionUsed = actualSize.Size;
            return bits;
        }

        private bool EncodeBarcode(BarcodeData data, out BitArray barcode, SymbolDesc requestedSize, out SymbolDesc actualSize)
        {
            byte[] allCcw = new byte[2178];
            int ccwUsed = -1;

            // Choose the appropriate encodation scheme and apply it
            DataMatrixTextEncoder encoder = new DataMatrixTextEncoder(DataMatrixEncoding);
            if (!encoder.Encode(data, ref allCcw, ref ccwUsed, requestedSize))
            {
                barcode = null;
                actualSize = null;
                Error = new ErrorInfo { ErrorNumber = encoder.Error.ErrorNumber, ErrorDescription = encoder.Error.ErrorDescription };
                return false;
            }

            // Choose proper size and add any padding codewords
            SymbolDesc size = encoder.ActualSymbolDescUsed;
            if (size == null)
            {
                barcode = null;
                actualSize = null;
                return false;
            }
            actualSize = (requestedSize.DataCodewords >= ccwUsed) ? requestedSize : size;

            for (int p = ccwUsed; p < actualSize.DataCodewords; p++)
            {
                allCcw[p] = (p == ccwUsed) ? (byte)129 : DataMatrixReedSolomon.RandomizePadCodeword(p + 1);
            }

            // Add "stretch blocks" and interleave into final block
            DataMatrixReedSolomon.ReedSolomonInterleaveCodewords(allCcw, actualSize);

            // Lay them out on the grid
            DataMatrixSymbolPlacement dsp = new DataMatrixSymbolPlacement();
            dsp.FillDotArray(out barcode, allCcw, actualSize);

            int widthCols = actualSize.SymbolSizeCols + (2 * this.QuietZoneWidth) + (2 * this.BorderWidth);
            int heightRows = actualSize.SymbolSizeRows + (2 * this.QuietZoneWidth) + (2 * this.BorderWidth);
            BitArray paddedBits = new BitArray(widthCols * heightRows);

            int c = 0;
            for (int y = 0; y < heightRows; y++)
            {
                for (int x = 0; x < widthCols; x++)
                {
                    if ((y >= (this.QuietZoneWidth + this.BorderWidth)) && (y < (heightRows - (this.QuietZoneWidth + this.BorderWidth))) && (x >= (this.QuietZoneWidth + this.BorderWidth)) && x < (widthCols - (this.QuietZoneWidth + this.BorderWidth)))
                        paddedBits[y * widthCols + x] = barcode[c++];
                    else if (y < (this.BorderWidth) || y >= (heightRows - this.BorderWidth))
                        paddedBits[y * widthCols +x] = true;
                    else if (x < this.BorderWidth || x >= (widthCols - this.BorderWidth))
                        paddedBits[y * widthCols + x] = true;
                }

            }

            barcode = paddedBits;

            Error.SetNone();

            return true;
        }

        private bool CheckValid()
        {
            if (this.theBarcodeData.TheInts.Count == 0)
                return false;

            return true;
        }
        #endregion

        private static void LoadSymbolDesc()
        {

            //symbol attributes
            symbolDescriptions = new Dictionary<DataMatrixSize, SymbolDesc>
        {
            {DataMatrixSize.Size10x10, new SymbolDesc(DataMatrixSize.Size10x10, 10,	10,	8, 8, 3, 5, 1, 1, 8, 8)},
            {DataMatrixSize.Size12x12, new SymbolDesc(DataMatrixSize.Size12x12, 12,	12,	10,10, 5, 7, 1,	1, 10, 10)},
            {DataMatrixSize.Size14x14, new SymbolDesc(DataMatrixSize.Size14x14, 14,	14,	12,12, 8, 10, 1, 1, 12, 12)},
            {DataMatrixSize.Size16x16, new SymbolDesc(DataMatrixSize.Size16x16, 16,	16,	14,14, 12, 12, 1, 1, 14, 14)},
            {DataMatrixSize.Size18x18, new SymbolDesc(DataMatrixSize.Size18x18, 18,	18,	16,16, 18, 14, 1, 1, 16, 16)},
            {DataMatrixSize.Size20x20, new SymbolDesc(DataMatrixSize.Size20x20, 20,	20,	18,18, 22, 18, 1, 1, 18, 18)},
            {DataMatrixSize.Size22x22, new SymbolDesc(DataMatrixSize.Size22x22,	22,	22,	20,20, 30, 20, 1, 1, 20, 20)},
            {DataMatrixSize.Size24x24, new SymbolDesc(DataMatrixSize.Size24x24,	24,	24,	22,22, 36, 24, 1, 1, 22, 22)},
            {DataMatrixSize.Size26x26, new SymbolDesc(DataMatrixSize.Size26x26,	26,	26,	24,24, 44, 28, 1, 1, 24, 24)},
            {DataMatrixSize.Size32x32, new SymbolDesc(DataMatrixSize.Size32x32, 32,	32,	14,14, 62, 36, 4, 1, 28, 28)},
            {DataMatrixSize.Size36x36, new SymbolDesc(DataMatrixSize.Size36x36,	36,	36,	16,16, 86, 42, 4, 1, 32, 32)},
            {DataMatrixSize.Size40x40, new SymbolDesc(DataMatrixSize.Size40x40,	40,	40,	18,18, 114, 48, 4, 1, 36, 36)},
            {DataMatrixSize.Size44x44, new SymbolDesc(DataMatrixSize.Size44x44,	44,	44,	20,20, 144, 56, 4, 1, 40, 40)},
            {DataMatrixSize.Size48x48, new SymbolDesc(DataMatrixSize.Size48x48,	48,	48,	22,22, 174, 68, 4, 1, 44, 44)},
            {DataMatrixSize.Size52x52, new SymbolDesc(DataMatrixSize.Size52x52,	52,	52,	24,24, 204, 84, 4, 2, 48, 48)},
            {DataMatrixSize.Size64x64, new SymbolDesc(DataMatrixSize.Size64x64,	64,	64,	14,14, 280, 112, 16, 2, 56, 56)},
            {DataMatrixSize.Size72x72, new SymbolDesc(DataMatrixSize.Size72x72,	72,	72,	16,16, 368, 144, 16, 4, 64, 64)},
            {DataMatrixSize.Size80x80, new SymbolDesc(DataMatrixSize.Size80x80,	80,	80,	18,18, 456, 192, 16, 4, 72, 72)},
            {DataMatrixSize.Size88x88, new SymbolDesc(DataMatrixSize.Size88x88,	88,	88,	20,20, 576, 224, 16, 4, 80, 80)},
            {DataMatrixSize.Size96x96, new SymbolDesc(DataMatrixSize.Size96x96,	96,	96,	22,22, 696, 272, 16, 4, 88, 88)},
            {DataMatrixSize.Size104x104, new SymbolDesc(DataMatrixSize.Size104x104,	104,	104,	24,24, 816, 336, 16, 6, 96, 96)},
            {DataMatrixSize.Size120x120, new SymbolDesc(DataMatrixSize.Size120x120,	120,	120,	18,18, 1050, 408, 36, 6, 108, 108)},
            {DataMatrixSize.Size132x132, new SymbolDesc(DataMatrixSize.Size132x132,	132,	132,	20,20, 1304, 496, 36, 8, 120, 120)},
            {DataMatrixSize.Size144x144, new SymbolDesc(DataMatrixSize.Size144x144,	144,	144,	22,22, 1558, 620, 36, 10, 132, 132)},
            {DataMatrixSize.Size8x18, new SymbolDesc(DataMatrixSize.Size8x18, 	8, 	18, 	6, 16, 5, 7, 1,	1, 6, 16)},
            {DataMatrixSize.Size8x32, new SymbolDesc(DataMatrixSize.Size8x32, 	8, 	32, 	6, 14, 10, 11, 2, 1, 6, 28)},
            {DataMatrixSize.Size12x26, new SymbolDesc(DataMatrixSize.Size12x26,	12,	26, 	10, 24, 16, 14, 1, 1, 10, 24)},
            {DataMatrixSize.Size12x36, new SymbolDesc(DataMatrixSize.Size12x36,	12,	36, 	10, 16, 22, 18, 2, 1, 10, 32)},
            {DataMatrixSize.Size16x36, new SymbolDesc(DataMatrixSize.Size16x36,	16,	36, 	14, 16, 32, 24, 2, 1, 14, 32)},
            {DataMatrixSize.Size16x48, new SymbolDesc(DataMatrixSize.Size16x48,	16,	48, 	14, 22, 49, 28, 2, 1, 14, 44)}
        };
        }

        /// <summary>
        /// Returns the smallest symbol that would contain at least numberOfData data codewords, and no fewer than
        /// startingSymbol holds, preferring the shape of startingSymbol.
        /// WARNING !!! It will return null if the number of data codewords is impossible to reach with the largest DataMatrix symbol available (so when numberOfData is greater than 1558).
        /// </summary>
        /// <param name="numberOfData">The number of data codewords wanted</param>
        /// <param name="startingSymbol">The symbol from which we start to look for larger symbols</param>
        /// <returns>The smallest symbol</returns>
        public static SymbolDesc FindSmallestSymbolForDataCodewords(int numberOfData, SymbolDesc startingSymbol)
        {
            return FindSmallestSymbolForDataCodewords(Math.Max(numberOfData, startingSymbol.DataCodewords), startingSymbol.IsSquare());
        }

        /// <summary>
        /// Returns the smallest symbol having at least the numberOfData data codewords. When square is false,
        /// rectangular symbols are tried first.
        /// WARNING !!! It will return null if the number of data codewords is impossible to reach with the largest DataMatrix symbol available (so when numberOfData is greater than 1558).
        /// </summary>
        /// <param name="numberOfData">The number of data codewords wanted</param>
        /// <param name="square">True if the symbol must be square only</param>
        /// <returns>The smallest DataMatrix symbol</returns>
        public static SymbolDesc FindSmallestSymbolForDataCodewords(int numberOfData, bool square)
        {
            if (!square)
                foreach (SymbolDesc potentialNextSymbol in AllSymbolDescriptions.Values)
                {
                    if (potentialNextSymbol.IsSquare())
                        continue;
                    else if (numberOfData > potentialNextSymbol.DataCodewords)
                        continue;
                    return potentialNextSymbol;
                }

            foreach (var symAndDesc in AllSymbolDescriptions)
            {
                if (numberOfData <= symAndDesc.Value.DataCodewords)
                {
                    return symAndDesc.Value;
                }
            }

            return null;
        }
    }
}
