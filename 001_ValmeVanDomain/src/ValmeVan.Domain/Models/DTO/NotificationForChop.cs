namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Уведомление для веб-клиента выбранного ГАИ (с экзаменами) по шифру НОУ.
    /// Все поля для удобства формировавания этих уведомлений заносятся в таблицу.
    /// </summary>
    public class NotificationForChop
    {
        /// <summary>
        /// Ид таблицы уведомлений
        /// </summary>
        public Guid ChopNotificationId { get; set; }

        /// <summary>
        /// Ид бронирования, если уведомление касается брони.
        /// </summary>
        public Guid? BookingId { get; set; }

        /// <summary>
        /// Ид НОУ на линии, от которого пойдут заявки.
        /// </summary>
        public Guid ChopId { get; set; }

        /// <summary>
        /// Тип записи.
        /// </summary>
        public int NotificationType { get; set; }

        /// <summary>
        /// Фактическая дата уведомления
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Текст уведомления.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Прочитано ли.
        /// </summary>
        public bool WasRead { get; set; }
    }
}
