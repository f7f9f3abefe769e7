/*
 * Holds one record's values as public auto-properties with no logic. UidKxo and UidUl are
 * non-nullable Guids, while UidKli and UidUvd may be null.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_kxo
    {
        public Guid UidKxo { get; set; }
        public Guid UidUl { get; set; }
        public string kxo_name { get; set; }
        public short? pr_status { get; set; }
        public DateTime? dateot { get; set; }
        public DateTime? datedo { get; set; }
        /// <summary>
        /// pr_kxo is a non-nullable short that reads 0 when unset, whereas pr_status above may be
        /// null.
        /// </summary>
        public short pr_kxo { get; set; }
        public Guid? UidKli { get; set; }
        public DateTime? DateStatus { get; set; }
        public Boolean? PrNoBase { get; set; }
        public Boolean? PrSafety { get; set; }
        public DateTime? PrSafetyDate { get; set; }
        public string prim { get; set; }
        public string inspector { get; set; }
        public string LoginStatus { get; set; }
        public DateTime? DateAdd { get; set; }
        public DateTime? DateEdit { get; set; }

        public Int16? ProgType { get; set; }
        public string KodRegion { get; set; }
        public Guid? UidUvd { get; set; }

        /// <summary>
        /// inspectorKxo and FioInspectorKxo are kept separate from inspector and the Fio fields.
        /// Nothing here derives one from another.
        /// </summary>
        public string inspectorKxo { get; set; }
        public string FioInspectorKxo { get; set; }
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
