/*
 * Turns a flat key/value string array into a QR-bill text payload. Encode checks the header and
 * pair layout, tests each value against a pattern, and stores each pair in a QrBillProps.
 * FormatText then writes the fields in a fixed order, one per line, using the separator from that
 * object, and CreateBillingInfo adds the billing line. VerifyAddress is a separate check for party
 * data and reports its first failure through ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace EvteNix.QrCode.QrBill
{
    public class QrBillEncoder
    {
        /// <summary>
        /// Holds the reason set by a failing VerifyAddress call; each public method clears it
        /// first.
        /// </summary>
        string ErrorMessage { get; set; }

        private readonly Regex valueRegex = new Regex(StringDecoder.DecodeString("", 63506));

        // Method for encoding a QR-Bill string
        public string Encode(string[] data)
        {
            ErrorMessage = null;
            // The array must start with "SPC" followed by key/value pairs, so its length must be
            // odd: a length of 5 gives pairs at 1–2 and 3–4, while a length of 4 would leave a key
            // without a value.
            if (data.Length == 0 || data[0] != "SPC" || data.Length % 2 == 0) return "[ Error: invalid format ]";     // KEYS

            // PROPS
            QrBillProps p = new QrBillProps();
            for (int i = 1; i < data.Length; i += 2)
            {
                var value = data[i + 1];
                // The first value that fails the pattern stops encoding, and that value is
                // appended to the returned error text; pairs before it have already been stored in
                // p.
                if (!valueRegex.IsMatch(value)) return "[ Error: value too long ] " + value;
                p.SetProperty(data[i], value);
            }

            // DATA
            return FormatText(p);
        }

        private string FormatText(QrBillProps p)
        {
            string cr = p.NewLine;
            StringBuilder sb = new StringBuilder();
            sb.Append(p.HeaderQRType + cr);
            sb.Append(p.HeaderVersion + cr);
            sb.Append(p.HeaderCoding + cr);
            sb.Append(p.CdtrInfIBAN + cr);
            sb.Append(p.CdtrInfCdtrAdrTp + cr);
            sb.Append(p.CdtrInfCdtrName + cr);
            sb.Append(p.CdtrInfCdtrStrtNmOrAdrLine1 + cr);
            sb.Append(p.CdtrInfCdtrBldgNbOrAdrLine2 + cr);
            sb.Append(p.CdtrInfCdtrPstCd + cr);
            sb.Append(p.CdtrInfCdtrTwnNm + cr);
            sb.Append(p.CdtrInfCdtrCtry + cr);
            // These seven separators add seven empty lines to the output.
            sb.Append(cr + cr + cr + cr + cr + cr + cr);
            sb.Append(p.CcyAmtAmt + cr);
            sb.Append(p.CcyAmtCcy + cr);
            sb.Append(p.UltmtDbtrAdrTp + cr);
            sb.Append(p.UltmtDbtrName + cr);
            sb.Append(p.UltmtDbtrStrtNmOrAdrLine1 + cr);
            sb.Append(p.UltmtDbtrBldgNbOrAdrLine2 + cr);
            sb.Append(p.UltmtDbtrPstCd + cr);
            sb.Append(p.UltmtDbtrTwnNm + cr);
            sb.Append(p.UltmtDbtrCtry + cr);
            sb.Append(p.RmtInfTp + cr);
            sb.Append(p.RmtInfRef + cr);
            sb.Append(p.RmtInfAddInfUstrd + cr);
            sb.Append(p.RmtInfAddInfTrailer + cr);
            string billing = CreateBillingInfo(p);
            // The billing line and the alternate payment line are written only when they are
            // non-empty, so the number of output lines can vary.
            if (!String.IsNullOrEmpty(billing)) sb.Append(billing + cr);
            if (!string.IsNullOrEmpty(p.AltPmtInfAltPmt)) sb.Append(p.AltPmtInfAltPmt + cr);
            // Each field adds a trailing separator, so the last one is removed to keep the payload
            // from ending with a line break.
            sb.Remove(sb.Length - cr.Length, cr.Length);
            return sb.ToString();
        }

        private string CreateBillingInfo(QrBillProps p)
        {
            StringBuilder sb = new StringBuilder();

            // Standard booking info, when present, is used as the whole billing line, and the
            // numbered BillInfo fields are ignored.
            if (p.RmtInfAddInfStdBkgInf?.Length > 0)            // per Barcode standard
            {
                sb.Append(p.RmtInfAddInfStdBkgInf);
            }
            else
            {
                // data may be grouped in any order, in my path groups are in numeric order
                if (!string.IsNullOrEmpty(p.BillInfo10 + p.BillInfo11 + p.BillInfo20 + p.BillInfo30 + p.BillInfo31 + p.BillInfo32 + p.BillInfo33 + p.BillInfo40))
                {
                    // For example, BillInfo10 "123" and BillInfo30 "456" give
                    // "//S1/10/123/30/456", with the tags always in numeric order.
                    sb.Append("//S1");
                    if (!string.IsNullOrEmpty(p.BillInfo10)) sb.Append($"/10/{p.BillInfo10}");
                    if (!string.IsNullOrEmpty(p.BillInfo11)) sb.Append($"/11/{p.BillInfo11}");

                    if (!string.IsNullOrEmpty(p.BillInfo20)) sb.Append($"/20/{p.BillInfo20}");

                    if (!string.IsNullOrEmpty(p.BillInfo30)) sb.Append($"/30/{p.BillInfo30}");
                    if (!string.IsNullOrEmpty(p.BillInfo31)) sb.Append($"/31/{p.BillInfo31}");
                    if (!string.IsNullOrEmpty(p.BillInfo32)) sb.Append($"/32/{p.BillInfo32}");
                    if (!string.IsNullOrEmpty(p.BillInfo33)) sb.Append($"/33/{p.BillInfo33}");

                    if (!string.IsNullOrEmpty(p.BillInfo40)) sb.Append($"/40/{p.BillInfo40}");
                }
            }
            // This is an empty string when no billing data is set, which FormatText uses to skip
            // the line.
            return sb.ToString();
        }

        // Verification uses Swiss requirements for Parties
        // Returns true if all values OK, or else false and sets the error message
        public bool VerifyAddress(string addressType, string name, string line1, string line2, string postalCode, string town, string country)
        {
            ErrorMessage = null;
            // Only the name and address type are checked, and in this order, so the message
            // describes the first failure found.
            if (String.IsNullOrEmpty(name))
            {
                ErrorMessage = "Name is required.";
                return false;
            }
            if(name?.Length>70)
            {
                ErrorMessage = "Name is too long (70 maximum).";
                return false;
            }
            // The comparison is case-sensitive, so "k" or "s" is rejected.
            if (addressType != "K" && addressType != "S")
            {
                ErrorMessage = "Address Type must be K or S";
                return false;
            }
            return true;
        }
    }
}
