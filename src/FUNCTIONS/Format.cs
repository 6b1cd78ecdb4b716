/*
 * Lenient conversions and string clean-up helpers. The numeric conversions turn unparsable, null
 * or overflowing text into 0, and the bool conversion returns false for anything Validation
 * rejects. The string helpers first pass null input through Validation's replacement helpers, so
 * they work on an empty string instead.
 */
using System;
using System.IO;
using System.Linq;

namespace DorsaVio.Functions
{
    public static class Format
    {
        public static bool _convertToBool(string value)
        {
            bool result = false;
            if (Validation._isBool(value))
            {
                // Only values that Validation accepts reach this point. Of those, '1', 'true',
                // 'ja' and 'on' (in any case) give true, and everything else gives false.
                string lowerValue = value.ToLower();
                result = lowerValue == "1" || lowerValue == "true" || lowerValue == "ja" || lowerValue == "on";
            }
            return result;
        }

        public static int _convertToInt(string value)
        {
            int result = 0;
            // TryParse uses the current culture and leaves 0 on failure.
            int.TryParse(value, out result);
            return result;
        }

        public static decimal _convertToDecimal(string value)
        {
            decimal result = 0;
            decimal.TryParse(value, out result);
            return result;
        }

        public static string _convertBoolToYesNo(bool value, string yes, string no)
        {
            return value ? yes : no;
        }

        public static string _replaceIsNullOrEmpty(string value, string replace = "")
        {
            return Validation._isEmpty(value, replace);
        }

        public static string _replaceIsNullOrEmpty(object value, string replace)
        {
            return Validation._isEmpty(Validation._isNull(value, ""), replace);
        }

        public static string _replaceIsNull(string value, string replace)
        {
            return Validation._isNull(value, replace);
        }

        // Ersetzt find durch replace und kürzt auf maxLength (flag: Bedeutung offen, der einzige Aufrufer übergibt false)
        public static string _formatString(string value, string replace, string find, int maxLength, bool flag)
        {
            string result = Validation._isNull(value, "");
            if (!string.IsNullOrEmpty(find))
            {
                result = result.Replace(find, replace ?? "");
            }
            // The replacement happens before truncation, so the limit applies to the replaced
            // text. Example: 'a-b-c' with '-' replaced by '--' and maxLength 6 becomes 'a--b--c'
            // and then 'a--b--'.
            return result.Length > maxLength ? result.Substring(0, maxLength) : result;
        }

        public static string _removeSpecialChars(string value, string allowedChars, bool replace, string replacement)
        {
            // Works as a whitelist: a character missing from allowedChars is dropped, or, when
            // replace is true, swapped for the whole replacement string, which may be longer than
            // one character.
            return string.Concat(Validation._isNull(value, "").Select(c => allowedChars.IndexOf(c) >= 0 ? c.ToString() : (replace ? replacement : "")));
        }

        public static string _removeInvalidChars(string value, string invalidChars)
        {
            return _removeInvalidChars(value, invalidChars.ToCharArray());
        }

        public static string _removeInvalidChars(string value, char[] invalidChars)
        {
            // Works as a blacklist; the remaining characters keep their order.
            return string.Concat(Validation._isNull(value, "").Where(c => !invalidChars.Contains(c)));
        }

        // Erste E-Mail-Adresse unter den Ordnern eines Pfades (das Konto), sonst null
        public static string _getEMailAddressFromString(string path)
        {
            // Splits on the platform separator and on both slash kinds, so a path whose third
            // folder is the account address returns that folder name, provided Validation accepts
            // it as an address.
            return Validation._isNull(path, "").Split(Path.DirectorySeparatorChar, '\\', '/').FirstOrDefault(segment => Validation._isValidEmail(segment));
        }
    }
}
