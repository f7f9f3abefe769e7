using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_uvd для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_uvd
    {
        public Guid UidUvd { get; set; }
        public string region { get; set; }
        public string name_ao { get; set; }
        public string name_uvd { get; set; }
        public string name_bellator { get; set; }
        public string email_uvd { get; set; }
        public string email_parent { get; set; }
        public string prog_ver { get; set; }
        public string pr_cur { get; set; }
        public string na_cd_reg { get; set; }
        public DateTime? term_of_use { get; set; }
        public string unload_ver { get; set; }
        public string recalc_pp_ver { get; set; }
        public byte? prog_type { get; set; }
        public string ComissionCode { get; set; }
        public string OlrrCode { get; set; }
        public DateTime? AnotherDbUploadDateTime { get; set; }
        public bool IsSynced { get; set; }
        public string prim { get; set; }
    }
}
