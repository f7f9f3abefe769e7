using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Сотрудник, указанный в документе
    /// </summary>
    [Table("mgo_dk")]
    public class mgo_dk : INotifyPropertyChanged
    {
        private Guid _uid;
        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uid { get { return _uid; } set { _uid = value; OnPropertyChanged(nameof(uid)); } }

        private Guid? _uidoc;
        /// <summary>
        /// Идентификатор карточки документов
        /// </summary>
        public Guid? uidoc { get { return _uidoc; } set { _uidoc = value; OnPropertyChanged(nameof(uidoc)); } }

        private Guid? _UidKli;
        /// <summary>
        /// Идентификатор общих сведений о сотруднике
        /// </summary>
        public Guid? UidKli { get { return _UidKli; } set { _UidKli = value; OnPropertyChanged(nameof(UidKli)); } }

        private short? _kodkat;
        /// <summary>
        /// Код категории
        /// </summary>
        public short? kodkat { get { return _kodkat; } set { _kodkat = value; OnPropertyChanged(nameof(kodkat)); } }

        private short? _vidpp;
        /// <summary>
        /// Код вида ПП
        /// </summary>
        public short? vidpp { get { return _vidpp; } set { _vidpp = value; OnPropertyChanged(nameof(vidpp)); } }

        private DateTime? _datepp;
        [Column(TypeName = "date")]
        public DateTime? datepp { get { return _datepp; } set { _datepp = value; OnPropertyChanged(nameof(datepp)); } }

        private DateTime? _DateStatus;
        /// <summary>
        /// Дата установки на учет/снятия с учета
        /// </summary>
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        private short _PrStatus;
        /// <summary>
        /// Признак статуса ("вкл", "из")
        /// </summary>
        public short PrStatus { get { return _PrStatus; } set { _PrStatus = value; OnPropertyChanged(nameof(PrStatus)); } }

        private mgo_kli _Kli;
        /// <summary>
        /// Общие сведения о сотруднике
        /// </summary>
        [NotMapped]
        public mgo_kli Kli { get { return _Kli; } set { _Kli = value; OnPropertyChanged(nameof(Kli)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
