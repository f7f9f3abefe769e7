/*
 * Holds one record's values as public auto-properties with no logic. UidKxo has the same name and
 * Guid type as the key of dto_kxo. uidoc shares its name with the key of dto_doc_kli, but here it
 * is nullable.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_kxo_or
    {
        public Guid UidKxoor { get; set; }
        public Guid UidKxo { get; set; }
        /// <summary>
        /// code_gun is int? here, while dto_ohrobj_or declares a non-nullable int of the same name.
        /// </summary>
        public int? code_gun { get; set; }
        public string orname { get; set; }
        public string p_use { get; set; }
        public string p_maker { get; set; }
        public string p_uchet { get; set; }
        public string orseria { get; set; }
        public string ornomer { get; set; }
        public string gw_orug { get; set; }
        /// <summary>
        /// licdate and licnom, like dateot and datedo, are independent of each other and not
        /// checked against each other.
        /// </summary>
        public DateTime? licdate { get; set; }
        public string licnom { get; set; }
        public short? osn_tipdoc { get; set; }
        public DateTime? dateot { get; set; }
        public DateTime? datedo { get; set; }
        public short? sostor { get; set; }
        public int? kolp { get; set; }
        public DateTime? datekontr { get; set; }
        public string aktkontr { get; set; }
        public Boolean? pr_arenda { get; set; }
        public Guid? uidoc { get; set; }
        public DateTime? DateStatus { get; set; }
        public string prim { get; set; }
        public string inspector { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }

        public Int16? ProgType { get; set; }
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
