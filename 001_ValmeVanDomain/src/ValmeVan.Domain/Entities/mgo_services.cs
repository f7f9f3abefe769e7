using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Услуги объекта охраны
    /// </summary>
    [Table("mgo_services")]
    public class mgo_services : INotifyPropertyChanged
    {
        private Guid _UidServ;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidServ { get { return _UidServ; } set { _UidServ = value; OnPropertyChanged(nameof(UidServ)); } }

        private Guid _UidOhrObj;
        public Guid UidOhrObj { get { return _UidOhrObj; } set { _UidOhrObj = value; OnPropertyChanged(nameof(UidOhrObj)); } }

        private short _tip;
        /// <summary>
        /// Вид услуги (словарь 7050)
        /// </summary>
        public short tip { get { return _tip; } set { _tip = value; OnPropertyChanged(nameof(tip)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
