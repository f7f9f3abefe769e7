/*
 * Holds one record's values as public get/set auto-properties with no behaviour, validation or
 * links between them, so any consistency between fields is left to the code that fills and reads
 * the object. Value-type members declared without Nullable cannot hold null, while the rest may be
 * absent.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_doc_kli
    {
        /// <summary>
        /// Unlike osn_uidoc and UidNou, this Guid is non-nullable, so an instance always carries
        /// some value here even when it is never assigned.
        /// </summary>
        public System.Guid uidoc { get; set; }
        public Nullable<short> tipdoc { get; set; }
        public Nullable<System.DateTime> datedoc { get; set; }
        public string nomdocstr { get; set; }
        public string seria { get; set; }
        public string vidana { get; set; }
        public string vidana_code { get; set; }
        /// <summary>
        /// dateot and datedo are independent nullable dates. Nothing here checks that one precedes
        /// the other or that either is set.
        /// </summary>
        public Nullable<System.DateTime> dateot { get; set; }
        public Nullable<System.DateTime> datedo { get; set; }
        public string pr_hand { get; set; }
        public string pr_inout { get; set; }
        public Nullable<short> pr_task { get; set; }
        public Nullable<short> doc_status { get; set; }
        public Nullable<System.DateTime> dt_status { get; set; }
        public string inspector { get; set; }
        /// <summary>
        /// The osn_ and anul_ groups repeat the tipdoc, datedoc, seria, nomdocstr and vidana shape
        /// of the main fields, each as a separate copy that the class does not keep in step.
        /// </summary>
        public string osn_keydoc { get; set; }
        public Nullable<short> osn_tipdoc { get; set; }
        public Nullable<System.DateTime> osn_datedoc { get; set; }
        public string osn_seria { get; set; }
        public string osn_nomdocstr { get; set; }
        public string osn_vidana { get; set; }
        public string anul_keydoc { get; set; }
        public Nullable<short> anul_tipdoc { get; set; }
        public Nullable<System.DateTime> anul_datedoc { get; set; }
        public string anul_seria { get; set; }
        public string anul_nomdocstr { get; set; }
        public string anul_vidana { get; set; }
        public string keyso { get; set; }
        public Nullable<short> kodkat { get; set; }
        public Nullable<short> vidpp { get; set; }
        public Nullable<short> result { get; set; }
        public Nullable<System.Guid> osn_uidoc { get; set; }
        public string blanknumber { get; set; }
        public Nullable<short> reason { get; set; }
        public System.Guid ParentUid { get; set; }
        /// <summary>
        /// ParentType is a byte, so it holds 0 to 255 and reads 0 when unset. ParentUid beside it
        /// is likewise non-nullable.
        /// </summary>
        public byte ParentType { get; set; }
        public string City { get; set; }
        public Nullable<short> BookingStatus { get; set; }
        public string prim { get; set; }
        public string StatusPp { get; set; }
        public string LoginStatus { get; set; }
        public Nullable<System.DateTime> DateAdd { get; set; }
        public Nullable<System.DateTime> DateEdit { get; set; }
        public Nullable<short> ProgType { get; set; }
        public Nullable<System.Guid> UidNou { get; set; }
        public Nullable<short> MedForma { get; set; }
        /// <summary>
        /// An unset flag reads false, with no third state like the Nullable fields have.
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
