/*
 * Holds QR bill data as plain strings, filled either through the property setters or through
 * SetProperty. SetProperty trims a field label, strips its asterisks and maps it onto one
 * property. The newline, the header fields and the trailer start with fixed defaults, and every
 * other field starts as null until it is assigned. Each property only reads or writes its backing
 * field, so values are stored exactly as given, including null. The DebuggerBrowsable attributes
 * hide the backing fields, so a debugger view lists only the properties.
 */
using System;
using System.Diagnostics;

namespace EvteNix.QrCode.QrBill
{
    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// Class of QR Bill data source properties
    /// </summary>
    public class QrBillProps
    {
        /// <summary>
        /// The trailer starts as an empty string rather than null, so reading it before any
        /// assignment returns "".
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string rmtInfAddInfTrailer = @"";
        /// <summary>
        /// Defaults to a single line feed; the interpolated string has no holes, so it is just
        /// "\n". Label "X" or the NewLine setter replaces it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string newLine = $"\n";
        /// <summary>
        /// The three header fields start with fixed values; SetProperty labels "1", "2" and "3" or
        /// their setters overwrite them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string headerQrType = @"SPC";
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string headerVersion = @"0200";
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string headerCoding = @"1";
        /// <summary>
        /// From here on the fields have no initializer, so each stays null until its setter or
        /// matching label assigns it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfIban;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrAdrTp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrStrtNmOrAdrLine1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrBldgNbOrAdrLine2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrPstCd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrTwnNm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string cdtrInfCdtrCtry;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ccyAmtAmt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ccyAmtCcy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrAdrTp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrStrtNmOrAdrLine1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrBldgNbOrAdrLine2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrPstCd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrTwnNm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string ultmtDbtrCtry;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string rmtInfTp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string rmtInfRef;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string rmtInfAddInfUstrd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string rmtInfAddInfStdBkgInf;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo10;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo11;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo20;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo30;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo31;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo32;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo33;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string billInfo40;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string altPmtInfAltPmt;

        /// <summary>
        /// Method to set QR Bill property from QR Bill field
        /// </summary>
        /// <param name="fieldName">The label code of the QR Bill field</param>
        /// <param name="fieldValue">The value of the QR Bill field</param>
        /// <exception cref="ArgumentOutOfRangeException">ArgumentOutOfRangeException</exception>
        //-------------------------------------------------------------------------------------------
        public void SetProperty(string fieldName, string fieldValue)
        {
            // Trim runs before the asterisks are removed, so " *13 " becomes "*13" and then "13",
            // but " * 13" becomes " 13", keeps its inner space and matches no case. Passing
            // Replace a null replacement deletes every "*", wherever it sits, so "1*3" also
            // becomes "13". A null fieldName throws NullReferenceException at Trim.
            fieldName = fieldName.Trim().Replace(@"*", null);
            // Matching is an exact, case-sensitive comparison of the whole label, so "x" or "8Ref"
            // falls to the default case. fieldValue is never checked, so an empty or null value is
            // stored as is.
            switch (fieldName)
            {
                case @"X": NewLine = fieldValue; break;
                case @"1": HeaderQRType = fieldValue; break;
                case @"2": HeaderVersion = fieldValue; break;
                case @"3": HeaderCoding = fieldValue; break;
                case @"4": CdtrInfIBAN = fieldValue; break;
                // The order of the cases has no effect; each label appears once and sets exactly
                // one property.
                case @"28": CdtrInfCdtrAdrTp = fieldValue; break;
                case @"13": CdtrInfCdtrName = fieldValue; break;
                case @"15": CdtrInfCdtrStrtNmOrAdrLine1 = fieldValue; break;
                case @"16": CdtrInfCdtrBldgNbOrAdrLine2 = fieldValue; break;
                case @"17": CdtrInfCdtrPstCd = fieldValue; break;
                case @"18": CdtrInfCdtrTwnNm = fieldValue; break;
                case @"19": CdtrInfCdtrCtry = fieldValue; break;
                case @"26": CcyAmtAmt = fieldValue; break;
                case @"27": CcyAmtCcy = fieldValue; break;
                case @"29": UltmtDbtrAdrTp = fieldValue; break;
                case @"30": UltmtDbtrName = fieldValue; break;
                case @"31": UltmtDbtrStrtNmOrAdrLine1 = fieldValue; break;
                case @"32": UltmtDbtrBldgNbOrAdrLine2 = fieldValue; break;
                case @"33": UltmtDbtrPstCd = fieldValue; break;
                case @"34": UltmtDbtrTwnNm = fieldValue; break;
                case @"35": UltmtDbtrCtry = fieldValue; break;
                // Labels that start with a digit and carry a suffix are separate keys from the
                // plain digit labels, so "8ref" never reaches a "8" case.
                case @"8itpRmtInfTp": RmtInfTp = fieldValue; break;
                case @"8ref": RmtInfRef = fieldValue; break;
                case @"8ustrd": RmtInfAddInfUstrd = fieldValue; break;
                case @"8trl": RmtInfAddInfTrailer = fieldValue; break;
                case @"8stdBkgInf": RmtInfAddInfStdBkgInf = fieldValue; break;
                case @"9itpRmtInfAltPmt": AltPmtInfAltPmt = fieldValue; break;
                // Labels and property suffixes are unrelated numbers; label "6" sets BillInfo10
                // and label "7" sets BillInfo11.
                case @"6": BillInfo10 = fieldValue; break;
                case @"7": BillInfo11 = fieldValue; break;
                // Because the whole string is compared, "16" sets the creditor's second address
                // line while "16itpBill" sets BillInfo20.
                case @"16itpBill": BillInfo20 = fieldValue; break;
                // The "3…" labels differ only after the first character and by letter case
                // ("3Iitp", "3Dcrd", "3dad"); a bare "3" sets HeaderCoding instead.
                case @"3Iitp": BillInfo30 = fieldValue; break;
                case @"3Dcrd": BillInfo31 = fieldValue; break;
                case @"3Iph": BillInfo32 = fieldValue; break;
                case @"3Ird": BillInfo33 = fieldValue; break;
                case @"3dad": BillInfo40 = fieldValue; break;
                // Any other label throws, including one that is empty after trimming and asterisk
                // removal. This constructor overload takes its single string as the parameter
                // name, so that text ends up in ParamName.
                default: throw new ArgumentOutOfRangeException(@"Unexpected field name");
            }
        }

