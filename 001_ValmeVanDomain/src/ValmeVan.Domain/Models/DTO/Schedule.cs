namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Расписание.
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// Ключ
        /// </summary>
        public Guid ScheduleId { get; set; }

        #region Вычислимое поле

        /// <summary>
        /// Оставшееся количество мест.
        /// </summary>
        public int LeftSlots
        {
            get { return this.MaxLimit - this.UsedSlots; }
        }
        #endregion
        /// <summary>
        /// Максимальное количество.
        /// </summary>
        public int MaxLimit { get; set; }

        /// <summary>
        /// Дата расписания
        /// </summary>
        public DateTime UtcDate { get; set; }

        /// <summary>
        /// Дата для юзера.
        /// </summary>
        public string RusDate { get; set; }

        /// <summary>
        /// Фактическое количество занятых мест.
        /// </summary>
        public int UsedSlots { get; set; }
    }
}
