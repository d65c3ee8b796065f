using System.Collections.Generic;

namespace EvteNix
{
    /// <summary>
    /// The GS1 Application Identifiers of the GS1 General Specifications: data lengths, data title, content and the
    /// position of the check digit (0 when there is none).
    /// </summary>
    internal static class Gs1AppIdentifiers
    {
        /// <summary>
        /// The two-digit AI prefixes whose data length is predefined, so that no FNC1 separator follows them.
        /// </summary>
        public static readonly int[] AisWithNumericValuesLessThan100 =
        {
            0, 1, 2, 3, 4, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 31, 32, 33, 34, 35, 36, 41
        };

        private static readonly Dictionary<int, AiNumber> Ais = new Dictionary<int, AiNumber>();

        static Gs1AppIdentifiers()
        {
            Add(new AiNumber(0, 18, 18, 0, 0, "SSCC", "Serial Shipping Container Code", 18));
            Add(new AiNumber(1, 14, 14, 0, 0, "GTIN", "Global Trade Item Number", 14));
            Add(new AiNumber(2, 14, 14, 0, 0, "CONTENT", "GTIN of contained trade items", 14));
            Add(new AiNumber(3, 14, 14, 0, 0, "MTO GTIN", "GTIN of a made-to-order trade item", 14));
            Add(new AiNumber(10, 0, 0, 1, 20, "BATCH/LOT", "Batch or lot number"));
            Add(new AiNumber(11, 6, 6, 0, 0, "PROD DATE", "Production date (YYMMDD)"));
            Add(new AiNumber(12, 6, 6, 0, 0, "DUE DATE", "Due date (YYMMDD)"));
            Add(new AiNumber(13, 6, 6, 0, 0, "PACK DATE", "Packaging date (YYMMDD)"));
            Add(new AiNumber(15, 6, 6, 0, 0, "BEST BEFORE or BEST BY", "Best before date (YYMMDD)"));
            Add(new AiNumber(16, 6, 6, 0, 0, "SELL BY", "Sell by date (YYMMDD)"));
            Add(new AiNumber(17, 6, 6, 0, 0, "USE BY or EXPIRY", "Expiration date (YYMMDD)"));
            Add(new AiNumber(20, 2, 2, 0, 0, "VARIANT", "Internal product variant"));
            Add(new AiNumber(21, 0, 0, 1, 20, "SERIAL", "Serial number"));
            Add(new AiNumber(22, 0, 0, 1, 20, "CPV", "Consumer product variant"));
            Add(new AiNumber(235, 0, 0, 1, 28, "TPX", "Third Party Controlled, Serialised Extension of GTIN"));
            Add(new AiNumber(240, 0, 0, 1, 30, "ADDITIONAL ID", "Additional product identification assigned by the manufacturer"));
            Add(new AiNumber(241, 0, 0, 1, 30, "CUST. PART No.", "Customer part number"));
            Add(new AiNumber(242, 1, 6, 0, 0, "MTO VARIANT", "Made-to-Order variation number"));
            Add(new AiNumber(243, 0, 0, 1, 20, "PCN", "Packaging component number"));
            Add(new AiNumber(250, 0, 0, 1, 30, "SECONDARY SERIAL", "Secondary serial number"));
            Add(new AiNumber(251, 0, 0, 1, 30, "REF. TO SOURCE", "Reference to source entity"));
            Add(new AiNumber(253, 13, 13, 0, 17, "GDTI", "Global Document Type Identifier", 13));
            Add(new AiNumber(254, 0, 0, 1, 20, "GLN EXTENSION COMPONENT", "GLN extension component"));
            Add(new AiNumber(255, 13, 25, 0, 0, "GCN", "Global Coupon Number", 13));
            Add(new AiNumber(30, 1, 8, 0, 0, "VAR. COUNT", "Variable count of items"));
            AddWithDigit(310, 5, 6, "NET WEIGHT (kg)", "Net weight, kilograms");
            AddWithDigit(311, 5, 6, "LENGTH (m)", "Length or first dimension, metres");
            AddWithDigit(312, 5, 6, "WIDTH (m)", "Width, diameter, or second dimension, metres");
            AddWithDigit(313, 5, 6, "HEIGHT (m)", "Depth, thickness, height, or third dimension, metres");
            AddWithDigit(314, 5, 6, "AREA (m2)", "Area, square metres");
            AddWithDigit(315, 5, 6, "NET VOLUME (l)", "Net volume, litres");
            AddWithDigit(316, 5, 6, "NET VOLUME (m3)", "Net volume, cubic metres");
            AddWithDigit(320, 5, 6, "NET WEIGHT (lb)", "Net weight, pounds");
            AddWithDigit(321, 5, 6, "LENGTH (in)", "Length or first dimension, inches");
            AddWithDigit(322, 5, 6, "LENGTH (ft)", "Length or first dimension, feet");
            AddWithDigit(323, 5, 6, "LENGTH (yd)", "Length or first dimension, yards");
            AddWithDigit(324, 5, 6, "WIDTH (in)", "Width, diameter, or second dimension, inches");
            AddWithDigit(325, 5, 6, "WIDTH (ft)", "Width, diameter, or second dimension, feet");
            AddWithDigit(326, 5, 6, "WIDTH (yd)", "Width, diameter, or second dimension, yards");
            AddWithDigit(327, 5, 6, "HEIGHT (in)", "Depth, thickness, height, or third dimension, inches");
            AddWithDigit(328, 5, 6, "HEIGHT (ft)", "Depth, thickness, height, or third dimension, feet");
            AddWithDigit(329, 5, 6, "HEIGHT (yd)", "Depth, thickness, height, or third dimension, yards");
            AddWithDigit(330, 5, 6, "GROSS WEIGHT (kg)", "Logistic weight, kilograms");
            AddWithDigit(331, 5, 6, "LENGTH (m), log", "Length or first dimension, metres");
            AddWithDigit(332, 5, 6, "WIDTH (m), log", "Width, diameter, or second dimension, metres");
            AddWithDigit(333, 5, 6, "HEIGHT (m), log", "Depth, thickness, height, or third dimension, metres");
            AddWithDigit(334, 5, 6, "AREA (m2), log", "Area, square metres");
            AddWithDigit(335, 5, 6, "VOLUME (l), log", "Logistic volume, litres");
            AddWithDigit(336, 5, 6, "VOLUME (m3), log", "Logistic volume, cubic metres");
            AddWithDigit(337, 5, 6, "KG PER m2", "Kilograms per square metre");
            AddWithDigit(340, 5, 6, "GROSS WEIGHT (lb)", "Logistic weight, pounds");
            AddWithDigit(341, 5, 6, "LENGTH (in), log", "Length or first dimension, inches");
            AddWithDigit(342, 5, 6, "LENGTH (ft), log", "Length or first dimension, feet");
            AddWithDigit(343, 5, 6, "LENGTH (yd), log", "Length or first dimension, yards");
            AddWithDigit(344, 5, 6, "WIDTH (in), log", "Width, diameter, or second dimension, inches");
            AddWithDigit(345, 5, 6, "WIDTH (ft), log", "Width, diameter, or second dimension, feet");
            AddWithDigit(346, 5, 6, "WIDTH (yd), log", "Width, diameter, or second dimension, yards");
            AddWithDigit(347, 5, 6, "HEIGHT (in), log", "Depth, thickness, height, or third dimension, inches");
            AddWithDigit(348, 5, 6, "HEIGHT (ft), log", "Depth, thickness, height, or third dimension, feet");
            AddWithDigit(349, 5, 6, "HEIGHT (yd), log", "Depth, thickness, height, or third dimension, yards");
            AddWithDigit(350, 5, 6, "AREA (in2)", "Area, square inches");
            AddWithDigit(351, 5, 6, "AREA (ft2)", "Area, square feet");
            AddWithDigit(352, 5, 6, "AREA (yd2)", "Area, square yards");
            AddWithDigit(353, 5, 6, "AREA (in2), log", "Area, square inches");
            AddWithDigit(354, 5, 6, "AREA (ft2), log", "Area, square feet");
            AddWithDigit(355, 5, 6, "AREA (yd2), log", "Area, square yards");
            AddWithDigit(356, 5, 6, "NET WEIGHT (t oz)", "Net weight, troy ounces");
            AddWithDigit(357, 5, 6, "NET VOLUME (oz)", "Net weight or volume, ounces");
            AddWithDigit(360, 5, 6, "NET VOLUME (qt)", "Net volume, quarts");
            AddWithDigit(361, 5, 6, "NET VOLUME (gal.)", "Net volume, gallons U.S.");
            AddWithDigit(362, 5, 6, "VOLUME (qt), log", "Logistic volume, quarts");
            AddWithDigit(363, 5, 6, "VOLUME (gal.), log", "Logistic volume, gallons U.S.");
            AddWithDigit(364, 5, 6, "VOLUME (in3)", "Net volume, cubic inches");
            AddWithDigit(365, 5, 6, "VOLUME (ft3)", "Net volume, cubic feet");
            AddWithDigit(366, 5, 6, "VOLUME (yd3)", "Net volume, cubic yards");
            AddWithDigit(367, 5, 6, "VOLUME (in3), log", "Logistic volume, cubic inches");
            AddWithDigit(368, 5, 6, "VOLUME (ft3), log", "Logistic volume, cubic feet");
            AddWithDigit(369, 5, 6, "VOLUME (yd3), log", "Logistic volume, cubic yards");
            Add(new AiNumber(37, 1, 8, 0, 0, "COUNT", "Count of trade items or trade item pieces contained in a logistic unit"));
            AddWithDigit(390, 9, 1, 15, 0, 0, "AMOUNT", "Amount payable or coupon value, local currency");
            AddWithDigit(391, 9, 4, 18, 0, 0, "AMOUNT", "Amount payable and ISO currency code");
            AddWithDigit(392, 9, 1, 15, 0, 0, "PRICE", "Amount payable for a variable measure trade item, single monetary area");
            AddWithDigit(393, 9, 4, 18, 0, 0, "PRICE", "Amount payable for a variable measure trade item and ISO currency code");
            AddWithDigit(394, 3, 4, "PRCNT OFF", "Percentage discount of a coupon");
            AddWithDigit(395, 5, 6, "PRICE/UoM", "Amount payable per unit of measure single monetary area");
            Add(new AiNumber(400, 0, 0, 1, 30, "ORDER NUMBER", "Customer's purchase order number"));
            Add(new AiNumber(401, 0, 0, 1, 30, "GINC", "Global Identification Number for Consignment"));
            Add(new AiNumber(402, 17, 17, 0, 0, "GSIN", "Global Shipment Identification Number", 17));
            Add(new AiNumber(403, 0, 0, 1, 30, "ROUTE", "Routing code"));
            Add(new AiNumber(410, 13, 13, 0, 0, "SHIP TO LOC", "Ship to - Deliver to Global Location Number", 13));
            Add(new AiNumber(411, 13, 13, 0, 0, "BILL TO", "Bill to - Invoice to Global Location Number", 13));
            Add(new AiNumber(412, 13, 13, 0, 0, "PURCHASE FROM", "Purchased from Global Location Number", 13));
            Add(new AiNumber(413, 13, 13, 0, 0, "SHIP FOR LOC", "Ship for - Deliver for - Forward to Global Location Number", 13));
            Add(new AiNumber(414, 13, 13, 0, 0, "LOC No.", "Identification of a physical location - Global Location Number", 13));
            Add(new AiNumber(415, 13, 13, 0, 0, "PAY TO", "Global Location Number of the invoicing party", 13));
            Add(new AiNumber(416, 13, 13, 0, 0, "PROD/SERV LOC", "Global Location Number of the production or service location", 13));
            Add(new AiNumber(417, 13, 13, 0, 0, "PARTY", "Party Global Location Number", 13));
            Add(new AiNumber(420, 0, 0, 1, 20, "SHIP TO POST", "Ship to - Deliver to postal code within a single postal authority"));
            Add(new AiNumber(421, 3, 3, 1, 9, "SHIP TO POST", "Ship to - Deliver to postal code with ISO country code"));
            Add(new AiNumber(422, 3, 3, 0, 0, "ORIGIN", "Country of origin of a trade item"));
            Add(new AiNumber(423, 3, 15, 0, 0, "COUNTRY - INITIAL PROCESS.", "Country of initial processing"));
            Add(new AiNumber(424, 3, 3, 0, 0, "COUNTRY - PROCESS.", "Country of processing"));
            Add(new AiNumber(425, 3, 15, 0, 0, "COUNTRY - DISASSEMBLY", "Country of disassembly"));
            Add(new AiNumber(426, 3, 3, 0, 0, "COUNTRY - FULL PROCESS", "Country covering full process chain"));
            Add(new AiNumber(427, 0, 0, 1, 3, "ORIGIN SUBDIVISION", "Country subdivision of origin"));
            Add(new AiNumber(4300, 0, 0, 1, 35, "SHIP TO COMP", "Ship-to / Deliver-to company name"));
            Add(new AiNumber(4301, 0, 0, 1, 35, "SHIP TO NAME", "Ship-to / Deliver-to contact"));
            Add(new AiNumber(4302, 0, 0, 1, 70, "SHIP TO ADD1", "Ship-to / Deliver-to address line 1"));
            Add(new AiNumber(4303, 0, 0, 1, 70, "SHIP TO ADD2", "Ship-to / Deliver-to address line 2"));
            Add(new AiNumber(4304, 0, 0, 1, 70, "SHIP TO SUB", "Ship-to / Deliver-to suburb"));
            Add(new AiNumber(4305, 0, 0, 1, 70, "SHIP TO LOC", "Ship-to / Deliver-to locality"));
            Add(new AiNumber(4306, 0, 0, 1, 70, "SHIP TO REG", "Ship-to / Deliver-to region"));
            Add(new AiNumber(4307, 0, 0, 2, 2, "SHIP TO COUNTRY", "Ship-to / Deliver-to country code"));
            Add(new AiNumber(4308, 0, 0, 1, 30, "SHIP TO PHONE", "Ship-to / Deliver-to telephone number"));
            Add(new AiNumber(4309, 20, 20, 0, 0, "SHIP TO GEO", "Ship-to / Deliver-to GEO location"));
            Add(new AiNumber(4310, 0, 0, 1, 35, "RTN TO COMP", "Return-to company name"));
            Add(new AiNumber(4311, 0, 0, 1, 35, "RTN TO NAME", "Return-to contact"));
            Add(new AiNumber(4312, 0, 0, 1, 70, "RTN TO ADD1", "Return-to address line 1"));
            Add(new AiNumber(4313, 0, 0, 1, 70, "RTN TO ADD2", "Return-to address line 2"));
            Add(new AiNumber(4314, 0, 0, 1, 70, "RTN TO SUB", "Return-to suburb"));
            Add(new AiNumber(4315, 0, 0, 1, 70, "RTN TO LOC", "Return-to locality"));
            Add(new AiNumber(4316, 0, 0, 1, 70, "RTN TO REG", "Return-to region"));
            Add(new AiNumber(4317, 0, 0, 2, 2, "RTN TO COUNTRY", "Return-to country code"));
            Add(new AiNumber(4318, 0, 0, 1, 20, "RTN TO POST", "Return-to postal code"));
            Add(new AiNumber(4319, 0, 0, 1, 30, "RTN TO PHONE", "Return-to telephone number"));
            Add(new AiNumber(4320, 0, 0, 1, 35, "SRV DESCRIPTION", "Service code description"));
            Add(new AiNumber(4321, 1, 1, 0, 0, "DANGEROUS GOODS", "Dangerous goods flag"));
            Add(new AiNumber(4322, 1, 1, 0, 0, "AUTH LEAVE", "Authority to leave"));
            Add(new AiNumber(4323, 1, 1, 0, 0, "SIG REQUIRED", "Signature required flag"));
            Add(new AiNumber(4324, 10, 10, 0, 0, "NBEF DEL DT", "Not before delivery date time"));
            Add(new AiNumber(4325, 10, 10, 0, 0, "NAFT DEL DT", "Not after delivery date time"));
            Add(new AiNumber(4326, 6, 6, 0, 0, "REL DATE", "Release date"));
            Add(new AiNumber(4330, 6, 6, 0, 1, "MAX TEMP F", "Maximum temperature in Fahrenheit"));
            Add(new AiNumber(4331, 6, 6, 0, 1, "MAX TEMP C", "Maximum temperature in Celsius"));
            Add(new AiNumber(4332, 6, 6, 0, 1, "MIN TEMP F", "Minimum temperature in Fahrenheit"));
            Add(new AiNumber(4333, 6, 6, 0, 1, "MIN TEMP C", "Minimum temperature in Celsius"));
            Add(new AiNumber(7001, 13, 13, 0, 0, "NSN", "NATO Stock Number"));
            Add(new AiNumber(7002, 0, 0, 1, 30, "MEAT CUT", "UN/ECE meat carcasses and cuts classification"));
            Add(new AiNumber(7003, 10, 10, 0, 0, "EXPIRY TIME", "Expiration date and time"));
            Add(new AiNumber(7004, 1, 4, 0, 0, "ACTIVE POTENCY", "Active potency"));
            Add(new AiNumber(7005, 0, 0, 1, 12, "CATCH AREA", "Catch area"));
            Add(new AiNumber(7006, 6, 6, 0, 0, "FIRST FREEZE DATE", "First freeze date"));
            Add(new AiNumber(7007, 6, 12, 0, 0, "HARVEST DATE", "Harvest date"));
            Add(new AiNumber(7008, 0, 0, 1, 3, "AQUATIC SPECIES", "Species for fishery purposes"));
            Add(new AiNumber(7009, 0, 0, 1, 10, "FISHING GEAR TYPE", "Fishing gear type"));
            Add(new AiNumber(7010, 0, 0, 1, 2, "PROD METHOD", "Production method"));
            Add(new AiNumber(7011, 6, 10, 0, 0, "TEST BY DATE", "Test by date"));
            Add(new AiNumber(7020, 0, 0, 1, 20, "REFURB LOT", "Refurbishment lot ID"));
            Add(new AiNumber(7021, 0, 0, 1, 20, "FUNC STAT", "Functional status"));
            Add(new AiNumber(7022, 0, 0, 1, 20, "REV STAT", "Revision status"));
            Add(new AiNumber(7023, 0, 0, 1, 30, "GIAI - ASSEMBLY", "Global Individual Asset Identifier of an assembly"));
            AddWithDigit(703, 9, 3, 3, 1, 27, "PROCESSOR # ", "Number of processor with three-digit ISO country code");
            Add(new AiNumber(7040, 1, 1, 3, 3, "UIC+EXT", "GS1 UIC with Extension 1 and Importer index"));
            Add(new AiNumber(7041, 0, 0, 1, 4, "UFRGT UNIT TYPE", "UN/CEFACT freight unit type"));
            Add(new AiNumber(710, 0, 0, 1, 20, "NHRN PZN", "National Healthcare Reimbursement Number - Germany PZN"));
            Add(new AiNumber(711, 0, 0, 1, 20, "NHRN CIP", "National Healthcare Reimbursement Number - France CIP"));
            Add(new AiNumber(712, 0, 0, 1, 20, "NHRN CN", "National Healthcare Reimbursement Number - Spain CN"));
            Add(new AiNumber(713, 0, 0, 1, 20, "NHRN DRN", "National Healthcare Reimbursement Number - Brasil DRN"));
            Add(new AiNumber(714, 0, 0, 1, 20, "NHRN AIM", "National Healthcare Reimbursement Number - Portugal AIM"));
            Add(new AiNumber(715, 0, 0, 1, 20, "NHRN NDC", "National Healthcare Reimbursement Number - United States NDC"));
            Add(new AiNumber(716, 0, 0, 1, 20, "NHRN AIC", "National Healthcare Reimbursement Number - Italy AIC"));
            AddWithDigit(723, 9, 0, 0, 3, 30, "CERT # ", "Certification reference");
            Add(new AiNumber(7240, 0, 0, 1, 20, "PROTOCOL", "Protocol ID"));
            Add(new AiNumber(7241, 2, 2, 0, 0, "AIDC MEDIA TYPE", "AIDC media type"));
            Add(new AiNumber(7242, 0, 0, 1, 25, "VCN", "Version Control Number"));
            Add(new AiNumber(7250, 8, 8, 0, 0, "DOB", "Date of birth"));
            Add(new AiNumber(7251, 12, 12, 0, 0, "DOB TIME", "Date and time of birth"));
            Add(new AiNumber(7252, 1, 1, 0, 0, "BIO SEX", "Biological sex"));
            Add(new AiNumber(7253, 0, 0, 1, 40, "FAMILY NAME", "Family name of person"));
            Add(new AiNumber(7254, 0, 0, 1, 40, "GIVEN NAME", "Given name of person"));
            Add(new AiNumber(7255, 0, 0, 1, 10, "SUFFIX", "Name suffix of person"));
            Add(new AiNumber(7256, 0, 0, 1, 90, "FULL NAME", "Full name of person"));
            Add(new AiNumber(7257, 0, 0, 1, 70, "PERSON ADDR", "Address of person"));
            Add(new AiNumber(7258, 2, 2, 1, 1, "BIRTH SEQUENCE", "Baby birth sequence indicator"));
            Add(new AiNumber(7259, 0, 0, 1, 40, "BABY", "Baby of family name"));
            Add(new AiNumber(8001, 14, 14, 0, 0, "DIMENSIONS", "Roll products (width, length, core diameter, direction, splices)"));
            Add(new AiNumber(8002, 0, 0, 1, 20, "CMT No.", "Cellular mobile telephone identifier"));
            Add(new AiNumber(8003, 14, 14, 0, 16, "GRAI", "Global Returnable Asset Identifier", 14));
            Add(new AiNumber(8004, 0, 0, 1, 30, "GIAI", "Global Individual Asset Identifier"));
            Add(new AiNumber(8005, 6, 6, 0, 0, "PRICE PER UNIT", "Price per unit of measure"));
            Add(new AiNumber(8006, 18, 18, 0, 0, "ITIP", "Identification of an individual trade item piece", 14));
            Add(new AiNumber(8007, 0, 0, 1, 34, "IBAN", "International Bank Account Number"));
            Add(new AiNumber(8008, 8, 12, 0, 0, "PROD TIME", "Date and time of production"));
            Add(new AiNumber(8009, 0, 0, 1, 50, "OPTSEN", "Optically readable sensor indicator"));
            Add(new AiNumber(8010, 0, 0, 1, 30, "CPID", "Component / Part Identifier"));
            Add(new AiNumber(8011, 1, 12, 0, 0, "CPID SERIAL", "Component / Part Identifier serial number"));
            Add(new AiNumber(8012, 0, 0, 1, 20, "VERSION", "Software version"));
            Add(new AiNumber(8013, 0, 0, 1, 25, "GMN", "Global Model Number"));
            Add(new AiNumber(8014, 0, 0, 1, 25, "MUDI", "Highly Individualised Device Registration Identifier"));
            Add(new AiNumber(8017, 18, 18, 0, 0, "GSRN - PROVIDER", "Global Service Relation Number to identify the relationship between an organisation offering services and the provider of services", 18));
            Add(new AiNumber(8018, 18, 18, 0, 0, "GSRN - RECIPIENT", "Global Service Relation Number to identify the relationship between an organisation offering services and the recipient of services", 18));
            Add(new AiNumber(8019, 1, 10, 0, 0, "SRIN", "Service Relation Instance Number"));
            Add(new AiNumber(8020, 0, 0, 1, 25, "REF No.", "Payment slip reference number"));
            Add(new AiNumber(8026, 18, 18, 0, 0, "ITIP CONTENT", "Identification of pieces of a trade item contained in a logistic unit", 14));
            Add(new AiNumber(8030, 0, 0, 1, 90, "DIGSIG", "Digital Signature"));
            Add(new AiNumber(8110, 0, 0, 1, 70, "", "Coupon code identification for use in North America"));
            Add(new AiNumber(8111, 4, 4, 0, 0, "POINTS", "Loyalty points of a coupon"));
            Add(new AiNumber(8112, 0, 0, 1, 70, "", "Positive offer file coupon code identification for use in North America"));
            Add(new AiNumber(8200, 0, 0, 1, 70, "PRODUCT URL", "Extended Packaging URL"));
            Add(new AiNumber(90, 0, 0, 1, 30, "INTERNAL", "Information mutually agreed between trading partners"));
            for (int ai = 91; ai <= 99; ai++)
                Add(new AiNumber(ai, 0, 0, 1, 90, "INTERNAL", "Company internal information"));
        }

        /// <summary>
        /// The AI with its lengths and check digit, or null for an AI that the GS1 General Specifications do not hold.
        /// </summary>
        public static AiNumber? FindAi(int ai)
        {
            if (Ais.TryGetValue(ai, out AiNumber aiNumber))
                return aiNumber;
            return null;
        }

        private static void Add(AiNumber aiNumber)
        {
            Ais.Add(aiNumber.Ai, aiNumber);
        }

        // An AI whose fourth digit is added to it (decimal point position or sequence), from 0 to lastDigit.
        private static void AddWithDigit(int ai, int lastDigit, int length, string dataTitle, string dataContent)
        {
            AddWithDigit(ai, lastDigit, length, length, 0, 0, dataTitle, dataContent);
        }

        private static void AddWithDigit(int ai, int lastDigit, int minLengthNumeric, int maxLengthNumeric, int minLengthText, int maxLengthText, string dataTitle, string dataContent)
        {
            for (int digit = 0; digit <= lastDigit; digit++)
                Add(new AiNumber(ai * 10 + digit, minLengthNumeric, maxLengthNumeric, minLengthText, maxLengthText, dataTitle, dataContent, true));
        }
    }
}
