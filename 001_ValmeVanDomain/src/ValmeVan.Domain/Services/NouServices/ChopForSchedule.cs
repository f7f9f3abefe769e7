using System;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Данные ЧОП для бронирования и получения токена
    /// </summary>
    public class ChopForSchedule
    {
        public Guid ChopId { get; set; }

        public int ChopNum { get; set; }

        public string ShortName { get; set; }

        public string Name { get; set; }

        public string Ogrn { get; set; }

        public string Director { get; set; }

        public string OlrrCode { get; set; }

        public int Region { get; set; }

        public string Email { get; set; }

        public string TelFact { get; set; }

        public string TelJur { get; set; }

        public string AddressFact { get; set; }

        public string AddressJur { get; set; }
    }
}
