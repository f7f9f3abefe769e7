using System;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Даты в печатных формах
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly string[] MonthsGenitive =
        {
            "января", "февраля", "марта", "апреля", "мая", "июня",
            "июля", "августа", "сентября", "октября", "ноября", "декабря"
        };

        /// <summary>
        /// Месяц словом в родительном падеже: "января"
        /// </summary>
        public static string GetRusMonthStr(this DateTime date)
        {
            return MonthsGenitive[date.Month - 1];
        }

        /// <summary>
        /// «05» января 2024 г.
        /// </summary>
        public static string GetDateQuoteDay(this DateTime date)
        {
            return "«" + date.ToString("dd") + "» " + date.GetRusMonthStr() + " " + date.ToString("yyyy") + " г.";
        }

        /// <summary>
        /// 05 января 2024 г.
        /// </summary>
        public static string GetDateNoQuoteDayMonthWordsYear(this DateTime date)
        {
            return date.ToString("dd") + " " + date.GetRusMonthStr() + " " + date.ToString("yyyy") + " г.";
        }

        /// <summary>
        /// «__» января 2024 г. (день вписывается от руки)
        /// </summary>
        public static string GetDateNoDayMonthWordsYear(this DateTime date)
        {
            return "«__» " + date.GetRusMonthStr() + " " + date.ToString("yyyy") + " г.";
        }

        /// <summary>
        /// __.01.2024 (день вписывается от руки)
        /// </summary>
        public static string GetDateNoDayMonthDigitYear(this DateTime date)
        {
            return "__." + date.ToString("MM.yyyy");
        }
    }
}
