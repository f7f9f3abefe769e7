using System;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Уведомление портала для ОЛРР
    /// </summary>
    public class NotificationForOlrrDTO
    {
        /// <summary>
        /// Ид уведомления
        /// </summary>
        public Guid OLRRNotificationId { get; set; }

        /// <summary>
        /// Тип (OlrrNotificationTypes)
        /// </summary>
        public int NotificationType { get; set; }

        /// <summary>
        /// Ид бронирования, если уведомление касается брони
        /// </summary>
        public Guid? BookingId { get; set; }

        public string Text { get; set; }
    }
}
