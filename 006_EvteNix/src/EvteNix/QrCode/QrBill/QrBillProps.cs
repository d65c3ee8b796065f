/*
 * Holds the fields of a QR bill as plain strings that a caller fills in and later reads back.
 * Fields can be set either through the matching public property or by name through SetProperty,
 * which turns a textual field name into the same property assignment. Most fields start as null.
 * The line separator, the three header fields and the additional-information trailer start with
 * fixed defaults instead, so a caller only needs to override them when a different value is
 * wanted. No value is checked or converted anywhere: whatever string is given, including null or
 * empty, is stored exactly as passed.
 */
using System;

#pragma warning disable IDE1006
#pragma warning disable CA1716
#pragma warning disable CA1707

namespace EvteNix.QrCode.QrBill
{
	/// <summary>
	/// Every field and property here is a string, so amounts, codes and addresses are kept in
	/// whatever textual form the caller supplies.
	/// </summary>
	public class QrBillProps
	{
		/// <summary>
		/// Defaults to a carriage return plus line feed; it can be replaced through NewLine or by
		/// calling SetProperty with the name "NewLine".
		/// </summary>
		private string newLine = "\r\n";
		/// <summary>
		/// This and the next two header fields are preset so a new instance already carries header
		/// values without any setter being called.
		/// </summary>
		private string headerQRType = "SPC";
		private string headerVersion = "0200";
		private string headerCoding = "1";
		/// <summary>
		/// From here on, the fields hold null until assigned, except the trailer below.
		/// </summary>
		private string cdtrInfIBAN;
		private string cdtrInfCdtrAdrTp;
		private string cdtrInfCdtrName;
		private string cdtrInfCdtrStrtNmOrAdrLine1;
		private string cdtrInfCdtrBldgNbOrAdrLine2;
		private string cdtrInfCdtrPstCd;
		private string cdtrInfCdtrTwnNm;
		private string cdtrInfCdtrCtry;
		private string ccyAmtAmt;
		private string ccyAmtCcy;
		private string ultmtDbtrAdrTp;
		private string ultmtDbtrName;
		private string ultmtDbtrStrtNmOrAdrLine1;
		private string ultmtDbtrBldgNbOrAdrLine2;
		private string ultmtDbtrPstCd;
		private string ultmtDbtrTwnNm;
		private string ultmtDbtrCtry;
		private string rmtInfTp;
		private string rmtInfRef;
		private string rmtInfAddInfUstrd;
		/// <summary>
		/// The trailer is the only non-header field with a preset value; assigning null or an empty
		/// string replaces it like any other field.
		/// </summary>
		private string rmtInfAddInfTrailer = "S1";
		private string rmtInfAddInfStdBkgInf;
		private string billInfo10;
		private string billInfo11;
		private string billInfo20;
		private string billInfo30;
		private string billInfo31;
		private string billInfo32;
		private string billInfo33;
		private string billInfo40;
		private string altPmtInfAltPmt;

