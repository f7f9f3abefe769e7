using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Сотрудники (пользователи программы)
    /// </summary>
    [Table("mgo_workers")]
    public class mgo_workers : INotifyPropertyChanged
    {
        private Guid _uid;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uid { get { return _uid; } set { _uid = value; OnPropertyChanged(nameof(uid)); } }

        private Guid? _UidUvd;
        public Guid? UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private short? _tip;
        /// <summary>
        /// Тип должности
        /// </summary>
        public short? tip { get { return _tip; } set { _tip = value; OnPropertyChanged(nameof(tip)); } }

        private short? _npp;
        /// <summary>
        /// Порядковый номер
        /// </summary>
        public short? npp { get { return _npp; } set { _npp = value; OnPropertyChanged(nameof(npp)); } }

        private string _dolg;
        /// <summary>
        /// Должность
        /// </summary>
        [StringLength(255)]
        public string dolg { get { return _dolg; } set { _dolg = value; OnPropertyChanged(nameof(dolg)); } }

        private string _zvan;
        /// <summary>
        /// Звание
        /// </summary>
        [StringLength(100)]
        public string zvan { get { return _zvan; } set { _zvan = value; OnPropertyChanged(nameof(zvan)); } }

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

        private string _dolg_dp;
        /// <summary>
        /// Должность в дательном падеже
        /// </summary>
        [StringLength(255)]
        public string dolg_dp { get { return _dolg_dp; } set { _dolg_dp = value; OnPropertyChanged(nameof(dolg_dp)); } }

        private string _zvan_dp;
        /// <summary>
        /// Звание в дательном падеже
        /// </summary>
        [StringLength(100)]
        public string zvan_dp { get { return _zvan_dp; } set { _zvan_dp = value; OnPropertyChanged(nameof(zvan_dp)); } }

        private string _f_dp;
        /// <summary>
        /// Фамилия в дательном падеже
        /// </summary>
        [StringLength(50)]
        public string f_dp { get { return _f_dp; } set { _f_dp = value; OnPropertyChanged(nameof(f_dp)); } }

        private string _i_dp;
        /// <summary>
        /// Имя в дательном падеже
        /// </summary>
        [StringLength(50)]
        public string i_dp { get { return _i_dp; } set { _i_dp = value; OnPropertyChanged(nameof(i_dp)); } }

        private string _o_dp;
        /// <summary>
        /// Отчество в дательном падеже
        /// </summary>
        [StringLength(50)]
        public string o_dp { get { return _o_dp; } set { _o_dp = value; OnPropertyChanged(nameof(o_dp)); } }

        private string _login;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string login { get { return _login; } set { _login = value; OnPropertyChanged(nameof(login)); } }

        private string _password;
        [StringLength(100)]
        public string password { get { return _password; } set { _password = value; OnPropertyChanged(nameof(password)); } }

        private string _telefon;
        [StringLength(100)]
        public string telefon { get { return _telefon; } set { _telefon = value; OnPropertyChanged(nameof(telefon)); } }

        private bool? _arc;
        /// <summary>
        /// Архив
        /// </summary>
        public bool? arc { get { return _arc; } set { _arc = value; OnPropertyChanged(nameof(arc)); } }

        private bool _can_read;
        public bool can_read { get { return _can_read; } set { _can_read = value; OnPropertyChanged(nameof(can_read)); } }

        private bool _can_write_delete;
        public bool can_write_delete { get { return _can_write_delete; } set { _can_write_delete = value; OnPropertyChanged(nameof(can_write_delete)); } }

        private bool _can_full;
        public bool can_full { get { return _can_full; } set { _can_full = value; OnPropertyChanged(nameof(can_full)); } }

        private bool _NoShowNewsVersion;
        /// <summary>
        /// Не показывать новости версии
        /// </summary>
        public bool NoShowNewsVersion { get { return _NoShowNewsVersion; } set { _NoShowNewsVersion = value; OnPropertyChanged(nameof(NoShowNewsVersion)); } }

        private DateTime? _TimeLastReadingNotice;
        /// <summary>
        /// Время последнего прочтения уведомлений
        /// </summary>
        public DateTime? TimeLastReadingNotice { get { return _TimeLastReadingNotice; } set { _TimeLastReadingNotice = value; OnPropertyChanged(nameof(TimeLastReadingNotice)); } }

        private string _prim;
        [StringLength(1000)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private ProgramTypes _ProgramType;
        /// <summary>
        /// Тип программы, под которым вошёл пользователь (не хранится в БД)
        /// </summary>
        [NotMapped]
        public ProgramTypes ProgramType { get { return _ProgramType; } set { _ProgramType = value; OnPropertyChanged(nameof(ProgramType)); } }

        /// <summary>
        /// Пользователь - администратор (логин admin)
        /// </summary>
        [NotMapped]
        public bool IsAdmin { get { return login != null && login.Trim().ToLower() == "admin"; } }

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
            return ((f ?? "").Trim() + " " + GetIO(i, o)).Trim();
        }

        /// <summary>
        /// И.О. Фамилия
        /// </summary>
        public string GetIOFam()
        {
            return (GetIO(i, o) + " " + (f ?? "").Trim()).Trim();
        }

        /// <summary>
        /// Фамилия Имя Отчество в дательном падеже
        /// </summary>
        public string GetFIO_DP()
        {
            return String.Join(" ", new[] { f_dp, i_dp, o_dp }.Where(s => !String.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>
        /// Фамилия И.О. в дательном падеже
        /// </summary>
        public string GetFamIO_DP()
        {
            return ((f_dp ?? "").Trim() + " " + GetIO(i_dp, o_dp)).Trim();
        }

        /// <summary>
        /// И.О. Фамилия в дательном падеже
        /// </summary>
        public string GetIOFam_DP()
        {
            return (GetIO(i_dp, o_dp) + " " + (f_dp ?? "").Trim()).Trim();
        }

        private static string GetIO(string name, string patronymic)
        {
            var io = "";
            if (!String.IsNullOrWhiteSpace(name)) io += name.Trim().Substring(0, 1) + ".";
            if (!String.IsNullOrWhiteSpace(patronymic)) io += patronymic.Trim().Substring(0, 1) + ".";
            return io;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
