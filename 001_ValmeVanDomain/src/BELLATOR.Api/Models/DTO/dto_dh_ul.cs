using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_dh для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_dh_ul
    {
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Guid? UidOhrobj { get; set; }
        public DateTime? DateStatus { get; set; }
        public short PrStatus { get; set; }
    }
}