		/// <summary>
		/// Normalizes fieldName and then assigns fieldValue to the property of that name. For
		/// example, " Cdtr-Inf-IBAN " becomes "CdtrInfIBAN" and sets CdtrInfIBAN. The match is
		/// case-sensitive, so "cdtrinfiban" falls through to the exception. A null fieldName fails
		/// inside Trim before any field changes. A null fieldValue is stored as null. Calling it
		/// twice with the same name keeps only the last value.
		/// </summary>
		public void SetProperty(string fieldName, string fieldValue)
		{
			// Trim removes surrounding whitespace. Replace with a null replacement deletes every
			// hyphen, so hyphenated and run-together spellings of a name select the same case.
			fieldName = fieldName.Trim().Replace("-", null);
			switch (fieldName) {
			case "NewLine":
				NewLine = fieldValue;
				break;
			case "HeaderQRType":
				HeaderQRType = fieldValue;
				break;
			case "HeaderVersion":
				HeaderVersion = fieldValue;
				break;
			case "HeaderCoding":
				HeaderCoding = fieldValue;
				break;
			case "CdtrInfIBAN":
				CdtrInfIBAN = fieldValue;
				break;
			case "CdtrInfCdtrAdrTp":
				CdtrInfCdtrAdrTp = fieldValue;
				break;
			case "CdtrInfCdtrName":
				CdtrInfCdtrName = fieldValue;
				break;
			case "CdtrInfCdtrStrtNmOrAdrLine1":
				CdtrInfCdtrStrtNmOrAdrLine1 = fieldValue;
				break;
			case "CdtrInfCdtrBldgNbOrAdrLine2":
				CdtrInfCdtrBldgNbOrAdrLine2 = fieldValue;
				break;
			case "CdtrInfCdtrPstCd":
				CdtrInfCdtrPstCd = fieldValue;
				break;
			case "CdtrInfCdtrTwnNm":
				CdtrInfCdtrTwnNm = fieldValue;
				break;
			case "CdtrInfCdtrCtry":
				CdtrInfCdtrCtry = fieldValue;
				break;
			case "CcyAmtAmt":
				CcyAmtAmt = fieldValue;
				break;
			case "CcyAmtCcy":
				CcyAmtCcy = fieldValue;
				break;
			case "UltmtDbtrAdrTp":
				UltmtDbtrAdrTp = fieldValue;
				break;
			case "UltmtDbtrName":
				UltmtDbtrName = fieldValue;
				break;
			case "UltmtDbtrStrtNmOrAdrLine1":
				UltmtDbtrStrtNmOrAdrLine1 = fieldValue;
				break;
			case "UltmtDbtrBldgNbOrAdrLine2":
				UltmtDbtrBldgNbOrAdrLine2 = fieldValue;
				break;
			case "UltmtDbtrPstCd":
				UltmtDbtrPstCd = fieldValue;
				break;
			case "UltmtDbtrTwnNm":
				UltmtDbtrTwnNm = fieldValue;
				break;
			case "UltmtDbtrCtry":
				UltmtDbtrCtry = fieldValue;
				break;
			case "RmtInfTp":
				RmtInfTp = fieldValue;
				break;
			case "RmtInfRef":
				RmtInfRef = fieldValue;
				break;
			case "RmtInfAddInfUstrd":
				RmtInfAddInfUstrd = fieldValue;
				break;
			case "RmtInfAddInfTrailer":
				RmtInfAddInfTrailer = fieldValue;
				break;
			case "RmtInfAddInfStdBkgInf":
				RmtInfAddInfStdBkgInf = fieldValue;
				break;
			// The position of this case before the BillInfo cases has no effect, since each label
			// in a switch matches independently.
			case "AltPmtInfAltPmt":
				AltPmtInfAltPmt = fieldValue;
				break;
			case "BillInfo10":
				BillInfo10 = fieldValue;
				break;
			case "BillInfo11":
				BillInfo11 = fieldValue;
				break;
			case "BillInfo20":
				BillInfo20 = fieldValue;
				break;
			case "BillInfo30":
				BillInfo30 = fieldValue;
				break;
			case "BillInfo31":
				BillInfo31 = fieldValue;
				break;
			case "BillInfo32":
				BillInfo32 = fieldValue;
				break;
			case "BillInfo33":
				BillInfo33 = fieldValue;
				break;
			case "BillInfo40":
				BillInfo40 = fieldValue;
				break;
			// Any name not listed throws without assigning anything, so fields set by earlier
			// calls keep their values.
			default:
				throw new ArgumentOutOfRangeException("Field name not valid");
			}
		}

		/// <summary>
		/// Like every property below, this is a direct pass-through to its backing field with no
		/// validation or trimming.
		/// </summary>
		public string NewLine
		{
			get {
				return newLine;
			}
			set {
				newLine = value;
			}
		}

		public string HeaderQRType
		{
			get {
				return headerQRType;
			}
			set {
				headerQRType = value;
			}
		}

		public string HeaderVersion
		{
			get {
				return headerVersion;
			}
			set {
				headerVersion = value;
			}
		}

		public string HeaderCoding
		{
			get {
				return headerCoding;
			}
			set {
				headerCoding = value;
			}
		}

		/// <summary>
		/// The value is kept as given; spaces, letter case and format are not checked here.
		/// </summary>
		public string CdtrInfIBAN
		{
			get {
				return cdtrInfIBAN;
			}
			set {
				cdtrInfIBAN = value;
			}
		}

		public string CdtrInfCdtrAdrTp
		{
			get {
				return cdtrInfCdtrAdrTp;
			}
			set {
				cdtrInfCdtrAdrTp = value;
			}
		}

		public string CdtrInfCdtrName
		{
			get {
				return cdtrInfCdtrName;
			}
			set {
				cdtrInfCdtrName = value;
			}
		}

		public string CdtrInfCdtrStrtNmOrAdrLine1
		{
			get {
				return cdtrInfCdtrStrtNmOrAdrLine1;
			}
			set {
				cdtrInfCdtrStrtNmOrAdrLine1 = value;
			}
		}

		public string CdtrInfCdtrBldgNbOrAdrLine2
		{
			get {
				return cdtrInfCdtrBldgNbOrAdrLine2;
			}
			set {
				cdtrInfCdtrBldgNbOrAdrLine2 = value;
			}
		}

		public string CdtrInfCdtrPstCd
		{
			get {
				return cdtrInfCdtrPstCd;
			}
			set {
				cdtrInfCdtrPstCd = value;
			}
		}

