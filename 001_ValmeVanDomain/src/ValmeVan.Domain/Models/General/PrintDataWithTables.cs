namespace ValmeVan.Domain.Models.General
{
    using System.Collections.Generic;

    /// <summary>
    /// Данные для печатной формы: общие метки и таблицы
    /// </summary>
    public class PrintDataWithTables
    {
        /// <summary>
        /// Общие данные (метка - значение)
        /// </summary>
        public Dictionary<string, object> CommonData;

        /// <summary>
        /// Таблицы (метка таблицы - таблица)
        /// </summary>
        public Dictionary<string, PrintDataTable> Tables;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PrintDataWithTables()
        {
            this.CommonData = new Dictionary<string, object>();
            this.Tables = new Dictionary<string, PrintDataTable>();
        }
    }
}
