using System;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Свободное расписание экзаменов НОУ
    /// </summary>
    public class ExamScheduleData
    {
        public Guid ExamScheduleId { get; set; }

        public DateTime DateAndTime { get; set; }

        /// <summary> количество свободных мест </summary>
        public int Units { get; set; }
    }
}
