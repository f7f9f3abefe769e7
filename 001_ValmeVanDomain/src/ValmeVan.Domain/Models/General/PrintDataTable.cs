namespace ValmeVan.Domain.Models.General
{
    using System.Collections.Generic;

    /// <summary>
    /// Таблица для объединения документов из пакета в один
    /// </summary>
    public class PrintDataTable
    {
        /// <summary>
        /// Строки
        /// </summary>
        public List<PrintDataRow> Rows;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PrintDataTable()
        {
            this.Rows = new List<PrintDataRow>();
        }
    }
}
