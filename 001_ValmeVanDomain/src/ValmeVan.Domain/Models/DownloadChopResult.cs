namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Результат загрузки ЧОП
    /// </summary>
    public class DownloadChopResult
    {
        /// <summary>
        /// Загружено
        /// </summary>
        public bool Downloaded { get; set; }

        /// <summary>
        /// Данные для вопросов инспектору
        /// </summary>
        public HistoryDataForInspector.HistoryDataForInspector HistoryDataForInspector { get; set; }
    }
}
