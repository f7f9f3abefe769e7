using System;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Бронь охранника ЧОП на дату (статус - BookingStatusEnum)
    /// </summary>
    public class ChopBookingInformation
    {
        public Guid BookingId { get; set; }

        public Guid ChopGuardId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public DateTime DateAndTime { get; set; }

        public int Status { get; set; }
    }
}
