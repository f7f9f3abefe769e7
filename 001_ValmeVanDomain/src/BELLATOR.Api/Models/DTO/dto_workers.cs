using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_workers для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_workers
    {
        public Guid uid { get; set; }
        public Guid? UidUvd { get; set; }
        public short? tip { get; set; }
        public short? npp { get; set; }
        public string dolg { get; set; }
        public string zvan { get; set; }
        public string f { get; set; }
        public string i { get; set; }
        public string o { get; set; }
        public string dolg_dp { get; set; }
        public string zvan_dp { get; set; }
        public string f_dp { get; set; }
        public string i_dp { get; set; }
        public string o_dp { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        public string telefon { get; set; }
        public bool? arc { get; set; }
        public bool can_read { get; set; }
        public bool can_write_delete { get; set; }
        public bool can_full { get; set; }
        public bool NoShowNewsVersion { get; set; }
        public DateTime? TimeLastReadingNotice { get; set; }
        public string prim { get; set; }
    }
}
