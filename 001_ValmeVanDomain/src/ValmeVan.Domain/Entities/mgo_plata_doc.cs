using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Платёжные документы
    /// </summary>
    [Table("mgo_plata_doc")]
    public class mgo_plata_doc : INotifyPropertyChanged
    {
        private Guid _uid;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uid { get { return _uid; } set { _uid = value; OnPropertyChanged(nameof(uid)); } }

        private Guid? _uidoc;
        public Guid? uidoc { get { return _uidoc; } set { _uidoc = value; OnPropertyChanged(nameof(uidoc)); } }

        private short _tipdoc;
        public short tipdoc { get { return _tipdoc; } set { _tipdoc = value; OnPropertyChanged(nameof(tipdoc)); } }

        private short? _pr_task;
        public short? pr_task { get { return _pr_task; } set { _pr_task = value; OnPropertyChanged(nameof(pr_task)); } }

        private DateTime? _date_pay;
        [Column(TypeName = "date")]
        public DateTime? date_pay { get { return _date_pay; } set { _date_pay = value; OnPropertyChanged(nameof(date_pay)); } }

        private string _bank;
        [StringLength(255)]
        public string bank { get { return _bank; } set { _bank = value; OnPropertyChanged(nameof(bank)); } }

        private string _kvit_num;
        [StringLength(50)]
        public string kvit_num { get { return _kvit_num; } set { _kvit_num = value; OnPropertyChanged(nameof(kvit_num)); } }

        private string _pr_hand;
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_hand { get { return _pr_hand; } set { _pr_hand = value; OnPropertyChanged(nameof(pr_hand)); } }

        private string _inspector;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string inspector { get { return _inspector; } set { _inspector = value; OnPropertyChanged(nameof(inspector)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private short _PrStatus;
        public short PrStatus { get { return _PrStatus; } set { _PrStatus = value; OnPropertyChanged(nameof(PrStatus)); } }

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
