/*
 * Turns input text into an ECC200 Data Matrix dot pattern and then into a string of block-font
 * glyphs, one glyph per group of modules. Encode prepares the input with optional
 * special-character replacement, GS1 conversion and an appended suffix, and stores it in
 * barcodeData. BuildPattern then runs it through the text encoder, padding, Reed-Solomon
 * interleaving and module placement, and wraps the result in a quiet zone and border. BuildPattern
 * records the symbol it actually used in DataMatrixVersionUsed, and the glyph encoders read
 * BarcodeDescription from that, so rendering has to follow BuildPattern within the same Encode
 * call. The symbol table is static and shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace EvteNix.DataMatrix
{
    [ComVisible(false)]
    class DataMatrix
    {
        /// <summary>
        /// Replaced on each Encode call, and read by CheckValid and BuildPattern during that call.
        /// </summary>
        private BarcodeData barcodeData;
        public ErrorInfo Error { get; set; } = new ErrorInfo();
        /// <summary>
        /// Outcome of the last Encode call; it decides whether that call returned glyphs or the
        /// failure string.
        /// </summary>
        private bool Valid { get; set; }

        #region ver2.0
        /// <summary>
        /// Built on first access to AllSymbolDescriptions by LoadSymbolDesc, then shared by every
        /// instance.
        /// </summary>
        private static Dictionary<DataMatrixSize, SymbolDesc> theSymbolDescriptions;
        public static Dictionary<DataMatrixSize , SymbolDesc> AllSymbolDescriptions
        {
            get
            {
                if (theSymbolDescriptions == null)
                    LoadSymbolDesc();
                return theSymbolDescriptions;
            }
        }

      private Int32 theBorderWidth;
      private Int32 theQuietZoneWidth;
      private DataMatrixSize theMinimumSize = DataMatrixSize.Size0;

      public DataMatrixEncoding DataMatrixEncoding {get; set;}
      /// <summary>
      /// Negative widths are stored as 0, so the size arithmetic in EncodeBarcode and the glyph
      /// encoders never shrinks the symbol.
      /// </summary>
      public Int32 BorderWidth {get {return theBorderWidth;} set{theBorderWidth = Math.Max( value , 0);}}
      /// <summary>
      /// at least 1 while the BorderWidth is greater than 0.
      /// </summary>
      public Int32 QuietZoneWidth { get { return (BorderWidth > 0) ? Math.Max( theQuietZoneWidth , 1 ): theQuietZoneWidth; } set { theQuietZoneWidth = Math.Max(value, 0); } }
      /// <summary>
      /// Appended between rendered glyph rows, but never after the last row.
      /// </summary>
      public String LineTerminator { get; set; } = StringDecryptor.Decrypt("", 60006);
      public Boolean AllowSpecialChars { get; set; } = true;
      public Boolean IsGs1 { get; set; } = false;

        /// <summary>
        /// Follows DataMatrixVersionUsed rather than MinimumSize. After an Encode that needed more
        /// room, it therefore describes the larger symbol actually drawn.
        /// </summary>
        public SymbolDesc BarcodeDescription
        {
            get { return AllSymbolDescriptions[ DataMatrixVersionUsed ]; }
        }



        private DataMatrixSize DataMatrixVersionUsed { get; set; }
        #endregion



        /// <summary>
        /// The requested starting symbol. BuildPattern begins its search here, and the encoder may
        /// move to a larger symbol.
        /// </summary>
        public DataMatrixSize MinimumSize
        {
            get { return theMinimumSize; }
            set
            {
                if (theMinimumSize == value) return;
                theMinimumSize = value;
                // Keeps BarcodeDescription in line with the new request until the next Encode
                // records the size actually used.
                DataMatrixVersionUsed = value;
            }
        }

        public Encoding CharacterEncoding { get; set; }

        #region constructor
        public DataMatrix( )
        {
            theMinimumSize = DataMatrixSize.Size0;
            DataMatrixEncoding = DataMatrixEncoding.Auto;
            CharacterEncoding = Encoding.UTF8;
        }
        #endregion

        #region processing methods
        /// <summary>
        /// Returns the glyph string on success. Empty input returns RR.a41 with error 1, a failed
        /// GS1 conversion returns RR.a45 with error 2, and any other failure returns RR.a50.
        /// </summary>
        public String Encode( String data )
        {
            Error.SetNone();
            if (String.IsNullOrEmpty(data))
            {
                Error = new ErrorInfo() { ErrorNumber = 1, ErrorDescription = RR.a40 };
                Valid = false;
                return RR.a41;
            }
            // Runs before the GS1 conversion, so the GS1 path sees the already replaced text.
            if (!AllowSpecialChars) data = data.Replace( RR.a42 , RR.a43 );
            if (IsGs1)
            {
                data = Gs1128.GetAsCode128InputString(data);
                if (String.IsNullOrEmpty(data)) { Error = new ErrorInfo() { ErrorNumber = 2, ErrorDescription = RR.a44 }; Valid = false; return RR.a45; }
                // The suffix chosen here depends on whether the converted text contains RR.a46.
                // The non-GS1 branch always appends RR.a49 instead.
                data += data.Contains( RR.a46 ) ? RR.a47 : RR.a48; 
                barcodeData = new BarcodeData(BarcodeData.Symbology.ECC200DataMatrix) {CharacterOutputEncoding = CharacterEncoding};                               
                barcodeData.Set(data, true);
            }
            else
            {
                barcodeData = new BarcodeData(BarcodeData.Symbology.ECC200DataMatrix) { CharacterOutputEncoding = CharacterEncoding };
                barcodeData.Set(data + RR.a49 , true);
            }
            // BuildPattern runs even when CheckValid fails. Either failure makes the call return
            // RR.a50.
            Valid = CheckValid();
            BitArray dotArr = BuildPattern();
            if (dotArr == null) Valid = false;
            return Valid ? EncodeIntoFontFourBit(dotArr) : RR.a50;
        }

        private BitArray BuildPattern()
        {
            // MinimumSize is the starting point only. The symbol chosen by the encoder is written
            // back to DataMatrixVersionUsed so that rendering uses the right dimensions.
            SymbolDesc sd = AllSymbolDescriptions[MinimumSize];
            SymbolDesc actualSymbolDescUsed;
            if (!EncodeBarcode( barcodeData , out  BitArray dotArray, sd, out  actualSymbolDescUsed)) return null;
            DataMatrixVersionUsed = actualSymbolDescUsed.Size;

            return dotArray;
        }

        private Boolean EncodeBarcode(BarcodeData barcodeData, out BitArray dotArray,  SymbolDesc symbolDesc, out SymbolDesc actualSymbolDescUsed)
        {
            // Sized for the largest symbol, so any codeword count the encoder produces, plus
            // padding, fits without resizing.
            Byte[] dataCodeWords = new Byte[2178]; // total codewords of the largest symbol
            Int32 outCodewords = -1;
            DataMatrixTextEncoder textEncoder = new DataMatrixTextEncoder( DataMatrixEncoding);
            Boolean textEncodeSucceeded = textEncoder.Encode(barcodeData, ref dataCodeWords, ref outCodewords, symbolDesc);
            if (!textEncodeSucceeded)
            {
                dotArray = null;
                actualSymbolDescUsed = null;
                // The encoder's error is copied into a fresh ErrorInfo, so Error keeps no
                // reference to the encoder's object.
                Error = new ErrorInfo(){ErrorNumber = textEncoder.Error.ErrorNumber , ErrorDescription = textEncoder.Error.ErrorDescription};
                return false;
            }
            //Implicit version upgrade hidden work here,maybe hard to understand.
            SymbolDesc usedSymbolDesc = textEncoder.ActualSymbolDescUsed;
            // This path returns false without touching Error, so Error keeps the value set at the
            // start of Encode.
            if (usedSymbolDesc == null)
            {
                dotArray = null;
                actualSymbolDescUsed = null;
                return false;
            }

            // The requested symbol is kept whenever its data capacity holds all outCodewords.
            // Otherwise the larger symbol picked by the encoder is used, and every later step
            // takes its dimensions from it.
            actualSymbolDescUsed = (symbolDesc.DataCodewords < outCodewords) ? usedSymbolDesc : symbolDesc;
            //Pad codewords
            for (Int32 i = outCodewords; i < actualSymbolDescUsed.DataCodewords; i++)
            {
                // The first unused data position gets codeword 129. Each later one comes from
                // RandomizePadCodeword with its 1-based position, so a symbol with capacity 8 and
                // 5 used codewords gets 129 at index 5 and randomized pads at indexes 6 and 7.
                dataCodeWords[i] = (i == outCodewords) ? (Byte)129 : DataMatrixReedSolomon.RandomizePadCodeword(i + 1);
            }


            // calculate error correction and interleave blocks if necessary
            DataMatrixReedSolomon.ReedSolomonInterleaveCodewords( dataCodeWords , actualSymbolDescUsed);
            //Symbol Placing Algorithm=

            DataMatrixSymbolPlacement placement = new DataMatrixSymbolPlacement(actualSymbolDescUsed);
            // The copy loop below reads exactly SymbolSizeRows × SymbolSizeCols bits from this
            // array in row-major order.
            placement.FillDotArray( out dotArray , dataCodeWords); // the main hidden work

            // add quiet zone on all sides
            Int32 ttlCols = actualSymbolDescUsed.SymbolSizeCols + (2 * QuietZoneWidth) + (2 * BorderWidth);
            // Example: a 10×10 symbol with BorderWidth 1 gives QuietZoneWidth at least 1, so the
            // grid is 14×14.
            Int32 ttlRows = actualSymbolDescUsed.SymbolSizeRows + (2 * QuietZoneWidth) + (2 * BorderWidth);

            // New BitArray bits start false, so quiet-zone cells need no assignment.
            BitArray extendedDotArray = new BitArray(ttlCols * ttlRows);
            Int32 theBitArrayIndex = 0;
            for (Int32 i = 0; i < ttlRows; i++)
            {
                for (Int32 j = 0; j < ttlCols; j++)
                {
                    // Continuing the 14×14 example, rows and columns 2..11 take the symbol bits,
                    // ring 0 and ring 13 become border (true), and rings 1 and 12 stay false as
                    // the quiet zone.
                    if ((i >= (QuietZoneWidth + BorderWidth)) && ((i < (ttlRows - (QuietZoneWidth + BorderWidth)))) && (j >= (QuietZoneWidth + BorderWidth)) && (j < (ttlCols - (QuietZoneWidth + BorderWidth))))
                        extendedDotArray[(i * ttlCols) + j] = dotArray[theBitArrayIndex++];
                    else if ((i < BorderWidth) || (i >= (ttlRows - BorderWidth)) || (j < BorderWidth) || (j >= (ttlCols - BorderWidth)))
                        extendedDotArray[(i * ttlCols) + j] = true;
                }
            }
            dotArray = extendedDotArray;

            // Clears any error left by earlier attempts once the full pattern exists.
            Error.SetNone();
           return true;
        }

        private Boolean CheckValid()
        {
            // An input that produced no values counts as invalid, even after a suffix was
            // appended.
            if (barcodeData.TheInts.Count == 0) return false;
            return true;
        }

        private static void LoadSymbolDesc()
        {
            // FindSmallestSymbolForDataCodewords returns the first fitting entry in enumeration
            // order, so the order of this listing decides which symbol is picked.
            theSymbolDescriptions = new Dictionary<DataMatrixSize, SymbolDesc>
            {
                {DataMatrixSize.Size0,new SymbolDesc(DataMatrixSize.Size0,10, 10, 8, 8, 3, 5, 1, 1, 8, 8)},
                {DataMatrixSize.Size1,new SymbolDesc(DataMatrixSize.Size1,12, 12, 10, 10, 5, 7, 1, 1, 10, 10)},
                {DataMatrixSize.Size2,new SymbolDesc(DataMatrixSize.Size2,14, 14, 12, 12, 8, 10, 1, 1, 12, 12)},
                {DataMatrixSize.Size3,new SymbolDesc(DataMatrixSize.Size3,16, 16, 14, 14, 12, 12, 1, 1, 14, 14)},
                {DataMatrixSize.Size4,new SymbolDesc(DataMatrixSize.Size4,18, 18, 16, 16, 18, 14, 1, 1, 16, 16)},
                {DataMatrixSize.Size5,new SymbolDesc(DataMatrixSize.Size5,20, 20, 18, 18, 22, 18, 1, 1, 18, 18)},
                {DataMatrixSize.Size6,new SymbolDesc(DataMatrixSize.Size6,22, 22, 20, 20, 30, 20, 1, 1, 20, 20)},
                {DataMatrixSize.Size7,new SymbolDesc(DataMatrixSize.Size7,24, 24, 22, 22, 36, 24, 1, 1, 22, 22)},
                {DataMatrixSize.Size8,new SymbolDesc(DataMatrixSize.Size8,26, 26, 24, 24, 44, 28, 1, 1, 24, 24)},
                {DataMatrixSize.Size9,new SymbolDesc(DataMatrixSize.Size9,32, 32, 14, 14, 62, 36, 4, 1, 28, 28)},
                {DataMatrixSize.Size10,new SymbolDesc(DataMatrixSize.Size10,36, 36, 16, 16, 86, 42, 4, 1, 32, 32)},
                {DataMatrixSize.Size11,new SymbolDesc(DataMatrixSize.Size11,40, 40, 18, 18, 114, 48, 4, 1, 36, 36)},
                {DataMatrixSize.Size12,new SymbolDesc(DataMatrixSize.Size12,44, 44, 20, 20, 144, 56, 4, 1, 40, 40)},
                {DataMatrixSize.Size13,new SymbolDesc(DataMatrixSize.Size13,48, 48, 22, 22, 174, 68, 4, 1, 44, 44)},
                {DataMatrixSize.Size14,new SymbolDesc(DataMatrixSize.Size14,52, 52, 24, 24, 204, 84, 4, 2, 48, 48)},
                {DataMatrixSize.Size15,new SymbolDesc(DataMatrixSize.Size15,64, 64, 14, 14, 280, 112, 16, 2, 56, 56)},
                {DataMatrixSize.Size16,new SymbolDesc(DataMatrixSize.Size16,72, 72, 16, 16, 368, 144, 16, 4, 64, 64)},
                {DataMatrixSize.Size17,new SymbolDesc(DataMatrixSize.Size17,80, 80, 18, 18, 456, 192, 16, 4, 72, 72)},
                {DataMatrixSize.Size18,new SymbolDesc(DataMatrixSize.Size18,88, 88, 20, 20, 576, 224, 16, 4, 80, 80)},
                {DataMatrixSize.Size19,new SymbolDesc(DataMatrixSize.Size19,96, 96, 22, 22, 696, 272, 16, 4, 88, 88)},
                {DataMatrixSize.Size20,new SymbolDesc(DataMatrixSize.Size20,104, 104, 24, 24, 816, 336, 16, 6, 96, 96)},
                {DataMatrixSize.Size21,new SymbolDesc(DataMatrixSize.Size21,120, 120, 18, 18, 1050, 408, 36, 6, 108, 108)},
                {DataMatrixSize.Size22,new SymbolDesc(DataMatrixSize.Size22,132, 132, 20, 20, 1304, 496, 36, 8, 120, 120)},
                {DataMatrixSize.Size23,new SymbolDesc(DataMatrixSize.Size23,144, 144, 22, 22, 1558, 620, 36, 10, 132, 132)},
                {DataMatrixSize.Size24,new SymbolDesc(DataMatrixSize.Size24,8, 18, 6, 16, 5, 7, 1, 1,6, 16)},
                {DataMatrixSize.Size25,new SymbolDesc(DataMatrixSize.Size25,8, 32, 6, 14, 10, 11, 2, 1, 6, 28)},
                {DataMatrixSize.Size26,new SymbolDesc(DataMatrixSize.Size26,12, 26, 10, 24, 16, 14, 1, 1, 10, 24)},
                {DataMatrixSize.Size27,new SymbolDesc(DataMatrixSize.Size27,12, 36, 10, 16, 22, 18, 2, 1, 10, 32)},
                {DataMatrixSize.Size28,new SymbolDesc(DataMatrixSize.Size28,16, 36, 14, 16, 32, 24, 2, 1, 14, 32)},
                {DataMatrixSize.Size29,new SymbolDesc(DataMatrixSize.Size29,16, 48, 14, 22, 49, 28, 2, 1, 14, 44)}
            };

        }

        /// <summary>
        /// The request is raised to at least the given symbol's own capacity, and the same shape is
        /// asked for. A count of 4 against a square symbol holding 8 therefore searches for 8 among
        /// square-preferring entries.
        /// </summary>
        public static SymbolDesc FindSmallestSymbolForDataCodewords(Int32 currentNoOfDataCodewords, SymbolDesc symbolDesc)
        {
            return FindSmallestSymbolForDataCodewords(Math.Max(currentNoOfDataCodewords, symbolDesc.DataCodewords), symbolDesc.IsSquare());
        }

        /// <summary>
        /// Returns null only when no entry holds currentNoOfDataCodewords.
        /// </summary>
        public static SymbolDesc FindSmallestSymbolForDataCodewords(Int32 currentNoOfDataCodewords, Boolean tryToFindSquareSymbol)
        {
            if (!tryToFindSquareSymbol)
            {
                foreach (SymbolDesc symbolDesc in AllSymbolDescriptions.Values)
                {
                    if (!symbolDesc.IsSquare() && (currentNoOfDataCodewords <= symbolDesc.DataCodewords)) return symbolDesc;
                }
                /* if the propapbility method doesn't find a suitable retangular symbol */
            }

            // This loop does not filter by shape. It serves both a square request and a failed
            // non-square search, and returns the first entry in table order that is large enough,
            // whatever its shape.
            foreach (KeyValuePair<DataMatrixSize, SymbolDesc> p in AllSymbolDescriptions)
            {
                if (currentNoOfDataCodewords <= p.Value.DataCodewords)
                {
                    return p.Value;
                }
            }
            return null;
        }

        private string EncodeIntoFontFourBit(BitArray dotArray)
        {
            // These dimensions must match those used by EncodeBarcode, which is why
            // BarcodeDescription has to reflect the symbol BuildPattern chose.
            Int32 fullWidth = BarcodeDescription.SymbolSizeCols + (QuietZoneWidth * 2) + (BorderWidth * 2);
            Int32 fullHeight = BarcodeDescription.SymbolSizeRows + (QuietZoneWidth * 2) + (BorderWidth * 2);
            var resultStringBuilder = new StringBuilder();
            // Each glyph covers a 2×2 block of modules, so a 14×14 grid becomes 7 rows of 7
            // glyphs.
            for (Int32 theRow = 0; theRow < fullHeight; theRow += 2)
            {
                for (Int32 theCol = 0; theCol < fullWidth; theCol += 2)
                {
                    // Top-left sets 8, top-right 4, bottom-left 2 and bottom-right 1. Cells past
                    // an odd right or bottom edge count as off, so the value always lies between 0
                    // and 15 and indexes RR.a51.
                    BitVector32 bitsBmp = new BitVector32 
                    {
                        [8] = dotArray[theRow * fullWidth + theCol],
                        [4] = ((theCol + 1) < fullWidth) && (dotArray[theRow * fullWidth + theCol + 1]),
                        [2] = ((theRow + 1) < fullHeight) && ((dotArray[(theRow + 1) * fullWidth + theCol])),
                        [1] = ((theRow + 1) < fullHeight) && ((theCol + 1) < fullWidth) && ((dotArray[(theRow + 1) * fullWidth + theCol + 1]))
                    };
                    resultStringBuilder.Append(RR.a51[bitsBmp.Data]);
                    // Added after the last column pair of every row pair except the final one.
                    // With 14 rows, no terminator follows the row starting at 12.
                    if (((theCol + 2) >= fullWidth) && ((theRow + 2) < fullHeight)) resultStringBuilder.Append(LineTerminator); //Assume every dm line will be returned
                }
            }
            return resultStringBuilder.ToString();
        }

        /// <summary>
        /// Works like EncodeIntoFontFourBit, but each glyph covers 2 columns × 3 rows. The 6-bit
        /// value ranges from 0 to 63 and indexes RR.a52.
        /// </summary>
        private string EncodeIntoFontSixBit(BitArray dotArray)
        {
            Int32 fullWidth = BarcodeDescription.SymbolSizeCols + (QuietZoneWidth * 2) + (BorderWidth * 2);
            Int32 fullHeight = BarcodeDescription.SymbolSizeRows + (QuietZoneWidth * 2) + (BorderWidth * 2);
            StringBuilder resultStringBuilder = new StringBuilder();
            for (Int32 theRow = 0; theRow < fullHeight; theRow += 3)
            {
                for (Int32 theCol = 0; theCol < fullWidth; theCol += 2)
                {
                    BitVector32 bitsBmp = new BitVector32
                    {
                        [32] = dotArray[theRow * fullWidth + theCol],
                        [16] = (theCol + 1) < (fullWidth) && (dotArray[theRow * fullWidth + theCol + 1]),
                        [8] = (theRow + 1) < (fullHeight) && (dotArray[(theRow + 1) * fullWidth + theCol]),
                        [4] = (theRow + 1) < (fullHeight) && (theCol + 1) < (fullWidth) && (dotArray[(theRow + 1) * fullWidth + theCol + 1]),
                        [2] = (theRow + 2) < (fullHeight) && (dotArray[(theRow + 2) * fullWidth + theCol]),
                        [1] = (theRow + 2) < (fullHeight) && (theCol + 1) < (fullWidth) && (dotArray[(theRow + 2) * fullWidth + theCol + 1])
                    };
                    resultStringBuilder.Append(RR.a52[bitsBmp.Data]);
                    // A new row pair starts every 3 modules, so the terminator is skipped only
                    // when this glyph row is the last.
                    if (((theCol + 2) >= fullWidth) && ((theRow + 3) < fullHeight)) resultStringBuilder.Append(LineTerminator); //Assume every dm line will be returned
                }
            }
            return resultStringBuilder.ToString();
        }
        #endregion

        #region Gs1
        /// <summary>
        /// Use the tweaked escape strings presented
        /// </summary>
        public static String FormatGs1Text(String fullCtxt, Gs1AiTextFormat textFormat,Boolean tweakEscapeString=false)
        {
            // Passes the arguments through to Gs1128.EncodeText without changing them.
            return Gs1128.EncodeText( fullCtxt , textFormat , tweakEscapeString);
        }

        #endregion
    }

}
