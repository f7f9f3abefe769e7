using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Подразделения (ЛРР/УВД)
    /// </summary>
    [Table("mgo_uvd")]
    public class mgo_uvd : INotifyPropertyChanged
    {
        private Guid _UidUvd;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private string _region;
        /// <summary>
        /// Код субъекта РФ
        /// </summary>
        [StringLength(10)]
        public string region { get { return _region; } set { _region = value; OnPropertyChanged(nameof(region)); } }

        private string _name_ao;
        /// <summary>
        /// Наименование АО
        /// </summary>
        [StringLength(255)]
        public string name_ao { get { return _name_ao; } set { _name_ao = value; OnPropertyChanged(nameof(name_ao)); } }

        private string _name_uvd;
        /// <summary>
        /// Наименование МУНЮВД
        /// </summary>
        [StringLength(255)]
        public string name_uvd { get { return _name_uvd; } set { _name_uvd = value; OnPropertyChanged(nameof(name_uvd)); } }

        private string _name_bellator;
        /// <summary>
        /// Наименование ЛРР
        /// </summary>
        [StringLength(255)]
        public string name_bellator { get { return _name_bellator; } set { _name_bellator = value; OnPropertyChanged(nameof(name_bellator)); } }

        private string _email_uvd;
        [StringLength(100)]
        public string email_uvd { get { return _email_uvd; } set { _email_uvd = value; OnPropertyChanged(nameof(email_uvd)); } }

        private string _email_parent;
        [StringLength(100)]
        public string email_parent { get { return _email_parent; } set { _email_parent = value; OnPropertyChanged(nameof(email_parent)); } }

        private string _prog_ver;
        /// <summary>
        /// Версия программы
        /// </summary>
        [StringLength(30)]
        public string prog_ver { get { return _prog_ver; } set { _prog_ver = value; OnPropertyChanged(nameof(prog_ver)); } }

        private string _pr_cur;
        /// <summary>
        /// Признак текущего подразделения
        /// </summary>
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_cur { get { return _pr_cur; } set { _pr_cur = value; OnPropertyChanged(nameof(pr_cur)); } }

        private string _na_cd_reg;
        [StringLength(40)]
        public string na_cd_reg { get { return _na_cd_reg; } set { _na_cd_reg = value; OnPropertyChanged(nameof(na_cd_reg)); } }

        private DateTime? _term_of_use;
        /// <summary>
        /// Срок действия лицензии
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? term_of_use { get { return _term_of_use; } set { _term_of_use = value; OnPropertyChanged(nameof(term_of_use)); } }

        private string _unload_ver;
        /// <summary>
        /// Версия программы выгрузки
        /// </summary>
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string unload_ver { get { return _unload_ver; } set { _unload_ver = value; OnPropertyChanged(nameof(unload_ver)); } }

        private string _recalc_pp_ver;
        /// <summary>
        /// Версия программы перерасчета сроков
        /// </summary>
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string recalc_pp_ver { get { return _recalc_pp_ver; } set { _recalc_pp_ver = value; OnPropertyChanged(nameof(recalc_pp_ver)); } }

        private byte? _prog_type;
        public byte? prog_type { get { return _prog_type; } set { _prog_type = value; OnPropertyChanged(nameof(prog_type)); } }

        private string _ComissionCode;
        /// <summary>
        /// Код Комиссии
        /// </summary>
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string ComissionCode { get { return _ComissionCode; } set { _ComissionCode = value; OnPropertyChanged(nameof(ComissionCode)); } }

        private string _OlrrCode;
        /// <summary>
        /// Код ОЛРР
        /// </summary>
        [StringLength(10)]
        [Column(TypeName = "char")]
        public string OlrrCode { get { return _OlrrCode; } set { _OlrrCode = value; OnPropertyChanged(nameof(OlrrCode)); } }

        private DateTime? _AnotherDbUploadDateTime;
        /// <summary>
        /// Дата загрузки записи в другую БД
        /// </summary>
        public DateTime? AnotherDbUploadDateTime { get { return _AnotherDbUploadDateTime; } set { _AnotherDbUploadDateTime = value; OnPropertyChanged(nameof(AnotherDbUploadDateTime)); } }

        private bool _IsSynced;
        /// <summary>
        /// Признак синхронизации
        /// </summary>
        public bool IsSynced { get { return _IsSynced; } set { _IsSynced = value; OnPropertyChanged(nameof(IsSynced)); } }

        private string _prim;
        [StringLength(1000)]
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
