using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Юридические лица (организации)
    ///</summary>
    [Table("mgo_ul")]
    public class mgo_ul : INotifyPropertyChanged
    {
        private Guid _UidUl;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private Guid _UidUvd;
        public Guid UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private string _namefull;
        [StringLength(500)]
        public string namefull { get { return _namefull; } set { _namefull = value; OnPropertyChanged(nameof(namefull)); } }

        private string _namekrat;
        [StringLength(255)]
        public string namekrat { get { return _namekrat; } set { _namekrat = value; OnPropertyChanged(nameof(namekrat)); } }

        private string _namefirm;
        [StringLength(255)]
        public string namefirm { get { return _namefirm; } set { _namefirm = value; OnPropertyChanged(nameof(namefirm)); } }

        private short? _tiporg;
        public short? tiporg { get { return _tiporg; } set { _tiporg = value; OnPropertyChanged(nameof(tiporg)); } }

        private string _regwork;
        [StringLength(255)]
        public string regwork { get { return _regwork; } set { _regwork = value; OnPropertyChanged(nameof(regwork)); } }

        private string _inn;
        [Column(TypeName = "char")]
        [StringLength(12)]
        public string inn { get { return _inn; } set { _inn = value; OnPropertyChanged(nameof(inn)); } }

        private string _ogrn;
        [Column(TypeName = "char")]
        [StringLength(15)]
        public string ogrn { get { return _ogrn; } set { _ogrn = value; OnPropertyChanged(nameof(ogrn)); } }

        private DateTime? _ogrn_date;
        [Column(TypeName = "date")]
        public DateTime? ogrn_date { get { return _ogrn_date; } set { _ogrn_date = value; OnPropertyChanged(nameof(ogrn_date)); } }

        private string _okpo;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string okpo { get { return _okpo; } set { _okpo = value; OnPropertyChanged(nameof(okpo)); } }

        private string _kpp;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string kpp { get { return _kpp; } set { _kpp = value; OnPropertyChanged(nameof(kpp)); } }

        private short? _imns;
        public short? imns { get { return _imns; } set { _imns = value; OnPropertyChanged(nameof(imns)); } }

        private string _inspector;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private string _delo_num;
        [Column(TypeName = "char")]
        [StringLength(30)]
        public string delo_num { get { return _delo_num; } set { _delo_num = value; OnPropertyChanged(nameof(delo_num)); } }

        private DateTime? _delo_date;
        [Column(TypeName = "date")]
        public DateTime? delo_date { get { return _delo_date; } set { _delo_date = value; OnPropertyChanged(nameof(delo_date)); } }

        private string _pr_normap;
        [Column(TypeName = "char")]
        [StringLength(1)]
        public string pr_normap { get { return _pr_normap; } set { _pr_normap = value; OnPropertyChanged(nameof(pr_normap)); } }

        private bool? _proruzh;
        public bool? proruzh { get { return _proruzh; } set { _proruzh = value; OnPropertyChanged(nameof(proruzh)); } }

        private bool? _pr_pultohr;
        public bool? pr_pultohr { get { return _pr_pultohr; } set { _pr_pultohr = value; OnPropertyChanged(nameof(pr_pultohr)); } }

        private bool? _pr_oop;
        public bool? pr_oop { get { return _pr_oop; } set { _pr_oop = value; OnPropertyChanged(nameof(pr_oop)); } }

        private bool? _pr_disl;
        public bool? pr_disl { get { return _pr_disl; } set { _pr_disl = value; OnPropertyChanged(nameof(pr_disl)); } }

        private string _lickey;
        [StringLength(1073741823)]
        public string lickey { get { return _lickey; } set { _lickey = value; OnPropertyChanged(nameof(lickey)); } }

        private string _prim;
        [Column(TypeName = "char")]
        [StringLength(200)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private Guid? _NachUidKli;
        public Guid? NachUidKli { get { return _NachUidKli; } set { _NachUidKli = value; OnPropertyChanged(nameof(NachUidKli)); } }

        private Guid? _VoorUidKli;
        public Guid? VoorUidKli { get { return _VoorUidKli; } set { _VoorUidKli = value; OnPropertyChanged(nameof(VoorUidKli)); } }

        private Guid? _UidUvdlicens;
        public Guid? UidUvdlicens { get { return _UidUvdlicens; } set { _UidUvdlicens = value; OnPropertyChanged(nameof(UidUvdlicens)); } }

        private bool? _pr_lic;
        public bool? pr_lic { get { return _pr_lic; } set { _pr_lic = value; OnPropertyChanged(nameof(pr_lic)); } }

        private bool? _pr_rxi;
        public bool? pr_rxi { get { return _pr_rxi; } set { _pr_rxi = value; OnPropertyChanged(nameof(pr_rxi)); } }

        private string _LicDeloInBellator;
        [Column(TypeName = "char")]
        [StringLength(100)]
        public string LicDeloInBellator { get { return _LicDeloInBellator; } set { _LicDeloInBellator = value; OnPropertyChanged(nameof(LicDeloInBellator)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private bool _PrGbr;
        public bool PrGbr { get { return _PrGbr; } set { _PrGbr = value; OnPropertyChanged(nameof(PrGbr)); } }

        private bool _PrSpecSr;
        public bool PrSpecSr { get { return _PrSpecSr; } set { _PrSpecSr = value; OnPropertyChanged(nameof(PrSpecSr)); } }

        private bool _PrNoBaseKxo;
        public bool PrNoBaseKxo { get { return _PrNoBaseKxo; } set { _PrNoBaseKxo = value; OnPropertyChanged(nameof(PrNoBaseKxo)); } }

        private string _LoginEdit;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string LoginEdit { get { return _LoginEdit; } set { _LoginEdit = value; OnPropertyChanged(nameof(LoginEdit)); } }

        private DateTime? _prov_dt;
        [Column(TypeName = "date")]
        public DateTime? prov_dt { get { return _prov_dt; } set { _prov_dt = value; OnPropertyChanged(nameof(prov_dt)); } }

        private DateTime? _PkrDateSrok;
        [Column(TypeName = "date")]
        public DateTime? PkrDateSrok { get { return _PkrDateSrok; } set { _PkrDateSrok = value; OnPropertyChanged(nameof(PkrDateSrok)); } }

        private string _LicNum;
        [Column(TypeName = "char")]
        [StringLength(30)]
        public string LicNum { get { return _LicNum; } set { _LicNum = value; OnPropertyChanged(nameof(LicNum)); } }

        private string _LicNumErul;
        [StringLength(50)]
        public string LicNumErul { get { return _LicNumErul; } set { _LicNumErul = value; OnPropertyChanged(nameof(LicNumErul)); } }

        private string _FioInspectorUl;
        [StringLength(50)]
        public string FioInspectorUl { get { return _FioInspectorUl; } set { _FioInspectorUl = value; OnPropertyChanged(nameof(FioInspectorUl)); } }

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

        private string _FioDownload;
        [StringLength(50)]
        public string FioDownload { get { return _FioDownload; } set { _FioDownload = value; OnPropertyChanged(nameof(FioDownload)); } }

        private DateTime? _AnotherDbUploadDateTime;
        public DateTime? AnotherDbUploadDateTime { get { return _AnotherDbUploadDateTime; } set { _AnotherDbUploadDateTime = value; OnPropertyChanged(nameof(AnotherDbUploadDateTime)); } }

        private bool _IsSynced;
        public bool IsSynced { get { return _IsSynced; } set { _IsSynced = value; OnPropertyChanged(nameof(IsSynced)); } }

        private int _ChopNum;
        public int ChopNum { get { return _ChopNum; } set { _ChopNum = value; OnPropertyChanged(nameof(ChopNum)); } }

        private string _LoginStatus;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string LoginStatus { get { return _LoginStatus; } set { _LoginStatus = value; OnPropertyChanged(nameof(LoginStatus)); } }

        private DateTime? _DateAdd;
        public DateTime? DateAdd { get { return _DateAdd; } set { _DateAdd = value; OnPropertyChanged(nameof(DateAdd)); } }

        private DateTime? _DateEdit;
        public DateTime? DateEdit { get { return _DateEdit; } set { _DateEdit = value; OnPropertyChanged(nameof(DateEdit)); } }

        private short? _ProgType;
        public short? ProgType { get { return _ProgType; } set { _ProgType = value; OnPropertyChanged(nameof(ProgType)); } }

        private DateTime? _LicDateSrok;
        [Column(TypeName = "date")]
        public DateTime? LicDateSrok { get { return _LicDateSrok; } set { _LicDateSrok = value; OnPropertyChanged(nameof(LicDateSrok)); } }

        private DateTime? _RxiDateSrok;
        [Column(TypeName = "date")]
        public DateTime? RxiDateSrok { get { return _RxiDateSrok; } set { _RxiDateSrok = value; OnPropertyChanged(nameof(RxiDateSrok)); } }

        private bool _IsUchFl;
        public bool IsUchFl { get { return _IsUchFl; } set { _IsUchFl = value; OnPropertyChanged(nameof(IsUchFl)); } }

        private bool _IsUchUl;
        public bool IsUchUl { get { return _IsUchUl; } set { _IsUchUl = value; OnPropertyChanged(nameof(IsUchUl)); } }

        private bool _IsRukPk;
        public bool IsRukPk { get { return _IsRukPk; } set { _IsRukPk = value; OnPropertyChanged(nameof(IsRukPk)); } }

        private DateTime? _DateDownload;
        public DateTime? DateDownload { get { return _DateDownload; } set { _DateDownload = value; OnPropertyChanged(nameof(DateDownload)); } }

        private string _LoginDownload;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string LoginDownload { get { return _LoginDownload; } set { _LoginDownload = value; OnPropertyChanged(nameof(LoginDownload)); } }

        private string _OkrugRegionKxo;
        [StringLength(255)]
        public string OkrugRegionKxo { get { return _OkrugRegionKxo; } set { _OkrugRegionKxo = value; OnPropertyChanged(nameof(OkrugRegionKxo)); } }

        private string _KodRegion;
        [Column(TypeName = "char")]
        [StringLength(5)]
        public string KodRegion { get { return _KodRegion; } set { _KodRegion = value; OnPropertyChanged(nameof(KodRegion)); } }

        public virtual mgo_uvd mgo_uvd { get; set; }

        /// <summary>
        /// Краткое наименование, а если его нет - полное
        /// </summary>
        public string NameKratOrFull
        {
            get { return string.IsNullOrWhiteSpace(namekrat) ? namefull : namekrat; }
        }

        /// <summary>
        /// Типы организаций (tiporg)
        /// </summary>
        public enum OrganTypesEnum
        {
            /// <summary>
            /// Частная охранная организация
            /// </summary>
            BackBone = 107
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
