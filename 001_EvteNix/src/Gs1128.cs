/*
 * Turns GS1 application-identifier data, written either with identifiers in parentheses or as a
 * plain run of characters, into a barcode input string and an optional formatted display text.
 * Both parsing paths produce a list of identifier and value pairs. AddCheckDigits checks each pair
 * against Gs1AppIdentifiers, writes in a computed Mod10 check digit where one is required, and
 * enforces length limits. ConvertToCode128InputString then joins the pairs into one string.
 * EncodeText maps the BarcodeData display text of that string onto a '?' template, which is either
 * passed in or built by GetFormatNew. Input that fails parsing or validation gives an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvteNix
{
    internal class Gs1128
    {
        /// <summary>
        /// returns a string suitable for use as the string input to GetAsCode128(string s)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetAsCode128InputString(string input)
        {
            // Besides this short-circuit, a later parse or validation failure makes AddCheckDigits
            // return null, which ConvertToCode128InputString also turns into "".
            if (string.IsNullOrEmpty(input)) return "";
            return ConvertToCode128InputString(AddCheckDigits(input));
        }

        /// <summary>
        /// returns a string suitable for input to GS1 QR Codes
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetAsQrInputString(string input)
        {
            string s = GetAsCode128InputString(input);
            // Checking for the empty case first keeps Remove(0, 3) from running on a string
            // shorter than three characters.
            if (string.IsNullOrEmpty(s)) return "";
            return s.Remove(0, 3);      // remove FNC1
        }

        public static string EncodeText(string input, Gs1AiTextFormat format, bool stackOnLines = false)
        {
            if (string.IsNullOrEmpty(input)) return "";
            List<AiWithValue> list = AddCheckDigits(input);
            // Stopping on null here matters because GetFormatNew reads input.Count.
            if (list == null) return "";
            string code128 = ConvertToCode128InputString(list);
            // The template is built from the same validated list, so its '?' placeholders follow
            // the identifiers and values actually encoded.
            string formatString = GetFormatNew(list, format, stackOnLines);
            return SetDisplayTextFormat(code128, formatString);
        }

        /// <summary>
        /// Takes a template written by the caller: each '?' takes the next display-text character
        /// and any other character is copied as it is.
        /// </summary>
        public static string EncodeText(string input, string format)
        {
            if (string.IsNullOrEmpty(input)) return "";
            List<AiWithValue> list = AddCheckDigits(input);
            if (list == null) return "";
            string code128 = ConvertToCode128InputString(list);
            return SetDisplayTextFormat(code128, format);
        }

        /// <summary>
        /// Returns a new list with check digits written in, or null at the first problem: an
        /// unknown identifier, a value too short to hold its check digit, a non-digit before that
        /// digit, or a length outside the identifier's limits.
        /// </summary>
        private static List<AiWithValue> AddCheckDigits(string input)
        {
            List<AiWithValue> list;
            if (input.StartsWith("("))
            {
                list = ConvertFromParenths(input);
            }
            else
            {
                list = ConvertFromNormalInput(input);
            }

            if (list == null) return null;
            if (list.Count == 0) return null;

            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                AiWithValue aiWithValue = list[i];
                AiNumber? n = Gs1AppIdentifiers.FindAi(Convert.ToInt32(aiWithValue.Ai));
                if (n.HasValue)
                {
                    AiNumber anum = n.Value;
                    string indata;
                    if (anum.RequiresCheckDigit)
                    {
                        // CheckDigitPosition is 1-based, so the CheckDigitPosition - 1 characters
                        // before it are the ones the digit is computed from.
                        if (aiWithValue.Value.Length < anum.CheckDigitPosition - 1) return null;
                        string beforeCheckDigit = aiWithValue.Value.Substring(0, anum.CheckDigitPosition - 1);
                        string afterCheckDigit = "";
                        // Whatever sits at the check position is dropped and replaced. If the
                        // value ends just before that position, the digit is appended. For
                        // example, position 14 with a 14-character value keeps 13 characters,
                        // recomputes the 14th and keeps nothing after it.
                        if (aiWithValue.Value.Length >= anum.CheckDigitPosition)
                            afterCheckDigit = aiWithValue.Value.Substring(anum.CheckDigitPosition);
                        string checkDigit = Mod10(beforeCheckDigit);
                        if (checkDigit == "") return null;
                        indata = beforeCheckDigit + checkDigit + afterCheckDigit;
                    }
                    else
                    {
                        indata = aiWithValue.Value;
                    }

                    // The length is checked after the check digit is in place, against the sum of
                    // the numeric and text limits.
                    int minLength = anum.MinLengthNumeric + anum.MinLengthText;
                    int maxLength = anum.MaxLengthNumeric + anum.MaxLengthText;
                    int inlength = indata.Length;
                    if (inlength < minLength || inlength > maxLength) return null;
                    // A new struct must be stored back, because the list indexer returns a copy.
                    list[i] = new AiWithValue(anum.AiAsText, indata);
                }
                else
                {
                    return null;
                }
            }
            return list;
        }

        private static string ConvertToCode128InputString(List<AiWithValue> input)
        {
            if (input == null) return "";

            // Output starts with the f.ex("", 57515) string; the same string is added after
            // certain values below.
            string rv = f.ex("", 57515);

            int count = input.Count;
            for (int i = 0; i < count; i++)
            {
                AiNumber? n = Gs1AppIdentifiers.FindAi(Convert.ToInt32(input[i].Ai));
                if (!n.HasValue) return "";
                rv += n.Value.AiAsText + input[i].Value;
                // Identifiers flagged MustUseFnc1 are the ones ConvertFromNormalInput reads by
                // scanning to a marker, so they get the separator after their value, except after
                // the final pair.
                if (n.Value.MustUseFnc1)
                {
                    if (i < count - 1) rv += f.ex("", 57515);
                }
            }

            return rv;
        }

        /// <summary>
        /// Weights digits from the right: the rightmost digit times 3, the next times 1, and so on
        /// alternately. Empty or non-digit input returns "". Example: "12345" gives 5×3 + 4 + 3×3 +
        /// 2 + 1×3 = 33, so the digit is 10 - 3 = 7.
        /// </summary>
        private static string Mod10(string input)
        {
            if (string.IsNullOrEmpty(input)) return "";
            int len = input.Length;
            int sum = 0;
            for (int i = len - 1; i >= 0; i--)
            {
                int digit = input[i] - '0';
                if (digit < 0 || digit > 9) return "";
                if ((len - i) % 2 == 0)
                    sum += digit;
                else
                    sum += 3 * digit;
                // Reducing the sum at every step keeps it below 40 and leaves the final remainder
                // unchanged.
                sum %= 10;
            }
            int rv = 10 - sum;
            // A remainder of 0 would give 10, which stands for the digit 0.
            if (rv == 10) rv = 0;
            return rv.ToString();
        }


        /// <summary>
        /// converts from unmodified unloaded bar code output like (01)00069533100006(10)L5646565
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static List<AiWithValue> ConvertFromParenths(string input)
        {

            List<AiWithValue> rv = new List<AiWithValue>();
            // The pattern and its group names come from f.ex; each match gives one identifier and
            // value pair.
            var matches = Regex.Matches(input, f.ex("", 60144));
            int cnt = 0;
            foreach (Match match in matches)
            {
                if (string.IsNullOrEmpty(match.Value)) continue;
                // Because regex matches never overlap, a total equal to the input length proves
                // that no character was left outside a match.
                cnt += match.Value.Length;
                string ai = match.Groups[f.ex("", 59280)].Captures[0].Value;
                string val = match.Groups[f.ex("", 62634)].Captures[0].Value;
                rv.Add(new AiWithValue(ai, val));
            }
            if (cnt != input.Length) return null;
            return rv;
        }


        /// <summary>
        /// converts from normal GS1 input
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static List<AiWithValue> ConvertFromNormalInput(string input)
        {

            // A three-character prefix that matches f.ex("", 63584), ignoring case, is skipped
            // before parsing.
            if (input.StartsWith(f.ex("", 63584), StringComparison.InvariantCultureIgnoreCase))
            {
                input = input.Substring(3);
            }

            List<AiWithValue> rv = new List<AiWithValue>();
            BarcodeData d = new BarcodeData();
            d.Set(input, true);

            int size = d.TheInts.Count;
            for (int i = 0; i < size;)
            {
                // Each pair needs at least three more items: two identifier digits plus at least
                // one more.
                if (i + 2 >= size) return null;
                int firstDigit = d.TheInts[i++] - '0';
                int secondDigit = d.TheInts[i++] - '0';
                int ai = firstDigit * 10 + secondDigit;
                // Identifiers are tried shortest first: two digits, then three, then four. The
                // first one Gs1AppIdentifiers knows is used, and each extension needs at least two
                // items still left.
                AiNumber? n = Gs1AppIdentifiers.FindAi(ai);
                if (!n.HasValue && i + 1 < size)
                {
                    ai = ai * 10 + d.TheInts[i++] - '0';
                    n = Gs1AppIdentifiers.FindAi(ai);
                }
                if (!n.HasValue && i + 1 < size)
                {
                    ai = ai * 10 + d.TheInts[i++] - '0';
                    n = Gs1AppIdentifiers.FindAi(ai);
                }
                if (!n.HasValue) return null;
                string val = "";

                int length;
                int valueStart = i;
                // A flagged identifier's value runs to the next 1001 or to the end, and i moves
                // past the marker.
                if (n.Value.MustUseFnc1)
                {
                    length = 0;
                    while (i < size && d.TheInts[i++] != 1001) length++;     // bad Fnc1 are marked at 1001
                }
                else
                {
                    // A fixed-length value takes exactly the maximum length.
                    length = n.Value.MaxLengthNumeric + n.Value.MaxLengthText;
                    i += length;
                }

                for (int j = valueStart; j < valueStart + length; j++)
                {
                    // A value that would run past the end returns null before any character beyond
                    // size is read; a zero length skips this loop.
                    if (valueStart + length > size) return null;
                    val += ((char)(d.TheInts[j])).ToString();
                }
                rv.Add(new AiWithValue(n.Value.AiAsText, val));
            }

            return rv;
        }

        #region formatting

        /// <summary>
        /// Pairs an identifier's text with its value; the setters are private, so a pair is changed
        /// only by replacing it.
        /// </summary>
        private struct AiWithValue
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string ai;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private string value;

            public AiWithValue(string _ai, string _value)
            {
                ai = _ai;
                this.value = _value;
            }

            public string Ai
            {
                get { return ai; }
                private set { ai = value; }
            }
            public string Value
            {
                get { return value; }
                private set { this.value = value; }
            }
        }

        /// <summary>
        /// Fills template '?' placeholders with the display-text characters in order. Example:
        /// template "(??)????" and text "011234" give "(01)1234".
        /// </summary>
        private static string SetDisplayTextFormat(string code128, string format)
        {
            BarcodeData code128Data = new BarcodeData();
            code128Data.Set(code128, true);
            string dt = code128Data.DisplayText;

            string rv = "";
            int length = dt.Length;
            int index = 0;
            foreach (char c in format)
            {
                // Once the display text runs out, the rest of the template, literals included, is
                // dropped.
                if (index >= length) break;
                if (c == '?')
                    rv += dt[index++];
                else
                    rv += c;

            }

            if (index < length)
            {
                rv += dt.Substring(index);      // there are missing question marks in the format
            }
            return rv;
        }

        private static string GetFormatNew(List<AiWithValue> input, Gs1AiTextFormat format, bool stackOnLines = false)
        {
            string betweenText = "";

            switch (format)
            {
                case Gs1AiTextFormat.Parenthesis:
                    betweenText = "";
                    break;
                case Gs1AiTextFormat.Unspaced:
                    betweenText = f.ex("", 62984);
                    break;
                case Gs1AiTextFormat.Axial:
                    // Axial returns a fixed template at once, ignoring the pairs and stackOnLines.
                    return f.ex("", 63646);
            }


            // Placeholders are cut from this 200-character run, so an identifier or value longer
            // than 200 characters makes Substring throw.
            string sqQuestionMarks = new string('?', 200);

            string rv = "";
            int count = input.Count;
            for (int i = 0; i < count; i++)
            {
                AiWithValue aiWithValue = input[i];
                // betweenText joins pairs only when they are not stacked; stacked pairs are split
                // by newlines instead.
                if (!string.IsNullOrEmpty(rv)) if (!stackOnLines) rv += betweenText;
                if (format == Gs1AiTextFormat.Question)
                {
                    // The Question format gives one '?' for each identifier and value character,
                    // with no literals.
                    rv += new string('?', aiWithValue.Ai.Length + aiWithValue.Value.Length);
                }
                else if (format == Gs1AiTextFormat.Unspaced && aiWithValue.Ai == f.ex("", 61147))
                {
                    rv += f.ex("", 58882);
                }
                else if (format == Gs1AiTextFormat.Unspaced && aiWithValue.Ai == f.ex("", 62047))
                {
                    rv += f.ex("", 59378);
                }
                else
                {
                    // Default layout: f.ex("", 59132), a '?' for each identifier character,
                    // f.ex("", 61336), betweenText, then a '?' for each value character.
                    rv += f.ex("", 59132) + sqQuestionMarks.Substring(0, aiWithValue.Ai.Length) + f.ex("", 61336) + betweenText + sqQuestionMarks.Substring(0, aiWithValue.Value.Length);
                }
                if (stackOnLines)
                {
                    if (i != input.Count - 1) rv += Environment.NewLine;
                }
            }

            return rv;
        }

        #endregion formatting

    }
}
