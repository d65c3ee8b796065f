/*
 * Exposes a COM-visible front end that forwards each call to one DataMatrix instance held for the
 * object's lifetime. Encode copies all of its optional arguments onto that instance's settings
 * before encoding, so each call overwrites them rather than keeping values from the last call.
 * FormatGs1Text and ToImageBytes pass straight to static helpers. The three error properties read
 * the Error of the held instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvteNix.DataMatrix
{
    [Guid("DA233840-5F2B-4399-8210-8C8528AD4479")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DataMatrixFonts : IIDataMatrixFonts
    {
        private readonly DataMatrix _dataMatrix = new DataMatrix();

        public string Encode(string strBarcode, int symbolSize = 1, string dataMatrixEncoding = "Auto",
            bool allowSpecialChars = true,
            bool isGs1 = false, int quietZoneWidth = 0, int borderWidth = 0, string characterEncoding = "UTF-8",
            string lineTerminator = "\r\n")
        {
            // Maps the 1-based symbolSize onto zero-based DataMatrixSize values: 1 gives value 0
            // and 5 gives value 4. Anything above 30 becomes Size16x48, and anything below 1
            // becomes Size10x10.
            if (symbolSize >= 1)
            {
                if (symbolSize > 30)
                    _dataMatrix.MinimumSize = DataMatrixSize.Size16x48;
                else
                    _dataMatrix.MinimumSize = (DataMatrixSize)(symbolSize - 1);
            }
            else
            {
                _dataMatrix.MinimumSize = DataMatrixSize.Size10x10;
            }


            try
            {
                // Parses the name ignoring case, so "c40" selects C40; an unknown or null name
                // falls back to Auto instead of throwing.
                _dataMatrix.DataMatrixEncoding = (DataMatrixEncoding)Enum.Parse(typeof(DataMatrixEncoding),
                    dataMatrixEncoding, true);
            }
            catch (Exception)
            {
                _dataMatrix.DataMatrixEncoding = DataMatrixEncoding.Auto;
            }

            _dataMatrix.AllowSpecialChars = allowSpecialChars;
            _dataMatrix.IsGs1 = isGs1;
            _dataMatrix.QuietZoneWidth = quietZoneWidth;
            _dataMatrix.BorderWidth = borderWidth;
            _dataMatrix.CharacterEncoding = Encoding.GetEncoding(characterEncoding);
            _dataMatrix.LineTerminator = lineTerminator;
            return _dataMatrix.Encode(strBarcode);
        }

        public string FormatGs1Text(string strBarcode, int textFormat = 1, bool multiLine = false)
        {
            // Only 0 to 3 match Gs1AiTextFormat values; anything else returns an empty string
            // without calling the formatter.
            if (textFormat < 0 || textFormat > 3)
            {
                return "";
            }

            return DataMatrix.FormatGs1Text(strBarcode, (Gs1AiTextFormat)textFormat, multiLine);
        }

        public byte[] ToImageBytes(string strText, string fontName, float fontSize, float dpi = 96.0F,
            string imageType = "png")
        {
            return ImageMaker.ToImageBytes(fontName, strText, fontSize, dpi, imageType);
        }

        public bool HasError => _dataMatrix.Error.HasError;

        public int ErrorNumber => _dataMatrix.Error.ErrorNumber;

        public string ErrorDescription => _dataMatrix.Error.ErrorDescription;
    }
}
