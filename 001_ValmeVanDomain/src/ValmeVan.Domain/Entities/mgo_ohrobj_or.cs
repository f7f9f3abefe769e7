using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    ///<summary>
    /// Сведения об оружии и патронах охраняемого объекта
    ///</summary>
    [Table("mgo_ohrobj_or")]
    public class mgo_ohrobj_or : INotifyPropertyChanged
    {
        private int _code_gun;
        public int code_gun { get { return _code_gun; } set { _code_gun = value; OnPropertyChanged(nameof(code_gun)); } }

        private Guid _UidOhror;
        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidOhror { get { return _UidOhror; } set { _UidOhror = value; OnPropertyChanged(nameof(UidOhror)); } }

        private Guid _UidOhrobj;
        /// <summary>
        /// Идентификатор объекта охраны
        /// </summary>
        public Guid UidOhrobj { get { return _UidOhrobj; } set { _UidOhrobj = value; OnPropertyChanged(nameof(UidOhrobj)); } }

        private int? _cnt;
        /// <summary>
        /// Количество единиц оружия
        /// </summary>
        public int? cnt { get { return _cnt; } set { _cnt = value; OnPropertyChanged(nameof(cnt)); } }

        private int? _kolp;
        /// <summary>
        /// Количество патронов
        /// </summary>
        public int? kolp { get { return _kolp; } set { _kolp = value; OnPropertyChanged(nameof(kolp)); } }

        private short _PrStatus;
        public short PrStatus { get { return _PrStatus; } set { _PrStatus = value; OnPropertyChanged(nameof(PrStatus)); } }

        private DateTime? _DateStatus;
        public DateTime? DateStatus { get { return _DateStatus; } set { _DateStatus = value; OnPropertyChanged(nameof(DateStatus)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
