/*
 * String clean-up helpers for user input and display: HTML-style escaping or stripping of special
 * characters, date display, capitalization, and normalization of phone numbers and e-mail strings.
 * Each method works on its argument alone. The phone, e-mail and capitalization helpers return an
 * empty string when the input fails their checks. Most of the string methods throw on null input.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Замена специальных символы HTML кодами, в которые преобразуется символ выбором сочетания с кнопок клавиатуры
    /// </summary>
    public static class SpecSymbolAction
    {
        public static string ZamenaSpecSymbol(string inStr)
        {
            inStr = inStr.Replace("\\", "/");
            // The ampersand is escaped first so that the ampersands of entities added by later
            // steps are not escaped again; e.g. "<" ends as "&lt;", not "&amp;lt;".
            inStr = inStr.Replace("&", "&amp;");
            inStr = inStr.Replace("\"", "&quot;");
            // Apostrophes become backticks and then all backticks become &apos;, so both
            // characters end up as the same entity.
            inStr = inStr.Replace("'", "`");
            inStr = inStr.Replace("`", "&apos;");
            inStr = inStr.Replace("<", "&lt;");
            inStr = inStr.Replace(">", "&gt;");
            return inStr;
        }
        
        /// <summary>
        /// Убираем специальные символы
        /// </summary>
        public static string DeleteSpecSymbol(string inStr)
        {
            inStr = inStr.Replace("<", "");
            inStr = inStr.Replace(">", "");
            inStr = inStr.Replace("|", "");
            inStr = inStr.Replace("?", "");
            inStr = inStr.Replace("*", "");
            inStr = inStr.Replace("\"", "");
            inStr = inStr.Replace("/", "");
            inStr = inStr.Replace("\\", "");
            inStr = inStr.Replace("//", "");
            inStr = inStr.Replace(":", "");
            inStr = inStr.Replace("&", "");
            inStr = inStr.Replace("'", "");
            inStr = inStr.Replace("`", "");
            return inStr;
        }

        /// <summary>
        /// Null and any date whose string form contains 30.12.1899 give an empty string; other
        /// dates are shown as short dates in the current culture.
        /// </summary>
        public static string Date31121899ToEmpty(DateTime? inDate)
        {
            if (inDate == null || inDate.ToString().Contains("30.12.1899"))
            {
                return "";
            }
            else
            {
                return inDate.Value.ToShortDateString();
            }
        }

        public static string FirstUpper(string str)
        {
            var res = "";
            if (!String.IsNullOrWhiteSpace(str))
            {
                // Only the first character is upper-cased and the rest is left as is; e.g.
                // "иванов" becomes "Иванов".
                res = str.Substring(0, 1).ToUpper() + (str.Length > 1 ? str.Substring(1) : "");
            }
            return res;
        }

        public static string FirstUpperEachWord(string str)
        {
            var res = "";
            if (!String.IsNullOrWhiteSpace(str))
            {
                // Each word character that follows a word boundary is upper-cased, so "анна-мария"
                // becomes "Анна-Мария".
                res = Regex.Replace(str, @"\b\w", m => m.Value.ToUpper());
            }
            return res;
        }

        /// <summary>
        /// Strips separators and a leading 8, then keeps the first ten characters; e.g.
        /// "8-912-345-67-89" becomes "89123456789", then "9123456789". Anything that is not ten
        /// parseable characters afterwards, such as input with brackets, yields "".
        /// </summary>
        public static string GetTelefon10(string str)
        {
            var res = "";

            str = str.Replace(" ", "");
            str = str.Replace("-", "");
            str = str.Replace("+7", "");
            str = str.Replace("+", "");
            str = str.Replace(".", "");
            if (str.StartsWith("8")) str = str.Substring(1);
            if (str.Length > 10) str = str.Substring(0, 10);

            long outNumber;
            if (str.Length == 10 && long.TryParse(str, out outNumber))
            {
                res = str;
            }

            return res;
        }

        public static string GetTelefonSms(string str)
        {
            var res = "";
            long outNumber;
            // Expects the ten-digit form produced by GetTelefon10 and prefixes +7.
            if (str.Length == 10 && long.TryParse(str, out outNumber))
            {
                res = "+7" + str;
            }
            return res;
        }

        public static string VerifyTelefonSms(string str)
        {
            var res = "";

            str = str.Replace(" ", "");
            str = str.Replace("-", "");
            str = str.Replace("+7", "");
            str = str.Replace("+", "");
            str = str.Replace(".", "");
            if (str.StartsWith("8")) str = str.Substring(1);

            long outNumber;
            // Same clean-up as GetTelefon10 but with no length limit, so any string that parses as
            // a long is returned.
            if (long.TryParse(str, out outNumber))
            {
                res = str;
            }

            return res;
        }

        public static string GetEmailForCheck(string str)
        {
            var res = "";

            // Only spaces are removed. The check is a loose shape test: an @, a dot and more than
            // five characters.
            str = str.Replace(" ", "");

            if (str.Contains("@") && str.Contains(".") && str.Length > 5)
            {
                res = str;
            }

            return res;
        }
    }
}
