using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_dd для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_dd_ul
    {
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Guid? list_uidoc { get; set; }
        public DateTime? DateStatus { get; set; }
        public Int16 PrStatus { get; set; }
    }
}
