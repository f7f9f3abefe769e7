using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_dg для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_dg_ul
    {
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Guid? UidKxoor { get; set; }
        public DateTime? DateStatus { get; set; }
        public short PrStatus { get; set; }
    }
}
