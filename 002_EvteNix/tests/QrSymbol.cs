using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace EvteNix.QrCode.Tests
{
    /// <summary>
    /// Turns a QR font string back into modules and decodes them: ZXing.Net for QR Code, zxing-cpp for Micro QR.
    /// </summary>
    internal static class QrSymbol
    {
        private const int Scale = 4;
        private const int Margin = 4;

        // Each character holds 2 x 2 modules: value (c - 32) = 8 top left, 4 top right, 2 bottom left, 1 bottom right.
        public static bool[,] ToModules(string font, string lineTerminator = "\r\n")
        {
            string[] rows = font.Split(new[] { lineTerminator }, StringSplitOptions.None);
            int width = rows[0].Length * 2;
            var modules = new bool[rows.Length * 2, width];
            for (int r = 0; r < rows.Length; r++)
            {
                Assert(rows[r].Length * 2 == width, "rows of unequal length");
                for (int c = 0; c < rows[r].Length; c++)
                {
                    int v = rows[r][c] - 32;
                    Assert(v >= 0 && v < 16, "character outside the font: " + (int)rows[r][c]);
                    modules[2 * r, 2 * c] = (v & 8) != 0;
                    modules[2 * r, 2 * c + 1] = (v & 4) != 0;
                    modules[2 * r + 1, 2 * c] = (v & 2) != 0;
                    modules[2 * r + 1, 2 * c + 1] = (v & 1) != 0;
                }
            }
            return modules;
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        private static byte[] ToPixels(bool[,] modules, out int width, out int height)
        {
            width = (modules.GetLength(1) + 2 * Margin) * Scale;
            height = (modules.GetLength(0) + 2 * Margin) * Scale;
            var pixels = new byte[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int my = y / Scale - Margin, mx = x / Scale - Margin;
                    bool dark = my >= 0 && mx >= 0 && my < modules.GetLength(0) && mx < modules.GetLength(1) && modules[my, mx];
                    pixels[y * width + x] = dark ? (byte)0 : (byte)255;
                }
            return pixels;
        }

        public static Result Decode(string font, string characterSet = "UTF-8", string lineTerminator = "\r\n")
        {
            byte[] pixels = ToPixels(ToModules(font, lineTerminator), out int width, out int height);
            var source = new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
            var hints = new Dictionary<DecodeHintType, object>
            {
                { DecodeHintType.TRY_HARDER, true },
                { DecodeHintType.CHARACTER_SET, characterSet }
            };
            return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
        }

        /// <summary>
        /// The text and symbology identifier that zxing-cpp (Debian's python3-zxing-cpp) reads, or null.
        /// </summary>
        public static string[] DecodeWithZxingCpp(string font, string lineTerminator = "\r\n")
        {
            bool[,] modules = ToModules(font, lineTerminator);
            var rows = new StringBuilder();
            for (int y = 0; y < modules.GetLength(0); y++)
            {
                for (int x = 0; x < modules.GetLength(1); x++)
                    rows.Append(modules[y, x] ? '1' : '0');
                rows.Append('\n');
            }
            const string script =
                "import sys, numpy, zxingcpp\n" +
                "m = numpy.array([[0 if c == '1' else 255 for c in l] for l in sys.stdin.read().split()], dtype=numpy.uint8)\n" +
                "m = numpy.pad(m, 4, constant_values=255).repeat(4, 0).repeat(4, 1)\n" +
                "r = zxingcpp.read_barcode(m)\n" +
                "sys.stdout.buffer.write(((r.format.name + '\\n' + r.symbology_identifier + '\\n' + r.text) if r else '').encode('utf-8'))\n";
            var info = new ProcessStartInfo("/usr/bin/python3", "-c \"" + script.Replace("\"", "\\\"") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(rows.ToString());
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Length == 0 ? null : output.Split(new[] { '\n' }, 3);
            }
        }
    }
}
