using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_address для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_address_ohrobj
    {
        public Guid UidAddr { get; set; }
        public Guid ParentUid { get; set; }
        public byte ParentType { get; set; }
        public short tip { get; set; }
        public DateTime dateot { get; set; }
        public DateTime? datedo { get; set; }
        public short? pr_status { get; set; }
        public string om { get; set; }
        public string addr_full { get; set; }
        public string post_index { get; set; }
        public string obl { get; set; }
        public string ron { get; set; }
        public string gor { get; set; }
        public string street { get; set; }
        public string bld { get; set; }
        public string korp { get; set; }
        public string stroen { get; set; }
        public string vlad { get; set; }
        public string mkrn { get; set; }
        public string flat { get; set; }
        public string telefon { get; set; }
        public string prim { get; set; }
        public string na_cd_reg { get; set; }
        public string e_mail { get; set; }
        public string e_site { get; set; }
        public string inspector { get; set; }
        public DateTime? DateStatus { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }
        public short? ProgType { get; set; }
        public string KodRegion { get; set; }
        public string KodPoliceDep { get; set; }
        public string FioAddEdit { get; set; }
        public string FioStatus { get; set; }
    }
}
