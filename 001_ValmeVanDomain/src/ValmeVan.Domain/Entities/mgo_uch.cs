using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Учредители юридического лица
    ///</summary>
    [Table("mgo_uch")]
    public class mgo_uch : INotifyPropertyChanged
    {
        private Guid _UidUch;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidUch { get { return _UidUch; } set { _UidUch = value; OnPropertyChanged(nameof(UidUch)); } }

        private Guid _UidUl;
        public Guid UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private string _ur_status;
        [Column(TypeName = "char")]
        [StringLength(1)]
        public string ur_status { get { return _ur_status; } set { _ur_status = value; OnPropertyChanged(nameof(ur_status)); } }

        private string _rname;
        [StringLength(255)]
        public string rname { get { return _rname; } set { _rname = value; OnPropertyChanged(nameof(rname)); } }

        private string _inn;
        [Column(TypeName = "char")]
        [StringLength(12)]
        public string inn { get { return _inn; } set { _inn = value; OnPropertyChanged(nameof(inn)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private short? _stop_cd;
        public short? stop_cd { get { return _stop_cd; } set { _stop_cd = value; OnPropertyChanged(nameof(stop_cd)); } }

        private DateTime? _birthday;
        [Column(TypeName = "date")]
        public DateTime? birthday { get { return _birthday; } set { _birthday = value; OnPropertyChanged(nameof(birthday)); } }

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

        public virtual mgo_ul mgo_ul { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
