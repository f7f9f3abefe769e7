using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Документ (владелец: ParentUid/ParentType)
    /// </summary>
    [Table("mgo_doc")]
    public class mgo_doc : INotifyPropertyChanged
    {
        public mgo_doc()
        {
            mgo_results = new HashSet<mgo_results>();
            mgo_docrekv = new HashSet<mgo_docrekv>();
            mgo_dd = new HashSet<mgo_dd>();
            mgo_dg = new HashSet<mgo_dg>();
            mgo_dh = new HashSet<mgo_dh>();
            mgo_dk = new HashSet<mgo_dk>();
        }

        private Guid _uidoc;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uidoc { get { return _uidoc; } set { _uidoc = value; OnPropertyChanged(nameof(uidoc)); } }

        private short? _tipdoc;
        public short? tipdoc { get { return _tipdoc; } set { _tipdoc = value; OnPropertyChanged(nameof(tipdoc)); } }

        private DateTime? _datedoc;
        [Column(TypeName = "date")]
        public DateTime? datedoc { get { return _datedoc; } set { _datedoc = value; OnPropertyChanged(nameof(datedoc)); } }

        private string _nomdocstr;
        [StringLength(50)]
        [Column(TypeName = "char")]
        public string nomdocstr { get { return _nomdocstr; } set { _nomdocstr = value; OnPropertyChanged(nameof(nomdocstr)); } }

        private string _seria;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string seria { get { return _seria; } set { _seria = value; OnPropertyChanged(nameof(seria)); } }

        private string _vidana;
        [StringLength(255)]
        public string vidana { get { return _vidana; } set { _vidana = value; OnPropertyChanged(nameof(vidana)); } }

        private string _vidana_code;
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string vidana_code { get { return _vidana_code; } set { _vidana_code = value; OnPropertyChanged(nameof(vidana_code)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private string _pr_hand;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_hand { get { return _pr_hand; } set { _pr_hand = value; OnPropertyChanged(nameof(pr_hand)); } }

        private string _pr_inout;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_inout { get { return _pr_inout; } set { _pr_inout = value; OnPropertyChanged(nameof(pr_inout)); } }

        private short? _pr_task;
        public short? pr_task { get { return _pr_task; } set { _pr_task = value; OnPropertyChanged(nameof(pr_task)); } }

        private short? _doc_status;
        public short? doc_status { get { return _doc_status; } set { _doc_status = value; OnPropertyChanged(nameof(doc_status)); } }

        private DateTime? _dt_status;
        public DateTime? dt_status { get { return _dt_status; } set { _dt_status = value; OnPropertyChanged(nameof(dt_status)); } }

        private string _inspector;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

        private string _osn_keydoc;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string osn_keydoc { get { return _osn_keydoc; } set { _osn_keydoc = value; OnPropertyChanged(nameof(osn_keydoc)); } }

        private short? _osn_tipdoc;
        public short? osn_tipdoc { get { return _osn_tipdoc; } set { _osn_tipdoc = value; OnPropertyChanged(nameof(osn_tipdoc)); } }

        private DateTime? _osn_datedoc;
        [Column(TypeName = "date")]
        public DateTime? osn_datedoc { get { return _osn_datedoc; } set { _osn_datedoc = value; OnPropertyChanged(nameof(osn_datedoc)); } }

        private string _osn_seria;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string osn_seria { get { return _osn_seria; } set { _osn_seria = value; OnPropertyChanged(nameof(osn_seria)); } }

        private string _osn_nomdocstr;
        [StringLength(50)]
        [Column(TypeName = "char")]
        public string osn_nomdocstr { get { return _osn_nomdocstr; } set { _osn_nomdocstr = value; OnPropertyChanged(nameof(osn_nomdocstr)); } }

        private string _osn_vidana;
        [StringLength(255)]
        public string osn_vidana { get { return _osn_vidana; } set { _osn_vidana = value; OnPropertyChanged(nameof(osn_vidana)); } }

        private string _anul_keydoc;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string anul_keydoc { get { return _anul_keydoc; } set { _anul_keydoc = value; OnPropertyChanged(nameof(anul_keydoc)); } }

        private short? _anul_tipdoc;
        public short? anul_tipdoc { get { return _anul_tipdoc; } set { _anul_tipdoc = value; OnPropertyChanged(nameof(anul_tipdoc)); } }

        private DateTime? _anul_datedoc;
        [Column(TypeName = "date")]
        public DateTime? anul_datedoc { get { return _anul_datedoc; } set { _anul_datedoc = value; OnPropertyChanged(nameof(anul_datedoc)); } }

        private string _anul_seria;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string anul_seria { get { return _anul_seria; } set { _anul_seria = value; OnPropertyChanged(nameof(anul_seria)); } }

        private string _anul_nomdocstr;
        [StringLength(50)]
        [Column(TypeName = "char")]
        public string anul_nomdocstr { get { return _anul_nomdocstr; } set { _anul_nomdocstr = value; OnPropertyChanged(nameof(anul_nomdocstr)); } }

        private string _anul_vidana;
        [StringLength(255)]
        public string anul_vidana { get { return _anul_vidana; } set { _anul_vidana = value; OnPropertyChanged(nameof(anul_vidana)); } }

        private string _keyso;
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string keyso { get { return _keyso; } set { _keyso = value; OnPropertyChanged(nameof(keyso)); } }

        private short? _kodkat;
        public short? kodkat { get { return _kodkat; } set { _kodkat = value; OnPropertyChanged(nameof(kodkat)); } }

        private short? _vidpp;
        public short? vidpp { get { return _vidpp; } set { _vidpp = value; OnPropertyChanged(nameof(vidpp)); } }

        private short? _result;
        public short? result { get { return _result; } set { _result = value; OnPropertyChanged(nameof(result)); } }

        private Guid? _osn_uidoc;
        public Guid? osn_uidoc { get { return _osn_uidoc; } set { _osn_uidoc = value; OnPropertyChanged(nameof(osn_uidoc)); } }

        private bool? _chodservice1;
        public bool? chodservice1 { get { return _chodservice1; } set { _chodservice1 = value; OnPropertyChanged(nameof(chodservice1)); } }

        private bool? _chodservice2;
        public bool? chodservice2 { get { return _chodservice2; } set { _chodservice2 = value; OnPropertyChanged(nameof(chodservice2)); } }

        private bool? _chodservice3;
        public bool? chodservice3 { get { return _chodservice3; } set { _chodservice3 = value; OnPropertyChanged(nameof(chodservice3)); } }

        private bool? _chodservice4;
        public bool? chodservice4 { get { return _chodservice4; } set { _chodservice4 = value; OnPropertyChanged(nameof(chodservice4)); } }

        private bool? _chodservice5;
        public bool? chodservice5 { get { return _chodservice5; } set { _chodservice5 = value; OnPropertyChanged(nameof(chodservice5)); } }

        private bool? _chodservice6;
        public bool? chodservice6 { get { return _chodservice6; } set { _chodservice6 = value; OnPropertyChanged(nameof(chodservice6)); } }

        private bool? _chodservice7;
        public bool? chodservice7 { get { return _chodservice7; } set { _chodservice7 = value; OnPropertyChanged(nameof(chodservice7)); } }

        private bool? _chodservice8;
        public bool? chodservice8 { get { return _chodservice8; } set { _chodservice8 = value; OnPropertyChanged(nameof(chodservice8)); } }

        private bool? _chddservice1;
        public bool? chddservice1 { get { return _chddservice1; } set { _chddservice1 = value; OnPropertyChanged(nameof(chddservice1)); } }

        private bool? _chddservice2;
        public bool? chddservice2 { get { return _chddservice2; } set { _chddservice2 = value; OnPropertyChanged(nameof(chddservice2)); } }

        private bool? _chddservice3;
        public bool? chddservice3 { get { return _chddservice3; } set { _chddservice3 = value; OnPropertyChanged(nameof(chddservice3)); } }

        private bool? _chddservice4;
        public bool? chddservice4 { get { return _chddservice4; } set { _chddservice4 = value; OnPropertyChanged(nameof(chddservice4)); } }

        private bool? _chddservice5;
        public bool? chddservice5 { get { return _chddservice5; } set { _chddservice5 = value; OnPropertyChanged(nameof(chddservice5)); } }

        private bool? _chddservice6;
        public bool? chddservice6 { get { return _chddservice6; } set { _chddservice6 = value; OnPropertyChanged(nameof(chddservice6)); } }

        private bool? _chddservice7;
        public bool? chddservice7 { get { return _chddservice7; } set { _chddservice7 = value; OnPropertyChanged(nameof(chddservice7)); } }

        private bool? _chddservice8;
        public bool? chddservice8 { get { return _chddservice8; } set { _chddservice8 = value; OnPropertyChanged(nameof(chddservice8)); } }

        private string _blanknumber;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string blanknumber { get { return _blanknumber; } set { _blanknumber = value; OnPropertyChanged(nameof(blanknumber)); } }

        private short? _reason;
        public short? reason { get { return _reason; } set { _reason = value; OnPropertyChanged(nameof(reason)); } }

        private Guid _ParentUid;
        /// <summary>
        /// Владелец документа (см. AddrDocPrimParentTypes)
        /// </summary>
        public Guid ParentUid { get { return _ParentUid; } set { _ParentUid = value; OnPropertyChanged(nameof(ParentUid)); } }

        private byte _ParentType;
        /// <summary>
        /// Тип владельца документа (AddrDocPrimParentTypes)
        /// </summary>
        public byte ParentType { get { return _ParentType; } set { _ParentType = value; OnPropertyChanged(nameof(ParentType)); } }

        private string _City;
        [StringLength(50)]
        public string City { get { return _City; } set { _City = value; OnPropertyChanged(nameof(City)); } }

        private short? _BookingStatus;
        public short? BookingStatus { get { return _BookingStatus; } set { _BookingStatus = value; OnPropertyChanged(nameof(BookingStatus)); } }

        private string _prim;
        [StringLength(200)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private string _StatusPp;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string StatusPp { get { return _StatusPp; } set { _StatusPp = value; OnPropertyChanged(nameof(StatusPp)); } }

        private string _LoginStatus;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string LoginStatus { get { return _LoginStatus; } set { _LoginStatus = value; OnPropertyChanged(nameof(LoginStatus)); } }

        private DateTime? _DateAdd;
        public DateTime? DateAdd { get { return _DateAdd; } set { _DateAdd = value; OnPropertyChanged(nameof(DateAdd)); } }

        private DateTime? _DateEdit;
        public DateTime? DateEdit { get { return _DateEdit; } set { _DateEdit = value; OnPropertyChanged(nameof(DateEdit)); } }

        private short? _ProgType;
        public short? ProgType { get { return _ProgType; } set { _ProgType = value; OnPropertyChanged(nameof(ProgType)); } }

        private Guid? _UidNou;
        public Guid? UidNou { get { return _UidNou; } set { _UidNou = value; OnPropertyChanged(nameof(UidNou)); } }

        private short? _MedForma;
        public short? MedForma { get { return _MedForma; } set { _MedForma = value; OnPropertyChanged(nameof(MedForma)); } }

        private bool _IsUvedomPp;
        public bool IsUvedomPp { get { return _IsUvedomPp; } set { _IsUvedomPp = value; OnPropertyChanged(nameof(IsUvedomPp)); } }

        private string _LicNumErul;
        [StringLength(50)]
        public string LicNumErul { get { return _LicNumErul; } set { _LicNumErul = value; OnPropertyChanged(nameof(LicNumErul)); } }

        private string _FioAddEdit;
        /// <summary>
        /// ФИО сотрудника, создавшего/последним редактировавшего документ
        /// </summary>
        [StringLength(50)]
        public string FioAddEdit { get { return _FioAddEdit; } set { _FioAddEdit = value; OnPropertyChanged(nameof(FioAddEdit)); } }

        private string _FioStatus;
        /// <summary>
        /// ФИО сотрудника, последним установившего статус документа
        /// </summary>
        [StringLength(50)]
        public string FioStatus { get { return _FioStatus; } set { _FioStatus = value; OnPropertyChanged(nameof(FioStatus)); } }

        private DateTime? _DateDocFrom;
        /// <summary>
        /// Фильтр: дата документа с
        /// </summary>
        [NotMapped]
        public DateTime? DateDocFrom { get { return _DateDocFrom; } set { _DateDocFrom = value; OnPropertyChanged(nameof(DateDocFrom)); } }

        private DateTime? _DateDocTo;
        /// <summary>
        /// Фильтр: дата документа по
        /// </summary>
        [NotMapped]
        public DateTime? DateDocTo { get { return _DateDocTo; } set { _DateDocTo = value; OnPropertyChanged(nameof(DateDocTo)); } }

        private mgo_dk _DkDocumentsPrikaz;
        /// <summary>
        /// Сотрудник, указанный в приказе (при создании документов по матчасти)
        /// </summary>
        [NotMapped]
        public mgo_dk DkDocumentsPrikaz { get { return _DkDocumentsPrikaz; } set { _DkDocumentsPrikaz = value; OnPropertyChanged(nameof(DkDocumentsPrikaz)); } }

        private mgo_kli _DocClient;
        /// <summary>
        /// Сотрудник - владелец документа (для списка документов)
        /// </summary>
        [NotMapped]
        public mgo_kli DocClient { get { return _DocClient; } set { _DocClient = value; OnPropertyChanged(nameof(DocClient)); } }

        private int _KliCountProt;
        /// <summary>
        /// Количество результатов в протоколе
        /// </summary>
        [NotMapped]
        public int KliCountProt { get { return _KliCountProt; } set { _KliCountProt = value; OnPropertyChanged(nameof(KliCountProt)); } }

        private int _KliCountProtNoProcessed;
        /// <summary>
        /// Количество результатов в протоколе, по которым документы не созданы
        /// </summary>
        [NotMapped]
        public int KliCountProtNoProcessed { get { return _KliCountProtNoProcessed; } set { _KliCountProtNoProcessed = value; OnPropertyChanged(nameof(KliCountProtNoProcessed)); } }

        public virtual ICollection<mgo_results> mgo_results { get; set; }

        public virtual ICollection<mgo_docrekv> mgo_docrekv { get; set; }

        public virtual mgo_po mgo_po { get; set; }

        public virtual ICollection<mgo_dd> mgo_dd { get; set; }

        public virtual ICollection<mgo_dg> mgo_dg { get; set; }

        public virtual ICollection<mgo_dh> mgo_dh { get; set; }

        public virtual ICollection<mgo_dk> mgo_dk { get; set; }

        private static string DateStr(DateTime? date)
        {
            return date.GetValueOrDefault().ToShortDateString();
        }

        private static string SeriaNomer(string ser, string nom)
        {
            return String.IsNullOrWhiteSpace(ser) ? "№ " + (nom ?? "").Trim() : ser.Trim() + " № " + (nom ?? "").Trim();
        }

        /// <summary>
        /// Серия № номер
        /// </summary>
        public string GetPassportSN()
        {
            return SeriaNomer(seria, nomdocstr);
        }

        /// <summary>
        /// Серия № номер от дата
        /// </summary>
        public string GetDocSND()
        {
            return SeriaNomer(seria, nomdocstr) + " от " + DateStr(datedoc);
        }

        /// <summary>
        /// Серия № номер от дата начала действия
        /// </summary>
        public string GetDocSNDateOt()
        {
            return SeriaNomer(seria, nomdocstr) + " от " + DateStr(dateot);
        }

        /// <summary>
        /// Серия № номер от дата, выдан
        /// </summary>
        public string GetDocSNDV()
        {
            return GetDocSND() + (String.IsNullOrWhiteSpace(vidana) ? "" : ", выдан " + vidana.Trim());
        }

        /// <summary>
        /// Серия № номер от дата, срок действия
        /// </summary>
        public string GetDocSNDS()
        {
            return GetDocSND() + (datedo.HasValue ? " до " + DateStr(datedo) : "");
        }

        /// <summary>
        /// Серия № номер от дата, срок действия, выдано
        /// </summary>
        public string GetDocSNDSVno()
        {
            return GetDocSNDS() + (String.IsNullOrWhiteSpace(vidana) ? "" : ", выдано " + vidana.Trim());
        }

        /// <summary>
        /// Серия № номер от дата, срок действия, выдана
        /// </summary>
        public string GetDocSNDSVna()
        {
            return GetDocSNDS() + (String.IsNullOrWhiteSpace(vidana) ? "" : ", выдана " + vidana.Trim());
        }

        /// <summary>
        /// Паспорт: серия № номер, выдан дата
        /// </summary>
        public string GetPassportSND()
        {
            return SeriaNomer(seria, nomdocstr) + ", выдан " + DateStr(datedoc);
        }

        /// <summary>
        /// Паспорт: серия № номер, выдан дата кем
        /// </summary>
        public string GetPassportSNDV()
        {
            return GetPassportSND() + (String.IsNullOrWhiteSpace(vidana) ? "" : " " + vidana.Trim());
        }

        /// <summary>
        /// Паспорт: серия № номер, выдан дата кем, код подразделения
        /// </summary>
        public string GetPassportSNDVC()
        {
            return GetPassportSNDV() + (String.IsNullOrWhiteSpace(vidana_code) ? "" : ", код подразделения " + vidana_code.Trim());
        }

        /// <summary>
        /// Документ-основание: номер от дата
        /// </summary>
        public string GetOsnDocND()
        {
            return (osn_nomdocstr ?? "").Trim() + " от " + DateStr(osn_datedoc);
        }

        /// <summary>
        /// Аннулирующий документ: номер от дата
        /// </summary>
        public string GetAnulDocND()
        {
            return (anul_nomdocstr ?? "").Trim() + " от " + DateStr(anul_datedoc);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
