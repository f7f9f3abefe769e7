using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_dk для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_dk_kxo
    {
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Guid? UidKli { get; set; }
        public short? kodkat { get; set; }
        public short? vidpp { get; set; }
        public DateTime? datepp { get; set; }
        public DateTime? DateStatus { get; set; }
        public short PrStatus { get; set; }
    }
}
