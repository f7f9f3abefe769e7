namespace ValmeVan.Domain.Models
{
    using System;

    /// <summary>
    /// Заголовок выгрузки ЛРР (подразделения) для ЦЛРР (файлы .uvd, .op)
    /// </summary>
    public class BellatorDataFromBellatorToGuvd
    {
        /// <summary>
        /// Имя части архива с этим заголовком
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Версия протокола обмена
        /// </summary>
        public string SoftwareVersion { get; set; }

        public Guid UidUvd { get; set; }

        public string Nameuvd { get; set; }

        /// <summary>
        /// Срок использования
        /// </summary>
        public DateTime? TermOfUse { get; set; }
    }
}
