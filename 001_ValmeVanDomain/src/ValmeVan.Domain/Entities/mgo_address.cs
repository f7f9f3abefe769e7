using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Адреса
    /// </summary>
    [Table("mgo_address")]
    public class mgo_address : INotifyPropertyChanged
    {
        private Guid _UidAddr;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidAddr { get { return _UidAddr; } set { _UidAddr = value; OnPropertyChanged(nameof(UidAddr)); } }

        private Guid _ParentUid;
        /// <summary>
        /// Идентификатор владельца адреса
        /// </summary>
        public Guid ParentUid { get { return _ParentUid; } set { _ParentUid = value; OnPropertyChanged(nameof(ParentUid)); } }

        private byte _ParentType;
        /// <summary>
        /// Тип владельца адреса (AddrDocPrimParentTypes)
        /// </summary>
        public byte ParentType { get { return _ParentType; } set { _ParentType = value; OnPropertyChanged(nameof(ParentType)); } }

        private short _tip;
        /// <summary>
        /// Тип адреса
        /// </summary>
        public short tip { get { return _tip; } set { _tip = value; OnPropertyChanged(nameof(tip)); } }

        private DateTime _dateot;
        [Column(TypeName = "date")]
        public DateTime dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private string _om;
        [StringLength(255)]
        public string om { get { return _om; } set { _om = value; OnPropertyChanged(nameof(om)); } }

        private string _addr_full;
        /// <summary>
        /// Полный адрес
        /// </summary>
        [StringLength(1000)]
        public string addr_full { get { return _addr_full; } set { _addr_full = value; OnPropertyChanged(nameof(addr_full)); } }

        private string _post_index;
        [StringLength(10)]
        public string post_index { get { return _post_index; } set { _post_index = value; OnPropertyChanged(nameof(post_index)); } }

        private string _obl;
        [StringLength(255)]
        public string obl { get { return _obl; } set { _obl = value; OnPropertyChanged(nameof(obl)); } }

        private string _ron;
        [StringLength(255)]
        public string ron { get { return _ron; } set { _ron = value; OnPropertyChanged(nameof(ron)); } }

        private string _gor;
        [StringLength(255)]
        public string gor { get { return _gor; } set { _gor = value; OnPropertyChanged(nameof(gor)); } }

        private string _street;
        [StringLength(255)]
        public string street { get { return _street; } set { _street = value; OnPropertyChanged(nameof(street)); } }

        private string _bld;
        [StringLength(20)]
        public string bld { get { return _bld; } set { _bld = value; OnPropertyChanged(nameof(bld)); } }

        private string _korp;
        [StringLength(20)]
        public string korp { get { return _korp; } set { _korp = value; OnPropertyChanged(nameof(korp)); } }

        private string _stroen;
        [StringLength(20)]
        public string stroen { get { return _stroen; } set { _stroen = value; OnPropertyChanged(nameof(stroen)); } }

        private string _vlad;
        [StringLength(20)]
        public string vlad { get { return _vlad; } set { _vlad = value; OnPropertyChanged(nameof(vlad)); } }

        private string _mkrn;
        [StringLength(50)]
        [Column(TypeName = "char")]
        public string mkrn { get { return _mkrn; } set { _mkrn = value; OnPropertyChanged(nameof(mkrn)); } }

        private string _flat;
        [StringLength(20)]
        public string flat { get { return _flat; } set { _flat = value; OnPropertyChanged(nameof(flat)); } }

        private string _telefon;
        [StringLength(255)]
        public string telefon { get { return _telefon; } set { _telefon = value; OnPropertyChanged(nameof(telefon)); } }

        private string _prim;
        [StringLength(1000)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private string _na_cd_reg;
        [StringLength(40)]
        public string na_cd_reg { get { return _na_cd_reg; } set { _na_cd_reg = value; OnPropertyChanged(nameof(na_cd_reg)); } }

        private string _e_mail;
        [StringLength(255)]
        public string e_mail { get { return _e_mail; } set { _e_mail = value; OnPropertyChanged(nameof(e_mail)); } }

        private string _e_site;
        [StringLength(255)]
        public string e_site { get { return _e_site; } set { _e_site = value; OnPropertyChanged(nameof(e_site)); } }

        private string _inspector;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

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

        private string _KodRegion;
        /// <summary>
        /// Код региона
        /// </summary>
        [StringLength(5)]
        [Column(TypeName = "char")]
        public string KodRegion { get { return _KodRegion; } set { _KodRegion = value; OnPropertyChanged(nameof(KodRegion)); } }

        private string _KodPoliceDep;
        /// <summary>
        /// Код отдела полиции
        /// </summary>
        [StringLength(10)]
        public string KodPoliceDep { get { return _KodPoliceDep; } set { _KodPoliceDep = value; OnPropertyChanged(nameof(KodPoliceDep)); } }

        private string _FioAddEdit;
        /// <summary>
        /// ФИО сотрудника, создавшего/последним редактировавшего адрес
        /// </summary>
        [StringLength(50)]
        public string FioAddEdit { get { return _FioAddEdit; } set { _FioAddEdit = value; OnPropertyChanged(nameof(FioAddEdit)); } }

        private string _FioStatus;
        /// <summary>
        /// ФИО сотрудника, последним установившего статус адреса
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
