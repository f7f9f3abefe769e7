using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Примечания
    /// </summary>
    [Table("mgo_prim")]
    public class mgo_prim : INotifyPropertyChanged
    {
        private Guid _UidPrim;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidPrim { get { return _UidPrim; } set { _UidPrim = value; OnPropertyChanged(nameof(UidPrim)); } }

        private Guid _ParentUid;
        public Guid ParentUid { get { return _ParentUid; } set { _ParentUid = value; OnPropertyChanged(nameof(ParentUid)); } }

        private byte _ParentType;
        public byte ParentType { get { return _ParentType; } set { _ParentType = value; OnPropertyChanged(nameof(ParentType)); } }

        private DateTime? _dateprim;
        [Column(TypeName = "date")]
        public DateTime? dateprim { get { return _dateprim; } set { _dateprim = value; OnPropertyChanged(nameof(dateprim)); } }

        private string _prim;
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
