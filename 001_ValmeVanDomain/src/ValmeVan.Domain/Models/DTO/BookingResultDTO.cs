namespace ValmeVan.Domain.Models.DTO
{
    /// <summary>
    /// Результат записи на экзамен
    /// </summary>
    public class BookingResultDTO
    {
        /// <summary>
        /// Код результата: 0 - принято, 1 - ошибка сервера, 2 - дата занята, 3 - не создано, 4 - нужна синхронизация
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string ResultMessage { get; set; }
    }
}
