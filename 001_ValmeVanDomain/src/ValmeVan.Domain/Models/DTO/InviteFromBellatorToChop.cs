namespace ValmeVan.Domain.Models.DTO
{
    /// <summary>
    /// Уведомление (приглашение) из ОЛРР в ЧОП
    /// </summary>
    public class InviteFromBellatorToChop
    {
        /// <summary>
        /// Текст
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Данные заявки
        /// </summary>
        public BookingFromChop BookingData { get; set; }
    }
}
