/*
 * Holds one record's values as public auto-properties with no logic, mixing nullable flags,
 * non-nullable counters and string codes. Callers must fill and check related fields themselves,
 * since the class neither validates nor derives any value.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_ohrobj
    {
        public Guid UidOhrobj { get; set; }
        public Guid UidUl { get; set; }
        public string nameobj { get; set; }
        public string rejim { get; set; }
        public Int16? pr_status { get; set; }
        public string pr_finans { get; set; }
        public string pr_move_or { get; set; }
        public Boolean? pr_knopka { get; set; }
        public DateTime? dateot { get; set; } 
        public DateTime? datedo { get; set; }
        /// <summary>
        /// stop_cd is a string here, whereas dto_uch declares a field of the same name as Int16?.
        /// </summary>
        public string stop_cd { get; set; }
        /// <summary>
        /// These six counters are non-nullable ints, so an unset one reads 0 and cannot be told
        /// apart from an explicit zero.
        /// </summary>
        public int kolpost24 { get; set; }
        public int kolpostd { get; set; }
        public int kolpostn { get; set; }
        public int guard_day { get; set; }
        public int guard_night { get; set; }
        public int guard_sunday { get; set; }
        /// <summary>
        /// oruzh, proruzh and IsOruzh are held separately as a string and two Boolean? values.
        /// Setting one does not change the others.
        /// </summary>
        public string oruzh { get; set; }
        public Boolean? proruzh { get; set; }
        public string na_cd_tip_oh { get; set; }
        public Int16? pr_size { get; set; }
        public Int16? pr_use { get; set; }
        public Int16? pr_vajnoct { get; set; }
        public Int16? pr_opasn { get; set; }
        public Boolean? pr_pultohr { get; set; }
        public Boolean? pr_video { get; set; }
        public Boolean? downloaded { get; set; }
        /// <summary>
        /// uint? allows null or a value from 0 to 4294967295, so negative numbers can't be stored.
        /// </summary>
        public uint? ObjNumber { get; set; }
        public Boolean? JobInstruction { get; set; }
        public Guid? UidKli { get; set; }
        public DateTime? DateStatus { get; set; }
        public string NumZay { get; set; }
        public string NumVhod { get; set; }
        public Boolean? PrShlem { get; set; }
        public Boolean? PrJilet { get; set; }
        public Boolean? PrNaruch { get; set; }
        public Boolean? PrPalka { get; set; }
        public string prim { get; set; }
        public string inspector { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }

        public Int16? ProgType { get; set; }

        public Boolean? IsOruzh { get; set; }
        public Boolean? IsSpec { get; set; }

        public string KodRegion { get; set; }
        public Guid? UidUvd { get; set; }

        public string PoliceDepCode { get; set; }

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
