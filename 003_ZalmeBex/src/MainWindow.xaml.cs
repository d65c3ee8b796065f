/*
 * Turns typed text into a QR or Micro QR barcode drawn as characters of the ZALRONOR_QR font. Each
 * control change handler calls Encode. Encode reads all option controls, maps their combo indices
 * to encoder parameters and calls the one shared QrCodeFonts instance. It then shows either the
 * barcode string in the barcode font or the encoder's error message in Tahoma. Encode does nothing
 * until the window has loaded, and the Loaded event runs the first encode. The copy handler puts
 * the shown barcode on the clipboard as both RTF and plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EvteNix.QrCode;

//-----------------------------------------------------------------------------------------

namespace ZalmeBex {
    public partial class MainWindow : Window {
        /// <summary>
        /// Shared by every Encode call; HasError, ErrorNumber and ErrorDescription describe the
        /// most recent call, which cboBarcodeType_SelectionChanged reads right after calling
        /// Encode.
        /// </summary>
        private readonly QrCodeFonts _encoder = new QrCodeFonts();

        //-----------------------------------------------------------------------------------------

        public MainWindow() {
            // Must run before LoadCombos, because the combo boxes it fills are created here.
            InitializeComponent();

            // Setting SelectedIndex in LoadCombos raises selection events during construction;
            // Encode ignores them because IsLoaded is still false, so this handler does the first
            // real encode.
            this.Loaded += (sender, args) => {
                Encode();
            };

            LoadCombos();
        }

        //-----------------------------------------------------------------------------------------

        private void LoadCombos() {
            List<string> symbolSizes = new List<string>();
            // Micro QR entries come first: i = 41 gives size 9 + 2 * 1 = 11 (M1), and i = 44 gives
            // 17 (M4).
            for (var i = 41; i <= 44; i++) {
                var size = 9 + 2 * (i - 40);
                symbolSizes.Add(string.Format("{0} : {1} x {2}", "Micro QR Size M" + (i - 40), size, size));
            }

            // QR versions 1 to 40 follow at indices 4 to 43: version 1 is 21 x 21 and version 40
            // is 21 + 39 * 4 = 177.
            for (var i = 0; i < 40; i++) {
                var size = 21 + i * 4;
                symbolSizes.Add(string.Format("{0} : {1} x {2}", "QR Size " + (i + 1), size, size));
            }

            cboSymbolSize.ItemsSource = symbolSizes;
            // Index 4 is "QR Size 1 : 21 x 21". This list order must match the index-to-version
            // mapping in Encode.
            cboSymbolSize.SelectedIndex = 4;

            // Encode passes index + 1 as the level, so L = 1 through H = 4.
            var errorCorrectionLevels = new[]
                {"1 - L", "2 - M", "3 - Q", "4 - H"};

            cboErrorCorrectionLevel.ItemsSource = errorCorrectionLevels;
            cboErrorCorrectionLevel.SelectedIndex = 0;

            // Encode reads the combo's Text, not its index, so these literal names (or typed text)
            // go straight to the encoder.
            var characterEncodings = new[]
                {
                    "UTF-8",
                    "ISO-8859-1",
                    "ISO-8859-2",
                    "ISO-8859-3",
                    "ISO-8859-4",
                    "ISO-8859-5",
                    "ISO-8859-6",
                    "ISO-8859-7",
                    "ISO-8859-8",
                    "ISO-8859-9",
                    "ISO-8859-10",
                    "ISO-8859-15",
                    "ISO-2022-JP",
                    "ISO-2022-JP-2",
                    "ISO-2022-KR"
                };

            cboCharacterOutputEncoding.ItemsSource = characterEncodings;
            cboCharacterOutputEncoding.SelectedIndex = 0;

            // The selected index is passed to FormatGs1Text as the format choice, so reordering
            // these entries changes the output format.
            var gs1TextFormatData = new[]
                {
                    "None",
                    "Parentheses",
                    "Parentheses And Spaces",
                    "Group By Four"
                };

            cboGs1TextFormat.ItemsSource = gs1TextFormatData;
            cboGs1TextFormat.SelectedIndex = 1;

            // Order must match the switch in Encode: 0 is CRLF, 1 is LF and 2 is CR.
            string[] lineTerminators = new[] {
                "CRLF  (ASCII: 013 010)",
                    "LF  (ASCII: 010)",
                    "CR  (ASCII: 013)"
            };

            cboLineTerminator.ItemsSource = lineTerminators;
            cboLineTerminator.SelectedIndex = 0;
        }

        //-----------------------------------------------------------------------------------------

        private void cboSymbolSize_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void txtDataToEncode_TextChanged(object sender, TextChangedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void SetBarcodeTextBox(string value) {
            txtBarcode.Text = value;
        }

        //-----------------------------------------------------------------------------------------

        private void Encode() {
            // Guards against the selection events raised by LoadCombos before the window is shown.
            if (!this.IsLoaded) {
                return;
            }

            // Empty input clears the barcode and the GS1 text.
            if (txtDataToEncode.Text.Length == 0) {
                SetBarcodeTextBox("");
                txtGS1Text.Text = "";
                return;
            }

            // If no terminator is selected (index -1), no case matches and an empty string goes to
            // the encoder.
            string inputData = string.Empty;

            int lineTerminatorComboIndex = cboLineTerminator.SelectedIndex;

            // Text box line breaks "\r\n" are rewritten as caret escapes for the chosen
            // terminator. For example, with LF, "A\r\nB" becomes "A^010B". A lone "\r" or "\n" is
            // left unchanged.
            switch (lineTerminatorComboIndex) {
                case 0: {
                        inputData = txtDataToEncode.Text.Replace("\r\n", "^013^010");
                        break;
                    }
                case 1: {
                        inputData = txtDataToEncode.Text.Replace("\r\n", "^010");
                        break;
                    }
                case 2: {
                        inputData = txtDataToEncode.Text.Replace("\r\n", "^013");
                        break;
                    }
            }

            int barcodeTypeComboIndex = cboBarcodeType.SelectedIndex;

            int errorCorrectionLevelComboIndex = cboErrorCorrectionLevel.SelectedIndex;
            int errorCorrectionLevel = errorCorrectionLevelComboIndex + 1;

            // Indices 0 to 3 become versions 41 to 44 (the Micro entries), and later indices
            // become QR versions. Index 6, for example, gives 6 - 4 + 1 = 3, which is "QR Size 3 :
            // 29 x 29".
            int versionComboIndex = cboSymbolSize.SelectedIndex;
            int version;

            if (versionComboIndex >= 0 && versionComboIndex <= 3) {
                version = versionComboIndex + 40 + 1;
            } else {
                version = versionComboIndex - 4 + 1;
            }

            string characterOutputEncoding = cboCharacterOutputEncoding.Text;

            // Casting truncates any fractional spinner value.
            int border = (int)spnBorderWidth.Value;

            int quietZone = (int)spnQuietZoneWidth.Value;

            bool escapeCircumflex = cbAllowSpecialChars.IsChecked == true;

            // Rows of the result are joined with "\r\n", which CopyToClipboard_OnClick later
            // splits on.
            string barcode = _encoder.Encode(inputData, version, errorCorrectionLevel, escapeCircumflex, barcodeTypeComboIndex, quietZone, border, characterOutputEncoding, "\r\n");

            // On failure, the box switches to an ordinary font for the message; the success path
            // below sets the barcode font back.
            if (_encoder.HasError) {
                txtBarcode.FontFamily = new FontFamily("Tahoma");
                txtBarcode.FontSize = 12.0f;

                string message = "Error " + _encoder.ErrorNumber + ": " + _encoder.ErrorDescription;

                // Error 2 also gets a hint showing the bracketed GS1 input format.
                if (_encoder.ErrorNumber == 2) {
                    message = message + Environment.NewLine + "Enter data in the following format: (99)1234(10)222211";
                }

                SetBarcodeTextBox(message);
                txtGS1Text.Text = "";

                return;
            }

            // Font size comes from the spinner, so a size change must re-run Encode to take
            // effect.
            txtBarcode.FontFamily = new FontFamily("ZALRONOR_QR");
            txtBarcode.FontSize = spnFontPointSize.Value;
            SetBarcodeTextBox(barcode);

            // txtGS1Text shows the GS1 text of GS1 QR, and nothing for plain QR.
            if (barcodeTypeComboIndex == 1) {
                int gs1TextFormatComboIndex = cboGs1TextFormat.SelectedIndex;
                bool multiLine = cbMultiLine.IsChecked == true;
                txtGS1Text.Text = _encoder.FormatGs1Text(inputData, gs1TextFormatComboIndex, multiLine);
            } else {
                txtGS1Text.Text = "";
            }
        }

        //-----------------------------------------------------------------------------------------

        private void cboErrorCorrectionLevel_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cboCharacterEncoding_TextInput(object sender, TextCompositionEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cboCharacterEncoding_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void spnFontPointSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void spnQuietZoneWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void spnBorderWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cboBarcodeType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Encode();

            // If switching to GS1 makes the current input fail, sample GS1 data replaces it.
            // Setting Text raises TextChanged, which encodes again.
            if ((_encoder.HasError) && (cboBarcodeType.SelectedIndex == 1)) {
                txtDataToEncode.Text = "(01)09501101530003(17)140404(10)AB-123";
            }
        }

        //-----------------------------------------------------------------------------------------

        private void cbMultiLine_Checked(object sender, RoutedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cbAllowSpecialChars_Checked(object sender, RoutedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cbAllowSpecialChars_Unchecked(object sender, RoutedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void cbMultiLine_Unchecked(object sender, RoutedEventArgs e) {
            Encode();
        }

        //-----------------------------------------------------------------------------------------

        private void CopyToClipboard_OnClick(object sender, RoutedEventArgs e) {
            var text = txtBarcode.Text;

            // Splits on the same "\r\n" row separator that Encode passed to the encoder.
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            Paragraph paragraph = new Paragraph();
            paragraph.FontFamily = new FontFamily("ZALRONOR_QR");
            // WPF font sizes are in 1/96-inch units, so multiplying by 96/72 turns the spinner
            // value into points: 12 becomes 16 units, which is 12 pt in the saved RTF.
            paragraph.FontSize = spnFontPointSize.Value * 1.3333333333333333;

            for (int i = 0; i < lines.Length; i++) {
                string line = lines[i];
                paragraph.Inlines.Add(line);

                // A LineBreak goes only between rows, so no blank line is added after the last
                // one.
                if (i < lines.Length - 1) {
                    paragraph.Inlines.Add(new LineBreak());
                }
            }

            FlowDocument document = new FlowDocument();
            document.Blocks.Add(paragraph);

            using (var stream = new MemoryStream()) {
                var textRange = new TextRange(document.ContentStart, document.ContentEnd);
                textRange.Save(stream, DataFormats.Rtf);

                // The RTF bytes are decoded as ASCII so they can be passed to SetText as a string.
                var rtfString = Encoding.ASCII.GetString(stream.ToArray());

                // Both the RTF form with the barcode font and the plain text are stored, so paste
                // targets without RTF support still get the raw characters.
                var dataObj = new DataObject();
                dataObj.SetText(rtfString, TextDataFormat.Rtf);
                dataObj.SetText(text);
                Clipboard.SetDataObject(dataObj);
            }
        }

        //-----------------------------------------------------------------------------------------

        private void CboLineTerminator_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            Encode();
        }
    }
}
