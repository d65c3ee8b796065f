using System;
using System.IO;
using System.Text;
using CRUFLDataMatrix;
using CRUFLQrCode;
using EvteNix.DataMatrix;
using EvteNix.QrCode;

namespace Example
{
    /// <summary>
    /// Calls each part's entry class on the text of the command line and prints what comes back.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: mono Example.exe TEXT");
                return 2;
            }
            string text = string.Join(" ", args);

            var dataMatrix = new DataMatrixFonts();
            Print("001 DataMatrixFonts.Encode", dataMatrix.Encode(text), dataMatrix.HasError, dataMatrix.ErrorNumber, dataMatrix.ErrorDescription);
            byte[] image = dataMatrix.ToImageBytes(text, "DejaVu Sans", 24f);
            File.WriteAllBytes("text.png", image);
            Console.WriteLine("001 DataMatrixFonts.ToImageBytes: " + image.Length + " bytes written to text.png");

            var qrCode = new QrCodeFonts();
            Print("002 QrCodeFonts.Encode", qrCode.Encode(text, 1, 2, false), qrCode.HasError, qrCode.ErrorNumber, qrCode.ErrorDescription);

            // A report asks for part 0, 1, 2 ... and joins them until one comes back empty.
            var report = new ZALRONORDataMatrix();
            Print("004 ZALRONORDataMatrix.DataMatrixEncode", Join(p => report.DataMatrixEncode(p, text)), false, 0, "");
            var qrReport = new ZALRONORQrCode();
            Print("006 ZALRONORQrCode.QrCodeEncode", Join(p => qrReport.QrCodeEncode(p, text, 1, 2, false)), false, 0, "");
            return 0;
        }

        private static string Join(Func<int, string> part)
        {
            var symbol = new StringBuilder();
            for (int partNum = 0; ; partNum++)
            {
                string text = part(partNum);
                if (text.Length == 0)
                    return symbol.ToString();
                symbol.Append(text);
            }
        }

        private static void Print(string call, string result, bool hasError, int errorNumber, string errorDescription)
        {
            Console.WriteLine(call + ":");
            Console.WriteLine(result.Length > 0 ? result : "(nothing)");
            if (hasError)
                Console.WriteLine("Error " + errorNumber + ": " + errorDescription);
            Console.WriteLine();
        }
    }
}
