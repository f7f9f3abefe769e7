using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Охраняемые объекты «Иное» (СИЗ)
    ///</summary>
    [Table("mgo_ohrobj_other")]
    public class mgo_ohrobj_other : INotifyPropertyChanged
    {
        private Guid _UidOhrobj;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidOhrobj { get { return _UidOhrobj; } set { _UidOhrobj = value; OnPropertyChanged(nameof(UidOhrobj)); } }

        private Guid _UidUvd;
        public Guid UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private string _nameobj;
        [StringLength(255)]
        public string nameobj { get { return _nameobj; } set { _nameobj = value; OnPropertyChanged(nameof(nameobj)); } }

        private string _rejim;
        [Column(TypeName = "char")]
        [StringLength(200)]
        public string rejim { get { return _rejim; } set { _rejim = value; OnPropertyChanged(nameof(rejim)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private string _pr_finans;
        [Column(TypeName = "char")]
        [StringLength(1)]
        public string pr_finans { get { return _pr_finans; } set { _pr_finans = value; OnPropertyChanged(nameof(pr_finans)); } }

        private string _pr_move_or;
        [Column(TypeName = "char")]
        [StringLength(1)]
        public string pr_move_or { get { return _pr_move_or; } set { _pr_move_or = value; OnPropertyChanged(nameof(pr_move_or)); } }

        private bool? _pr_knopka;
        public bool? pr_knopka { get { return _pr_knopka; } set { _pr_knopka = value; OnPropertyChanged(nameof(pr_knopka)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private string _stop_cd;
        [Column(TypeName = "char")]
        [StringLength(200)]
        public string stop_cd { get { return _stop_cd; } set { _stop_cd = value; OnPropertyChanged(nameof(stop_cd)); } }

        private int _kolpost24;
        public int kolpost24 { get { return _kolpost24; } set { _kolpost24 = value; OnPropertyChanged(nameof(kolpost24)); } }

        private int _kolpostd;
        public int kolpostd { get { return _kolpostd; } set { _kolpostd = value; OnPropertyChanged(nameof(kolpostd)); } }

        private int _kolpostn;
        public int kolpostn { get { return _kolpostn; } set { _kolpostn = value; OnPropertyChanged(nameof(kolpostn)); } }

        private int _guard_day;
        public int guard_day { get { return _guard_day; } set { _guard_day = value; OnPropertyChanged(nameof(guard_day)); } }

        private int _guard_night;
        public int guard_night { get { return _guard_night; } set { _guard_night = value; OnPropertyChanged(nameof(guard_night)); } }

        private int _guard_sunday;
        public int guard_sunday { get { return _guard_sunday; } set { _guard_sunday = value; OnPropertyChanged(nameof(guard_sunday)); } }

        private string _oruzh;
        [Column(TypeName = "char")]
        [StringLength(1)]
        public string oruzh { get { return _oruzh; } set { _oruzh = value; OnPropertyChanged(nameof(oruzh)); } }

        private bool? _proruzh;
        public bool? proruzh { get { return _proruzh; } set { _proruzh = value; OnPropertyChanged(nameof(proruzh)); } }

        private string _na_cd_tip_oh;
        [Column(TypeName = "char")]
        [StringLength(40)]
        public string na_cd_tip_oh { get { return _na_cd_tip_oh; } set { _na_cd_tip_oh = value; OnPropertyChanged(nameof(na_cd_tip_oh)); } }

        private short? _pr_size;
        public short? pr_size { get { return _pr_size; } set { _pr_size = value; OnPropertyChanged(nameof(pr_size)); } }

        private short? _pr_use;
        public short? pr_use { get { return _pr_use; } set { _pr_use = value; OnPropertyChanged(nameof(pr_use)); } }

        private short? _pr_vajnoct;
        public short? pr_vajnoct { get { return _pr_vajnoct; } set { _pr_vajnoct = value; OnPropertyChanged(nameof(pr_vajnoct)); } }

        private short? _pr_opasn;
        public short? pr_opasn { get { return _pr_opasn; } set { _pr_opasn = value; OnPropertyChanged(nameof(pr_opasn)); } }

        private bool? _pr_pultohr;
        public bool? pr_pultohr { get { return _pr_pultohr; } set { _pr_pultohr = value; OnPropertyChanged(nameof(pr_pultohr)); } }

        private bool? _pr_video;
        public bool? pr_video { get { return _pr_video; } set { _pr_video = value; OnPropertyChanged(nameof(pr_video)); } }

        private bool _downloaded;
        public bool downloaded { get { return _downloaded; } set { _downloaded = value; OnPropertyChanged(nameof(downloaded)); } }

        private long? _ObjNumber;
        public long? ObjNumber { get { return _ObjNumber; } set { _ObjNumber = value; OnPropertyChanged(nameof(ObjNumber)); } }

        private bool _JobInstruction;
        public bool JobInstruction { get { return _JobInstruction; } set { _JobInstruction = value; OnPropertyChanged(nameof(JobInstruction)); } }

        private Guid? _UidKli;
        public Guid? UidKli { get { return _UidKli; } set { _UidKli = value; OnPropertyChanged(nameof(UidKli)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private string _NumZay;
        [Column(TypeName = "char")]
        [StringLength(10)]
        public string NumZay { get { return _NumZay; } set { _NumZay = value; OnPropertyChanged(nameof(NumZay)); } }

        private string _NumVhod;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string NumVhod { get { return _NumVhod; } set { _NumVhod = value; OnPropertyChanged(nameof(NumVhod)); } }

        private bool _PrShlem;
        public bool PrShlem { get { return _PrShlem; } set { _PrShlem = value; OnPropertyChanged(nameof(PrShlem)); } }

        private bool _PrJilet;
        public bool PrJilet { get { return _PrJilet; } set { _PrJilet = value; OnPropertyChanged(nameof(PrJilet)); } }

        private bool _PrNaruch;
        public bool PrNaruch { get { return _PrNaruch; } set { _PrNaruch = value; OnPropertyChanged(nameof(PrNaruch)); } }

        private bool _PrPalka;
        public bool PrPalka { get { return _PrPalka; } set { _PrPalka = value; OnPropertyChanged(nameof(PrPalka)); } }

        private string _prim;
        [StringLength(200)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private string _inspector;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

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

        private string _AdresObj;
        [StringLength(255)]
        public string AdresObj { get { return _AdresObj; } set { _AdresObj = value; OnPropertyChanged(nameof(AdresObj)); } }

        private string _Dogovor;
        [StringLength(100)]
        public string Dogovor { get { return _Dogovor; } set { _Dogovor = value; OnPropertyChanged(nameof(Dogovor)); } }

        private string _Customer;
        [StringLength(255)]
        public string Customer { get { return _Customer; } set { _Customer = value; OnPropertyChanged(nameof(Customer)); } }

        private string _Starshiy;
        [StringLength(100)]
        public string Starshiy { get { return _Starshiy; } set { _Starshiy = value; OnPropertyChanged(nameof(Starshiy)); } }

        private string _UlName;
        [StringLength(255)]
        public string UlName { get { return _UlName; } set { _UlName = value; OnPropertyChanged(nameof(UlName)); } }

        private string _UlLic;
        [StringLength(255)]
        public string UlLic { get { return _UlLic; } set { _UlLic = value; OnPropertyChanged(nameof(UlLic)); } }

        private string _UlOlrr;
        [StringLength(255)]
        public string UlOlrr { get { return _UlOlrr; } set { _UlOlrr = value; OnPropertyChanged(nameof(UlOlrr)); } }

        private string _UlAdresUr;
        [StringLength(255)]
        public string UlAdresUr { get { return _UlAdresUr; } set { _UlAdresUr = value; OnPropertyChanged(nameof(UlAdresUr)); } }

        private string _UlAdresFakt;
        [StringLength(255)]
        public string UlAdresFakt { get { return _UlAdresFakt; } set { _UlAdresFakt = value; OnPropertyChanged(nameof(UlAdresFakt)); } }

        private string _UlContactInfo;
        [StringLength(100)]
        public string UlContactInfo { get { return _UlContactInfo; } set { _UlContactInfo = value; OnPropertyChanged(nameof(UlContactInfo)); } }

        private string _UlRuk;
        [StringLength(100)]
        public string UlRuk { get { return _UlRuk; } set { _UlRuk = value; OnPropertyChanged(nameof(UlRuk)); } }

        private string _UlRxi;
        [StringLength(255)]
        public string UlRxi { get { return _UlRxi; } set { _UlRxi = value; OnPropertyChanged(nameof(UlRxi)); } }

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

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
