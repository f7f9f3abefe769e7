namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Школа.
    /// </summary>
    public class School
    {
        /// <summary>
        /// Ключ
        /// </summary>
        public Guid SchoolId { get; set; }

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Полное имя.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Адрес
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Телефон
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// Директор
        /// </summary>
        public string Director { get; set; }

        /// <summary>
        /// Код ГИБДД
        /// </summary>
        public string SchoolCode { get; set; }
    }
}