		public string CdtrInfCdtrTwnNm
		{
			get {
				return cdtrInfCdtrTwnNm;
			}
			set {
				cdtrInfCdtrTwnNm = value;
			}
		}

		public string CdtrInfCdtrCtry
		{
			get {
				return cdtrInfCdtrCtry;
			}
			set {
				cdtrInfCdtrCtry = value;
			}
		}

		/// <summary>
		/// The amount is stored as text, so any number formatting must already be done by the
		/// caller.
		/// </summary>
		public string CcyAmtAmt
		{
			get {
				return ccyAmtAmt;
			}
			set {
				ccyAmtAmt = value;
			}
		}

		/// <summary>
		/// The currency is free text here and is not checked against any list.
		/// </summary>
		public string CcyAmtCcy
		{
			get {
				return ccyAmtCcy;
			}
			set {
				ccyAmtCcy = value;
			}
		}

		public string UltmtDbtrAdrTp
		{
			get {
				return ultmtDbtrAdrTp;
			}
			set {
				ultmtDbtrAdrTp = value;
			}
		}

		public string UltmtDbtrName
		{
			get {
				return ultmtDbtrName;
			}
			set {
				ultmtDbtrName = value;
			}
		}

		public string UltmtDbtrStrtNmOrAdrLine1
		{
			get {
				return ultmtDbtrStrtNmOrAdrLine1;
			}
			set {
				ultmtDbtrStrtNmOrAdrLine1 = value;
			}
		}

		public string UltmtDbtrBldgNbOrAdrLine2
		{
			get {
				return ultmtDbtrBldgNbOrAdrLine2;
			}
			set {
				ultmtDbtrBldgNbOrAdrLine2 = value;
			}
		}

		public string UltmtDbtrPstCd
		{
			get {
				return ultmtDbtrPstCd;
			}
			set {
				ultmtDbtrPstCd = value;
			}
		}

		public string UltmtDbtrTwnNm
		{
			get {
				return ultmtDbtrTwnNm;
			}
			set {
				ultmtDbtrTwnNm = value;
			}
		}

		public string UltmtDbtrCtry
		{
			get {
				return ultmtDbtrCtry;
			}
			set {
				ultmtDbtrCtry = value;
			}
		}

		public string RmtInfTp
		{
			get {
				return rmtInfTp;
			}
			set {
				rmtInfTp = value;
			}
		}

		public string RmtInfRef
		{
			get {
				return rmtInfRef;
			}
			set {
				rmtInfRef = value;
			}
		}

		public string RmtInfAddInfUstrd
		{
			get {
				return rmtInfAddInfUstrd;
			}
			set {
				rmtInfAddInfUstrd = value;
			}
		}

		/// <summary>
		/// Reading this before any assignment returns the preset default rather than null.
		/// </summary>
		public string RmtInfAddInfTrailer
		{
			get {
				return rmtInfAddInfTrailer;
			}
			set {
				rmtInfAddInfTrailer = value;
			}
		}

		public string RmtInfAddInfStdBkgInf
		{
			get {
				return rmtInfAddInfStdBkgInf;
			}
			set {
				rmtInfAddInfStdBkgInf = value;
			}
		}

		/// <summary>
		/// The BillInfo properties are independent slots that can each be set or left null on their
		/// own.
		/// </summary>
		public string BillInfo10
		{
			get {
				return billInfo10;
			}
			set {
				billInfo10 = value;
			}
		}

		public string BillInfo11
		{
			get {
				return billInfo11;
			}
			set {
				billInfo11 = value;
			}
		}

		public string BillInfo20
		{
			get {
				return billInfo20;
			}
			set {
				billInfo20 = value;
			}
		}

		public string BillInfo30
		{
			get {
				return billInfo30;
			}
			set {
				billInfo30 = value;
			}
		}

		public string BillInfo31
		{
			get {
				return billInfo31;
			}
			set {
				billInfo31 = value;
			}
		}

		public string BillInfo32
		{
			get {
				return billInfo32;
			}
			set {
				billInfo32 = value;
			}
		}

		public string BillInfo33
		{
			get {
				return billInfo33;
			}
			set {
				billInfo33 = value;
			}
		}

		public string BillInfo40
		{
			get {
				return billInfo40;
			}
			set {
				billInfo40 = value;
			}
		}

		/// <summary>
		/// This is settable by name through SetProperty with "AltPmtInfAltPmt" as well as directly.
		/// </summary>
		public string AltPmtInfAltPmt
		{
			get {
				return altPmtInfAltPmt;
			}
			set {
				altPmtInfAltPmt = value;
			}
		}
	}
}
