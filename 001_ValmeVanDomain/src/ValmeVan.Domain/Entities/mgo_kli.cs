using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Общие сведения о сотруднике
    /// </summary>
    [Table("mgo_kli")]
    public class mgo_kli : INotifyPropertyChanged
    {
        private Guid _UidKli;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidKli { get { return _UidKli; } set { _UidKli = value; OnPropertyChanged(nameof(UidKli)); } }

        private Guid _UidUl;
        public Guid UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private string _f;
        /// <summary>
        /// Фамилия
        /// </summary>
        [StringLength(50)]
        public string f { get { return _f; } set { _f = value; OnPropertyChanged(nameof(f)); } }

        private string _i;
        /// <summary>
        /// Имя
        /// </summary>
        [StringLength(50)]
        public string i { get { return _i; } set { _i = value; OnPropertyChanged(nameof(i)); } }

        private string _o;
        /// <summary>
        /// Отчество
        /// </summary>
        [StringLength(50)]
        public string o { get { return _o; } set { _o = value; OnPropertyChanged(nameof(o)); } }

        private DateTime? _birthday;
        [Column(TypeName = "date")]
        public DateTime? birthday { get { return _birthday; } set { _birthday = value; OnPropertyChanged(nameof(birthday)); } }

        private short? _nation;
        public short? nation { get { return _nation; } set { _nation = value; OnPropertyChanged(nameof(nation)); } }

        private string _inn;
        [StringLength(20)]
        public string inn { get { return _inn; } set { _inn = value; OnPropertyChanged(nameof(inn)); } }

        private string _dateot_doc;
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string dateot_doc { get { return _dateot_doc; } set { _dateot_doc = value; OnPropertyChanged(nameof(dateot_doc)); } }

        private string _datedo_doc;
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string datedo_doc { get { return _datedo_doc; } set { _datedo_doc = value; OnPropertyChanged(nameof(datedo_doc)); } }

        private DateTime? _dateot;
        [Column(TypeName = "date")]
        public DateTime? dateot { get { return _dateot; } set { _dateot = value; OnPropertyChanged(nameof(dateot)); } }

        private DateTime? _datedo;
        [Column(TypeName = "date")]
        public DateTime? datedo { get { return _datedo; } set { _datedo = value; OnPropertyChanged(nameof(datedo)); } }

        private string _stop_cd;
        [StringLength(200)]
        [Column(TypeName = "char")]
        public string stop_cd { get { return _stop_cd; } set { _stop_cd = value; OnPropertyChanged(nameof(stop_cd)); } }

        private bool? _pr_oruzh;
        public bool? pr_oruzh { get { return _pr_oruzh; } set { _pr_oruzh = value; OnPropertyChanged(nameof(pr_oruzh)); } }

        private string _pr_tipwork;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_tipwork { get { return _pr_tipwork; } set { _pr_tipwork = value; OnPropertyChanged(nameof(pr_tipwork)); } }

        private string _pr_pol;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_pol { get { return _pr_pol; } set { _pr_pol = value; OnPropertyChanged(nameof(pr_pol)); } }

        private short? _pr_status;
        public short? pr_status { get { return _pr_status; } set { _pr_status = value; OnPropertyChanged(nameof(pr_status)); } }

        private short? _pr_sp;
        public short? pr_sp { get { return _pr_sp; } set { _pr_sp = value; OnPropertyChanged(nameof(pr_sp)); } }

        private short? _dolg;
        public short? dolg { get { return _dolg; } set { _dolg = value; OnPropertyChanged(nameof(dolg)); } }

        private DateTime? _date_rsla;
        [Column(TypeName = "date")]
        public DateTime? date_rsla { get { return _date_rsla; } set { _date_rsla = value; OnPropertyChanged(nameof(date_rsla)); } }

        private short? _kodkat;
        public short? kodkat { get { return _kodkat; } set { _kodkat = value; OnPropertyChanged(nameof(kodkat)); } }

        private short? _vidpp;
        public short? vidpp { get { return _vidpp; } set { _vidpp = value; OnPropertyChanged(nameof(vidpp)); } }

        private DateTime? _datepp;
        [Column(TypeName = "date")]
        public DateTime? datepp { get { return _datepp; } set { _datepp = value; OnPropertyChanged(nameof(datepp)); } }

        private short _vidpp_prot;
        public short vidpp_prot { get { return _vidpp_prot; } set { _vidpp_prot = value; OnPropertyChanged(nameof(vidpp_prot)); } }

        private bool? _pr_areg;
        public bool? pr_areg { get { return _pr_areg; } set { _pr_areg = value; OnPropertyChanged(nameof(pr_areg)); } }

        private bool? _pr_arojd;
        public bool? pr_arojd { get { return _pr_arojd; } set { _pr_arojd = value; OnPropertyChanged(nameof(pr_arojd)); } }

        private bool? _pr_pasp;
        public bool? pr_pasp { get { return _pr_pasp; } set { _pr_pasp = value; OnPropertyChanged(nameof(pr_pasp)); } }

        private bool? _pr_diplom;
        public bool? pr_diplom { get { return _pr_diplom; } set { _pr_diplom = value; OnPropertyChanged(nameof(pr_diplom)); } }

        private bool? _pr_svid;
        public bool? pr_svid { get { return _pr_svid; } set { _pr_svid = value; OnPropertyChanged(nameof(pr_svid)); } }

        private bool? _pr_udlo;
        public bool? pr_udlo { get { return _pr_udlo; } set { _pr_udlo = value; OnPropertyChanged(nameof(pr_udlo)); } }

        private bool? _pr_lko;
        public bool? pr_lko { get { return _pr_lko; } set { _pr_lko = value; OnPropertyChanged(nameof(pr_lko)); } }

        private bool? _pr_med;
        public bool? pr_med { get { return _pr_med; } set { _pr_med = value; OnPropertyChanged(nameof(pr_med)); } }

        private string _komissname;
        [StringLength(150)]
        [Column(TypeName = "char")]
        public string komissname { get { return _komissname; } set { _komissname = value; OnPropertyChanged(nameof(komissname)); } }

        private bool _downloaded;
        public bool downloaded { get { return _downloaded; } set { _downloaded = value; OnPropertyChanged(nameof(downloaded)); } }

        private bool? _pr_prigl;
        public bool? pr_prigl { get { return _pr_prigl; } set { _pr_prigl = value; OnPropertyChanged(nameof(pr_prigl)); } }

        private bool? _pr_predpisanie;
        public bool? pr_predpisanie { get { return _pr_predpisanie; } set { _pr_predpisanie = value; OnPropertyChanged(nameof(pr_predpisanie)); } }

        private short? _pr_udlo_task;
        public short? pr_udlo_task { get { return _pr_udlo_task; } set { _pr_udlo_task = value; OnPropertyChanged(nameof(pr_udlo_task)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private short _TipDocPp;
        public short TipDocPp { get { return _TipDocPp; } set { _TipDocPp = value; OnPropertyChanged(nameof(TipDocPp)); } }

        private string _SerialNumber;
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string SerialNumber { get { return _SerialNumber; } set { _SerialNumber = value; OnPropertyChanged(nameof(SerialNumber)); } }

        private bool _PrPersonalData;
        public bool PrPersonalData { get { return _PrPersonalData; } set { _PrPersonalData = value; OnPropertyChanged(nameof(PrPersonalData)); } }

        private string _prim;
        [StringLength(200)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private string _ProtCkNum;
        [StringLength(50)]
        public string ProtCkNum { get { return _ProtCkNum; } set { _ProtCkNum = value; OnPropertyChanged(nameof(ProtCkNum)); } }

        private DateTime? _ProtCkDate;
        public DateTime? ProtCkDate { get { return _ProtCkDate; } set { _ProtCkDate = value; OnPropertyChanged(nameof(ProtCkDate)); } }

        private string _ProtCkUlName;
        [StringLength(150)]
        public string ProtCkUlName { get { return _ProtCkUlName; } set { _ProtCkUlName = value; OnPropertyChanged(nameof(ProtCkUlName)); } }

        private string _PpUlNameSovm;
        [StringLength(150)]
        public string PpUlNameSovm { get { return _PpUlNameSovm; } set { _PpUlNameSovm = value; OnPropertyChanged(nameof(PpUlNameSovm)); } }

        private string _inspector;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

        private string _LoginStatus;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string LoginStatus { get { return _LoginStatus; } set { _LoginStatus = value; OnPropertyChanged(nameof(LoginStatus)); } }

        private DateTime? _DateAdd;
        public DateTime? DateAdd { get { return _DateAdd; } set { _DateAdd = value; OnPropertyChanged(nameof(DateAdd)); } }

        private DateTime? _DateEdit;
        public DateTime? DateEdit { get { return _DateEdit; } set { _DateEdit = value; OnPropertyChanged(nameof(DateEdit)); } }

        private DateTime? _UdloDateSrok;
        public DateTime? UdloDateSrok { get { return _UdloDateSrok; } set { _UdloDateSrok = value; OnPropertyChanged(nameof(UdloDateSrok)); } }

        private short? _ProgType;
        public short? ProgType { get { return _ProgType; } set { _ProgType = value; OnPropertyChanged(nameof(ProgType)); } }

        private string _NomdocPp;
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string NomdocPp { get { return _NomdocPp; } set { _NomdocPp = value; OnPropertyChanged(nameof(NomdocPp)); } }

        private string _PrhandPp;
        /// <summary>
        /// Прием или выдача ПП
        /// </summary>
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string PrhandPp { get { return _PrhandPp; } set { _PrhandPp = value; OnPropertyChanged(nameof(PrhandPp)); } }

        private string _KeySo;
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string KeySo { get { return _KeySo; } set { _KeySo = value; OnPropertyChanged(nameof(KeySo)); } }

        private short? _KodkatPp;
        public short? KodkatPp { get { return _KodkatPp; } set { _KodkatPp = value; OnPropertyChanged(nameof(KodkatPp)); } }

        private string _KodRegionPp;
        [StringLength(10)]
        public string KodRegionPp { get { return _KodRegionPp; } set { _KodRegionPp = value; OnPropertyChanged(nameof(KodRegionPp)); } }

        private string _snils;
        [StringLength(20)]
        public string snils { get { return _snils; } set { _snils = value; OnPropertyChanged(nameof(snils)); } }

        private string _PaspSeria;
        [StringLength(15)]
        public string PaspSeria { get { return _PaspSeria; } set { _PaspSeria = value; OnPropertyChanged(nameof(PaspSeria)); } }

        private string _PaspNumber;
        [StringLength(30)]
        public string PaspNumber { get { return _PaspNumber; } set { _PaspNumber = value; OnPropertyChanged(nameof(PaspNumber)); } }

        private DateTime? _PaspDate;
        [Column(TypeName = "date")]
        public DateTime? PaspDate { get { return _PaspDate; } set { _PaspDate = value; OnPropertyChanged(nameof(PaspDate)); } }

        private string _PaspCode;
        [StringLength(10)]
        public string PaspCode { get { return _PaspCode; } set { _PaspCode = value; OnPropertyChanged(nameof(PaspCode)); } }

        private string _UdloSeria;
        [StringLength(20)]
        public string UdloSeria { get { return _UdloSeria; } set { _UdloSeria = value; OnPropertyChanged(nameof(UdloSeria)); } }

        private string _UdloNumber;
        [StringLength(30)]
        public string UdloNumber { get { return _UdloNumber; } set { _UdloNumber = value; OnPropertyChanged(nameof(UdloNumber)); } }

        private DateTime? _UdloDate;
        [Column(TypeName = "date")]
        public DateTime? UdloDate { get { return _UdloDate; } set { _UdloDate = value; OnPropertyChanged(nameof(UdloDate)); } }

        private DateTime? _UdloDateFirst;
        [Column(TypeName = "date")]
        public DateTime? UdloDateFirst { get { return _UdloDateFirst; } set { _UdloDateFirst = value; OnPropertyChanged(nameof(UdloDateFirst)); } }

        private DateTime? _MedDateSrok;
        public DateTime? MedDateSrok { get { return _MedDateSrok; } set { _MedDateSrok = value; OnPropertyChanged(nameof(MedDateSrok)); } }

        private bool? _pr_med3;
        public bool? pr_med3 { get { return _pr_med3; } set { _pr_med3 = value; OnPropertyChanged(nameof(pr_med3)); } }

        private DateTime? _MedDateSrok3;
        public DateTime? MedDateSrok3 { get { return _MedDateSrok3; } set { _MedDateSrok3 = value; OnPropertyChanged(nameof(MedDateSrok3)); } }

        private bool? _pr_med2_chou;
        public bool? pr_med2_chou { get { return _pr_med2_chou; } set { _pr_med2_chou = value; OnPropertyChanged(nameof(pr_med2_chou)); } }

        private DateTime? _MedDateSrok2Chou;
        public DateTime? MedDateSrok2Chou { get { return _MedDateSrok2Chou; } set { _MedDateSrok2Chou = value; OnPropertyChanged(nameof(MedDateSrok2Chou)); } }

        private DateTime? _MedDate2;
        public DateTime? MedDate2 { get { return _MedDate2; } set { _MedDate2 = value; OnPropertyChanged(nameof(MedDate2)); } }

        private DateTime? _MedDate3;
        public DateTime? MedDate3 { get { return _MedDate3; } set { _MedDate3 = value; OnPropertyChanged(nameof(MedDate3)); } }

        private DateTime? _MedDate2Chou;
        public DateTime? MedDate2Chou { get { return _MedDate2Chou; } set { _MedDate2Chou = value; OnPropertyChanged(nameof(MedDate2Chou)); } }

        private string _Telefon;
        [StringLength(100)]
        public string Telefon { get { return _Telefon; } set { _Telefon = value; OnPropertyChanged(nameof(Telefon)); } }

        private string _Email;
        [StringLength(100)]
        public string Email { get { return _Email; } set { _Email = value; OnPropertyChanged(nameof(Email)); } }

        private bool _IsUvedomPp;
        public bool IsUvedomPp { get { return _IsUvedomPp; } set { _IsUvedomPp = value; OnPropertyChanged(nameof(IsUvedomPp)); } }

        private string _FioAddEdit;
        /// <summary>
        /// ФИО сотрудника, создавшего/последним редактировавшего запись
        /// </summary>
        [StringLength(50)]
        public string FioAddEdit { get { return _FioAddEdit; } set { _FioAddEdit = value; OnPropertyChanged(nameof(FioAddEdit)); } }

        private string _FioStatus;
        /// <summary>
        /// ФИО сотрудника, последним установившего статус
        /// </summary>
        [StringLength(50)]
        public string FioStatus { get { return _FioStatus; } set { _FioStatus = value; OnPropertyChanged(nameof(FioStatus)); } }

        public virtual mgo_ul mgo_ul { get; set; }

        /// <summary>
        /// Фамилия Имя Отчество
        /// </summary>
        [NotMapped]
        public string Fio { get { return GetFIO(); } }

        /// <summary>
        /// Фамилия И.О.
        /// </summary>
        [NotMapped]
        public string FamIo { get { return GetFamIO(); } }

        /// <summary>
        /// Фамилия Имя Отчество
        /// </summary>
        public string GetFIO()
        {
            return String.Join(" ", new[] { f, i, o }.Where(s => !String.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>
        /// Фамилия И.О.
        /// </summary>
        public string GetFamIO()
        {
            return ((f ?? "").Trim() + " " + GetIO()).Trim();
        }

        /// <summary>
        /// И.О. Фамилия
        /// </summary>
        public string GetIOFam()
        {
            return (GetIO() + " " + (f ?? "").Trim()).Trim();
        }

        private string GetIO()
        {
            var io = "";
            if (!String.IsNullOrWhiteSpace(i)) io += i.Trim().Substring(0, 1) + ".";
            if (!String.IsNullOrWhiteSpace(o)) io += o.Trim().Substring(0, 1) + ".";
            return io;
        }

        /// <summary>
        /// Статус сотрудника (pr_status)
        /// </summary>
        public enum PeopleStatus
        {
            Normal = 1,
            Registration = 2
        }

        /// <summary>
        /// Квалификация (kodkat)
        /// </summary>
        public enum Qualification
        {
            NoRank = 0
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
