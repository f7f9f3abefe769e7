namespace ValmeVan.Domain.Models
{
    using System;

    /// <summary>
    /// Данные для смены статуса
    /// </summary>
    public class StatusData
    {
        /// <summary>
        /// Новый статус
        /// </summary>
        public short Status { get; set; }

        /// <summary>
        /// Дата статуса
        /// </summary>
        public DateTime? StatusDateDo { get; set; }

        /// <summary>
        /// Логин сменившего статус
        /// </summary>
        public string LoginStatus { get; set; }

        /// <summary>
        /// Номер приказа
        /// </summary>
        public string OrderNumber { get; set; }
    }
}
