/*
 * Static checks for values held as strings: null or empty substitution, numbers, integers, GUIDs
 * (single and delimited lists), dates, e-mail addresses and boolean-like words. Each check returns
 * false instead of throwing, either by using TryParse or by catching the conversion exception. The
 * number and date parses follow the current culture.
 */
using System;
using System.Net.Mail;

namespace DorsaVio.Functions
{
    public static class Validation
    {
       

        /// <summary>
        /// Non-null values go through Convert.ToString, e.g. 5 becomes "5".
        /// </summary>
        public static string _isNull(object input, string replace)
        {
            if (input == null)
            {
                return replace;
            }
            else
            {
                return Convert.ToString(input);
            }
        }

        /// <summary>
        /// Null and "" are both replaced, but whitespace-only input is returned as is.
        /// </summary>
        public static string _isEmpty(string input, string replace)
        {
            input = _isNull(input, "");
            if (input == "")
            {
                return replace;
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Null and whitespace-only input are rejected, and any text starting with "nan" in any
        /// case is refused before parsing. The parse uses the current culture, so "1,5" can pass or
        /// fail depending on the system settings.
        /// </summary>
        public static bool _isNumeric(string expression)
        {
            bool result = false;
            try
            {
                if ((expression != null)
                    && (!expression.Trim().Equals(""))
                    && (!expression.StartsWith("nan", StringComparison.InvariantCultureIgnoreCase)))
                {  // compensate for an exception thrown with "NaN" on .NET 1.1
                    decimal newNum;
                    result = decimal.TryParse(expression, out newNum);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Convert.ToInt32 throws for non-integers and for values outside the int range, e.g. "12"
        /// is true, "1.5" is false and "3000000000" is false.
        /// </summary>
        public static bool _isInteger(string expression)
        {
            bool result = false;
            try
            {
                if (expression != null && expression.Trim() != "")
                {
                    int value;
                    value = Convert.ToInt32(expression);
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public static bool _isGUID(string expression)
        {
            bool result = false;
            try
            {
                // Requires a "-" after the first character, so the 32-digit form without hyphens
                // is rejected here even though Guid.TryParse would accept it.
                if ((expression != null) && (!expression.Trim().Equals("")) && (expression.IndexOf("-") > 0))
                {
                    Guid newGuid = Guid.Empty;
                    result = Guid.TryParse(expression, out newGuid);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        public static bool _isGUID(string expression, bool allowEmpty)
        {
            bool result = false;
            try
            {
                if ((expression != null) && (!expression.Trim().Equals("")) && (expression.IndexOf("-") > 0))
                {
                    Guid newGuid = Guid.Empty;
                    result = Guid.TryParse(expression, out newGuid);
                    if (result)
                    {
                        // With allowEmpty false, a GUID that parses to Guid.Empty is rejected.
                        if ((allowEmpty) || (!allowEmpty && newGuid != Guid.Empty))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }


        public static bool _isGUIDs(string expression, char delimiter)
        {
            bool result = false;
            string[] contacts = null;
            try
            {
                if (expression != null && expression.Trim() != "")
                {
                    expression = expression.Trim();
                    // Only one trailing delimiter is stripped. For example, "g1;g2;" checks g1 and
                    // g2, while "g1;;g2" contains an empty part and fails.
                    if (expression.EndsWith(delimiter.ToString()))
                    {
                        expression = expression.Substring(0, expression.Length - 1);
                    }
                    contacts = expression.Split(delimiter);
                    if (contacts.Length > 0)
                    {
                        foreach (string contact in contacts)
                        {
                            // The loop stops at the first invalid part, so the result is true only
                            // if every part is a valid GUID.
                            result = _isGUID(contact);
                            if (result == false)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public static bool _isDateTime(string expression)
        {
            DateTime datetime;
            bool result = false;
            try
            {
                if (expression != null && expression.Trim() != "")
                {
                    try
                    {
                        // Any parse failure is caught here and leaves the result false.
                        datetime = DateTime.Parse(expression);
                        result = true;
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public static bool _isValidEmail(string email)
        {
            try
            {
                if (!string.IsNullOrEmpty(email))
                {
                    var addr = new MailAddress(email);
                    if (addr.Address == email)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool _isBool(string thisValue)
        {
            bool result = false;
            try
            {
                if (thisValue != null)
                {
                    // "0" and "1" must match exactly; true, false, ja, nein, on and off match in
                    // any case. So "yes" and " 1" are false.
                    if (thisValue == "0" || thisValue == "1" || thisValue.ToLower() == "true" || thisValue.ToLower() == "false"
                             || thisValue.ToLower() == "ja" || thisValue.ToLower() == "nein" || thisValue.ToLower() == "on" || thisValue.ToLower() == "off")
                    {
                        result = true;
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }


    }
}
