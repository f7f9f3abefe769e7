using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Пакет бронирования ЧОП: расписание, данные ЧОП, охранники и их документы
    /// </summary>
    public class ChopBookingPackage
    {
        public Guid ScheduleId { get; set; }

        public ChopForSchedule ChopData { get; set; }

        public List<GuardFromChop> Guards { get; set; }

        public List<BookingGuardDocument> Documents { get; set; }
    }
}
