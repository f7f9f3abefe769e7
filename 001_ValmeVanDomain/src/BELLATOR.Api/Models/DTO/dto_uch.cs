/*
 * Holds one record's values as public auto-properties with no logic. UidUch and UidUl are
 * non-nullable Guids, and the remaining value-type fields are nullable.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_uch
    {
        public Guid UidUch { get; set; }
        public Guid UidUl { get; set; }
        public string ur_status { get; set; }
        public string rname { get; set; }
        public string inn { get; set; }
        public Int16? pr_status { get; set; }
        public DateTime? dateot { get; set; }
        public DateTime? datedo { get; set; }
        /// <summary>
        /// stop_cd is Int16? here, unlike the string fields of the same name in dto_kli and
        /// dto_ohrobj, so values cannot be copied across without conversion.
        /// </summary>
        public Int16? stop_cd { get; set; }
        public DateTime? birthday { get; set; }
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
