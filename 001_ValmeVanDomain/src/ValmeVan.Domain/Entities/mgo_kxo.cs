using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Комнаты хранения оружия (КХО)
    ///</summary>
    [Table("mgo_kxo")]
    public class mgo_kxo : INotifyPropertyChanged
    {
        private Guid _UidKxo;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidKxo { get { return _UidKxo; } set { _UidKxo = value; OnPropertyChanged(nameof(UidKxo)); } }

        private Guid _UidUl;
        public Guid UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private string _kxo_name;
        [StringLength(255)]
        public string kxo_name { get { return _kxo_name; } set { _kxo_name = value; OnPropertyChanged(nameof(kxo_name)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private short _pr_kxo;
        public short pr_kxo { get { return _pr_kxo; } set { _pr_kxo = value; OnPropertyChanged(nameof(pr_kxo)); } }

        private Guid? _UidKli;
        public Guid? UidKli { get { return _UidKli; } set { _UidKli = value; OnPropertyChanged(nameof(UidKli)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private bool _PrNoBase;
        public bool PrNoBase { get { return _PrNoBase; } set { _PrNoBase = value; OnPropertyChanged(nameof(PrNoBase)); } }

        private bool _PrSafety;
        public bool PrSafety { get { return _PrSafety; } set { _PrSafety = value; OnPropertyChanged(nameof(PrSafety)); } }

        private DateTime? _PrSafetyDate;
        [Column(TypeName = "date")]
        public DateTime? PrSafetyDate { get { return _PrSafetyDate; } set { _PrSafetyDate = value; OnPropertyChanged(nameof(PrSafetyDate)); } }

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

        private string _KodRegion;
        [Column(TypeName = "char")]
        [StringLength(5)]
        public string KodRegion { get { return _KodRegion; } set { _KodRegion = value; OnPropertyChanged(nameof(KodRegion)); } }

        private Guid? _UidUvd;
        public Guid? UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private string _FioInspectorKxo;
        [StringLength(50)]
        public string FioInspectorKxo { get { return _FioInspectorKxo; } set { _FioInspectorKxo = value; OnPropertyChanged(nameof(FioInspectorKxo)); } }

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

        private string _inspectorKxo;
        [Column(TypeName = "char")]
        [StringLength(20)]
        public string inspectorKxo { get { return _inspectorKxo; } set { _inspectorKxo = value; OnPropertyChanged(nameof(inspectorKxo)); } }

        private int? _OrCountAct;
        public int? OrCountAct { get { return _OrCountAct; } set { _OrCountAct = value; OnPropertyChanged(nameof(OrCountAct)); } }

        private int? _OrCountArc;
        public int? OrCountArc { get { return _OrCountArc; } set { _OrCountArc = value; OnPropertyChanged(nameof(OrCountArc)); } }

        private int? _PatronCountAct;
        public int? PatronCountAct { get { return _PatronCountAct; } set { _PatronCountAct = value; OnPropertyChanged(nameof(PatronCountAct)); } }

        private int? _PatronCountArc;
        public int? PatronCountArc { get { return _PatronCountArc; } set { _PatronCountArc = value; OnPropertyChanged(nameof(PatronCountArc)); } }

        public virtual mgo_ul mgo_ul { get; set; }

        /// <summary>
        /// Ответственный за хранение (заполняется в списке КХО, в БД не хранится)
        /// </summary>
        [NotMapped]
        public mgo_kli OtvHran { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
