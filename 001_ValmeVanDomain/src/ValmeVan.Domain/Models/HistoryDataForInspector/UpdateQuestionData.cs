namespace ValmeVan.Domain.Models.HistoryDataForInspector
{
    /// <summary>
    /// Вопрос инспектору об изменении, пришедшем из ЧОП
    /// </summary>
    public class UpdateQuestionData
    {
        /// <summary>
        /// Таблица
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Запрос, применяющий изменение
        /// </summary>
        public string SqlQuery { get; set; }

        /// <summary>
        /// Описание записи
        /// </summary>
        public string EntityDescription { get; set; }

        /// <summary>
        /// Изменённое свойство
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Было
        /// </summary>
        public string PropertyChangedFrom { get; set; }

        /// <summary>
        /// Стало
        /// </summary>
        public string PropertyChangedTo { get; set; }

        /// <summary>
        /// Применить изменение (отметка инспектора)
        /// </summary>
        public bool Apply { get; set; }
    }
}
