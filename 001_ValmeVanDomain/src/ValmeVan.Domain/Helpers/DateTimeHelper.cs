using System;

namespace ValmeVan.Domain.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Дата в виде "дд.мм.гггг", для пустой даты - пустая строка
        /// </summary>
        public static string GetStringFromDate(this DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("dd.MM.yyyy") : "";
        }
    }
}
