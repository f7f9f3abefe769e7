using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Оружие КХО
    ///</summary>
    [Table("mgo_kxo_or")]
    public class mgo_kxo_or : INotifyPropertyChanged
    {
        private Guid _UidKxoor;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidKxoor { get { return _UidKxoor; } set { _UidKxoor = value; OnPropertyChanged(nameof(UidKxoor)); } }

        private Guid _UidKxo;
        public Guid UidKxo { get { return _UidKxo; } set { _UidKxo = value; OnPropertyChanged(nameof(UidKxo)); } }

        private int? _code_gun;
        public int? code_gun { get { return _code_gun; } set { _code_gun = value; OnPropertyChanged(nameof(code_gun)); } }

        private string _orname;
        [StringLength(255)]
        public string orname { get { return _orname; } set { _orname = value; OnPropertyChanged(nameof(orname)); } }

        private string _p_use;
        [StringLength(100)]
        public string p_use { get { return _p_use; } set { _p_use = value; OnPropertyChanged(nameof(p_use)); } }

        private string _p_maker;
        [StringLength(100)]
        public string p_maker { get { return _p_maker; } set { _p_maker = value; OnPropertyChanged(nameof(p_maker)); } }

        private string _p_uchet;
        [StringLength(100)]
        public string p_uchet { get { return _p_uchet; } set { _p_uchet = value; OnPropertyChanged(nameof(p_uchet)); } }

        private string _orseria;
        [StringLength(50)]
        public string orseria { get { return _orseria; } set { _orseria = value; OnPropertyChanged(nameof(orseria)); } }

        private string _ornomer;
        [StringLength(50)]
        public string ornomer { get { return _ornomer; } set { _ornomer = value; OnPropertyChanged(nameof(ornomer)); } }

        private string _gw_orug;
        [StringLength(100)]
        public string gw_orug { get { return _gw_orug; } set { _gw_orug = value; OnPropertyChanged(nameof(gw_orug)); } }

        private DateTime? _licdate;
        [Column(TypeName = "date")]
        public DateTime? licdate { get { return _licdate; } set { _licdate = value; OnPropertyChanged(nameof(licdate)); } }

        private string _licnom;
        [StringLength(50)]
        public string licnom { get { return _licnom; } set { _licnom = value; OnPropertyChanged(nameof(licnom)); } }

        private short? _osn_tipdoc;
        public short? osn_tipdoc { get { return _osn_tipdoc; } set { _osn_tipdoc = value; OnPropertyChanged(nameof(osn_tipdoc)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private short? _sostor;
        public short? sostor { get { return _sostor; } set { _sostor = value; OnPropertyChanged(nameof(sostor)); } }

        private int? _kolp;
        public int? kolp { get { return _kolp; } set { _kolp = value; OnPropertyChanged(nameof(kolp)); } }

        private DateTime? _datekontr;
        [Column(TypeName = "date")]
        public DateTime? datekontr { get { return _datekontr; } set { _datekontr = value; OnPropertyChanged(nameof(datekontr)); } }

        private string _aktkontr;
        [StringLength(100)]
        public string aktkontr { get { return _aktkontr; } set { _aktkontr = value; OnPropertyChanged(nameof(aktkontr)); } }

        private bool? _pr_arenda;
        public bool? pr_arenda { get { return _pr_arenda; } set { _pr_arenda = value; OnPropertyChanged(nameof(pr_arenda)); } }

        private Guid? _uidoc;
        public Guid? uidoc { get { return _uidoc; } set { _uidoc = value; OnPropertyChanged(nameof(uidoc)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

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

        private mgo_gun_code _GunCode;
        /// <summary>
        /// Код оружия (для списка оружия)
        /// </summary>
        [NotMapped]
        public mgo_gun_code GunCode { get { return _GunCode; } set { _GunCode = value; OnPropertyChanged(nameof(GunCode)); } }

        private string _UlRuk;
        /// <summary>
        /// Руководитель организации (для списка оружия)
        /// </summary>
        [NotMapped]
        public string UlRuk { get { return _UlRuk; } set { _UlRuk = value; OnPropertyChanged(nameof(UlRuk)); } }

        private string _UlAdres;
        /// <summary>
        /// Адрес и телефон организации (для списка оружия)
        /// </summary>
        [NotMapped]
        public string UlAdres { get { return _UlAdres; } set { _UlAdres = value; OnPropertyChanged(nameof(UlAdres)); } }

        public virtual mgo_kxo mgo_kxo { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
