/*
 * Holds one record's values as public auto-properties with no logic, mixing nullable and
 * non-nullable members for similarly named data. Several facts appear twice in different forms,
 * such as dates held both as strings and as DateTime? values. The class does no conversion or
 * cross-check between them, so callers that set one form must set the other themselves.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_kli
    {
        public Guid UidKli { get; set; }
        public Guid UidUl { get; set; }
        public string f { get; set; }
        public string i { get; set; }
        public string o { get; set; }
        public DateTime? birthday { get; set; }
        public short? nation { get; set; }
        public string inn { get; set; }
        /// <summary>
        /// dateot_doc and datedo_doc are strings held apart from the DateTime? dateot and datedo
        /// below. Changing one pair leaves the other untouched.
        /// </summary>
        public string dateot_doc { get; set;}
        public string datedo_doc { get; set; }
        public DateTime? dateot { get; set; }
        public DateTime? datedo { get; set; }
        public string stop_cd { get; set; }
        /// <summary>
        /// Each Boolean? flag here has three states (null, true and false), so a reader must handle
        /// null separately from false.
        /// </summary>
        public Boolean? pr_oruzh { get; set; }
        public string pr_tipwork { get; set; }
        public string pr_pol { get; set; }
        public Int16? pr_status { get; set; }
        public Int16? pr_sp { get; set; }
        public Int16? dolg { get; set; }
        public DateTime? date_rsla { get; set; }
        public Int16? kodkat { get; set; }
        public Int16? vidpp { get; set; }
        public DateTime? datepp { get; set; }
        /// <summary>
        /// Unlike vidpp, this is non-nullable, so vidpp_prot reads 0 when never set and an unset
        /// value can't be told from a real 0.
        /// </summary>
        public short  vidpp_prot { get; set; }
        public Boolean? pr_areg { get; set; }
        public Boolean? pr_arojd { get; set; }
        public Boolean? pr_pasp { get; set; }
        public Boolean? pr_diplom { get; set; }
        public Boolean? pr_svid { get; set; }
        public Boolean? pr_udlo { get; set; }
        public Boolean? pr_lko { get; set; }
        public Boolean? pr_med { get; set; }
        public string komissname { get; set; }
        public Boolean? downloaded { get; set; }
        public Boolean? pr_prigl { get; set; }
        public Boolean? pr_predpisanie { get; set; }
        public Int16? pr_udlo_task { get; set; }
        public DateTime? DateStatus { get; set; }
        /// <summary>
        /// TipDocPp is also non-nullable and follows the same zero-when-unset rule.
        /// </summary>
        public short TipDocPp { get; set; } // tipdoc
        public string SerialNumber { get; set; }
        public Boolean? PrPersonalData { get; set; }
        public string prim { get; set; }
        public string ProtCkNum { get; set; }
        public DateTime? ProtCkDate { get; set; }
        public string ProtCkUlName { get; set; }
        public string PpUlNameSovm { get; set; }
        public string inspector { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }
        public DateTime? UdloDateSrok { get; set; }

        public Int16? ProgType { get; set; }

        public string NomdocPp { get; set; }
        public string PrhandPp { get; set; } // по-русски ПриемВыдачаПП Прием или выдача

        public string KeySo { get; set; }
        public string snils { get; set; }
        /// <summary>
        /// The Pasp and Udlo fields are plain strings and nullable dates with no format or length
        /// checks in this class.
        /// </summary>
        public string PaspSeria { get; set; } 
        public string PaspNumber { get; set; } 
        public DateTime? PaspDate { get; set; } 
        public string PaspCode { get; set; } 
        public string UdloNumber { get; set; } 
        public DateTime? UdloDate { get; set; }
        public DateTime? UdloDateFirst { get; set; } 
        public DateTime? MedDateSrok { get; set; }
        public Int16? KodkatPp{ get; set; }
        public string UdloSeria { get; set; }
        /// <summary>
        /// pr_med3 and MedDateSrok3 form a second set beside pr_med and MedDateSrok, and the class
        /// keeps the two sets independent.
        /// </summary>
        public Boolean? pr_med3 { get; set; }
        public DateTime? MedDateSrok3 { get; set; }
        public string Telefon { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Non-nullable bool, so it is false unless assigned.
        /// </summary>
        public bool IsUvedomPp { get; set; }
        /// <summary>
        /// ФИО сотрудника, создавшего/последним редактировавшего документ
        /// </summary>
        public string FioAddEdit { get; set; }
        /// <summary>
        /// ФИО сотрудника, последним установившего статус документа
        /// </summary>
        public string FioStatus { get; set; }

    }
}