        //-------------------------------------------------------------------------------------------
        public string NewLine { get => newLine; set => newLine = value; }
        /// <summary>
        /// Every property is a direct pass-through with no trimming, validation or change
        /// notification, so callers must supply values already in the form they need.
        /// </summary>
        public string HeaderQRType { get => headerQrType; set => headerQrType = value; }
        public string HeaderVersion { get => headerVersion; set => headerVersion = value; }
        public string HeaderCoding { get => headerCoding; set => headerCoding = value; }
        /// <summary>
        /// The IBAN is stored without any format or checksum test; whatever string arrives is kept.
        /// </summary>
        public string CdtrInfIBAN { get => cdtrInfIban; set => cdtrInfIban = value; }
        public string CdtrInfCdtrAdrTp { get => cdtrInfCdtrAdrTp; set => cdtrInfCdtrAdrTp = value; }
        public string CdtrInfCdtrName { get => cdtrInfCdtrName; set => cdtrInfCdtrName = value; }
        public string CdtrInfCdtrStrtNmOrAdrLine1 { get => cdtrInfCdtrStrtNmOrAdrLine1; set => cdtrInfCdtrStrtNmOrAdrLine1 = value; }
        public string CdtrInfCdtrBldgNbOrAdrLine2 { get => cdtrInfCdtrBldgNbOrAdrLine2; set => cdtrInfCdtrBldgNbOrAdrLine2 = value; }
        public string CdtrInfCdtrPstCd { get => cdtrInfCdtrPstCd; set => cdtrInfCdtrPstCd = value; }
        public string CdtrInfCdtrTwnNm { get => cdtrInfCdtrTwnNm; set => cdtrInfCdtrTwnNm = value; }
        public string CdtrInfCdtrCtry { get => cdtrInfCdtrCtry; set => cdtrInfCdtrCtry = value; }
        /// <summary>
        /// The amount is kept as text, so no numeric parsing, rounding or range check happens here.
        /// </summary>
        public string CcyAmtAmt { get => ccyAmtAmt; set => ccyAmtAmt = value; }
        public string CcyAmtCcy { get => ccyAmtCcy; set => ccyAmtCcy = value; }
        public string UltmtDbtrAdrTp { get => ultmtDbtrAdrTp; set => ultmtDbtrAdrTp = value; }
        public string UltmtDbtrName { get => ultmtDbtrName; set => ultmtDbtrName = value; }
        public string UltmtDbtrStrtNmOrAdrLine1 { get => ultmtDbtrStrtNmOrAdrLine1; set => ultmtDbtrStrtNmOrAdrLine1 = value; }
        public string UltmtDbtrBldgNbOrAdrLine2 { get => ultmtDbtrBldgNbOrAdrLine2; set => ultmtDbtrBldgNbOrAdrLine2 = value; }
        public string UltmtDbtrPstCd { get => ultmtDbtrPstCd; set => ultmtDbtrPstCd = value; }
        public string UltmtDbtrTwnNm { get => ultmtDbtrTwnNm; set => ultmtDbtrTwnNm = value; }
        public string UltmtDbtrCtry { get => ultmtDbtrCtry; set => ultmtDbtrCtry = value; }
        public string RmtInfTp { get => rmtInfTp; set => rmtInfTp = value; }
        public string RmtInfRef { get => rmtInfRef; set => rmtInfRef = value; }
        public string RmtInfAddInfUstrd { get => rmtInfAddInfUstrd; set => rmtInfAddInfUstrd = value; }
        /// <summary>
        /// Unlike most neighbours this one returns "" until it is set, because of its field
        /// initializer.
        /// </summary>
        public string RmtInfAddInfTrailer { get => rmtInfAddInfTrailer; set => rmtInfAddInfTrailer = value; }
        public string RmtInfAddInfStdBkgInf { get => rmtInfAddInfStdBkgInf; set => rmtInfAddInfStdBkgInf = value; }
        public string BillInfo10 { get => billInfo10; set => billInfo10 = value; }
        public string BillInfo11 { get => billInfo11; set => billInfo11 = value; }
        public string BillInfo20 { get => billInfo20; set => billInfo20 = value; }
        public string BillInfo30 { get => billInfo30; set => billInfo30 = value; }
        public string BillInfo31 { get => billInfo31; set => billInfo31 = value; }
        public string BillInfo32 { get => billInfo32; set => billInfo32 = value; }
        public string BillInfo33 { get => billInfo33; set => billInfo33 = value; }
        public string BillInfo40 { get => billInfo40; set => billInfo40 = value; }
        /// <summary>
        /// Set by label "9itpRmtInfAltPmt"; stays null if that label is never passed and the setter
        /// is never called.
        /// </summary>
        public string AltPmtInfAltPmt { get => altPmtInfAltPmt; set => altPmtInfAltPmt = value; }
        //-------------------------------------------------------------------------------------------
    }
}
