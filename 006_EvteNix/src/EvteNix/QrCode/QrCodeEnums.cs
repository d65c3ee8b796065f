/*
 * Holds the 4-bit QR mode indicator codes and the FNC1 modes; Fnc1Mode values 0 to 2 match the
 * integer callers pass, which is clamped into that range before casting.
 */
using System;

namespace EvteNix.QrCode
{
    enum ModeIndicator
    {
        Terminator = 0x00,
        Numeric = 0x01,
        Alphanumeric = 0x02,
        Byte = 0x04,
        Kanji = 0x08,
        Eci = 0x07,
        Fnc1First = 0x05,
        Fnc1Second = 0x09,
        StructuredAppend = 0x03
    }

    enum Fnc1Mode
    {
        NotUsed = 0, // Regular Barcode
        FirstPosition = 1,  // GS1 Compliant Barcode
        SecondPosition = 2,   // AIM Compliant Barcode
        None = NotUsed,
        First = FirstPosition,
        Second = SecondPosition
    }
}
