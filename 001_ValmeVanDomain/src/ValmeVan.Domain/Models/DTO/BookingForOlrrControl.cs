namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Заявка на контроль ОЛРР
    /// </summary>
    public class BookingForOlrrControl
    {
        /// <summary>
        /// Ид заявки
        /// </summary>
        public Guid BookingId { get; set; }
    }
}
