/*
 * Defines the dual COM interface implemented by DataMatrixFonts, so clients can bind early through
 * the vtable or late through IDispatch. The fixed Guid and DispIds identify the interface and its
 * members to registered clients, so changing them breaks clients bound to the old values.
 */
using System.Runtime.InteropServices;

namespace EvteNix.DataMatrix
{
    [Guid("927889BB-5984-4B90-8DCB-CCAF4DC332DF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIDataMatrixFonts
    {
        [DispId(1)]
        string Encode(string strBarcode, int symbolSize = 1, string dataMatrixEncoding = "Auto",
            bool allowSpecialChars = true,
            bool isGs1 = false, int quietZoneWidth = 0, int borderWidth = 0, string characterEncoding = "UTF-8",
            string lineTerminator = "\r\n");

        [DispId(2)]
        string FormatGs1Text(string strBarcode, int textFormat = 1, bool multiLine = false);

        [DispId(3)]
        byte[] ToImageBytes(string strText, string fontName, float fontSize, float dpi = 96.0F,
            string imageType = "png");

        [DispId(4)]
        bool HasError { get; }

        [DispId(5)]
        int ErrorNumber { get; }

        [DispId(6)]
        string ErrorDescription { get; }
    }
}
