namespace ValmeVan.Domain.Models
{
    using System;

    /// <summary>
    /// Протокол экзамена (проверки) для создания документа
    /// </summary>
    public class Protocol
    {
        /// <summary>
        /// Серия протокола
        /// </summary>
        public string ProtocolSerial { get; set; }

        /// <summary>
        /// Номер протокола
        /// </summary>
        public string ProtocolNumber { get; set; }

        /// <summary>
        /// Дата протокола
        /// </summary>
        public DateTime ProtocolDate { get; set; }

        /// <summary>
        /// Наименование комиссии
        /// </summary>
        public string ComisName { get; set; }

        /// <summary>
        /// Наименование НОУ
        /// </summary>
        public string NouName { get; set; }

        /// <summary>
        /// Код НОУ
        /// </summary>
        public string NouCode { get; set; }

        /// <summary>
        /// Код региона
        /// </summary>
        public string RegionCode { get; set; }
    }
}
