/*
 * Holds one record's values as public auto-properties with no logic. uid is a non-nullable Guid,
 * while uidoc is nullable and may be null.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_plata_doc_kxo
    {
        public System.Guid uid { get; set; }
        public Nullable<System.Guid> uidoc { get; set; }
        public Nullable<short> pr_task { get; set; }
        public Nullable<System.DateTime> date_pay { get; set; }
        public string bank { get; set; }
        public string kvit_num { get; set; }
        public string pr_hand { get; set; }
        public string inspector { get; set; }
        /// <summary>
        /// tipdoc and PrStatus are non-nullable shorts that read 0 when unset, unlike the nullable
        /// pr_task.
        /// </summary>
        public short tipdoc { get; set; }
        public Nullable<System.DateTime> DateStatus { get; set; }
        public short PrStatus { get; set; }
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
