using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_ul для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_ul
    {
        public Guid UidUl { get; set; }
        public Guid UidUvd { get; set; }
        public string namefull { get; set; }
        public string namekrat { get; set; }
        public string namefirm { get; set; }
        public short? tiporg { get; set; }
        public string regwork { get; set; }
        public string inn { get; set; }
        public string ogrn { get; set; }
        public DateTime? ogrn_date { get; set; }
        public string okpo { get; set; }
        public string kpp { get; set; }
        public string inspector { get; set; }
        public short? pr_status { get; set; }
        public DateTime? dateot { get; set; }
        public DateTime? datedo { get; set; }
        public string delo_num { get; set; }
        public DateTime? delo_date { get; set; }
        public string pr_normap { get; set; }
        public bool? proruzh { get; set; }
        public bool? pr_pultohr { get; set; }
        public bool? pr_oop { get; set; }
        public bool? pr_disl { get; set; }
        public string lickey { get; set; }
        public string prim { get; set; }
        public Guid? NachUidKli { get; set; }
        public Guid? VoorUidKli { get; set; }
        public Guid? UidUvdlicens { get; set; }
        public bool? pr_lic { get; set; }
        public bool? pr_rxi { get; set; }
        public string LicDeloInBellator { get; set; }
        public DateTime? DateStatus { get; set; }
        public bool PrGbr { get; set; }
        public bool PrSpecSr { get; set; }
        public bool PrNoBaseKxo { get; set; }
        public string LoginEdit { get; set; }
        public DateTime? prov_dt { get; set; }
        public DateTime? PkrDateSrok { get; set; }
        public string LicNum { get; set; }
        public string LicNumErul { get; set; }
        public string FioInspectorUl { get; set; }
        public string FioAddEdit { get; set; }
        public string FioStatus { get; set; }
        public string FioDownload { get; set; }
        public DateTime? AnotherDbUploadDateTime { get; set; }
        public bool IsSynced { get; set; }
        public int ChopNum { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }
        public short? ProgType { get; set; }
        public DateTime? LicDateSrok { get; set; }
        public DateTime? RxiDateSrok { get; set; }
        public bool IsUchFl { get; set; }
        public bool IsUchUl { get; set; }
        public bool IsRukPk { get; set; }
        public DateTime? DateDownload { get; set; }
        public string LoginDownload { get; set; }
        public string OkrugRegionKxo { get; set; }
        public string KodRegion { get; set; }
    }
}
