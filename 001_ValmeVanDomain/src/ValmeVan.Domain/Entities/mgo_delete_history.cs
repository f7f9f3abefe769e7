using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// История удалений
    /// </summary>
    [Table("mgo_delete_history")]
    public class mgo_delete_history : INotifyPropertyChanged
    {
        private Guid _UId;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UId { get { return _UId; } set { _UId = value; OnPropertyChanged(nameof(UId)); } }

        private string _Login;
        [StringLength(145)]
        public string Login { get { return _Login; } set { _Login = value; OnPropertyChanged(nameof(Login)); } }

        private string _Fio;
        [StringLength(145)]
        public string Fio { get { return _Fio; } set { _Fio = value; OnPropertyChanged(nameof(Fio)); } }

        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { _Date = value; OnPropertyChanged(nameof(Date)); } }

        private string _EntityTypeName;
        [StringLength(45)]
        public string EntityTypeName { get { return _EntityTypeName; } set { _EntityTypeName = value; OnPropertyChanged(nameof(EntityTypeName)); } }

        private string _EntityKeys;
        [StringLength(100)]
        [Column(TypeName = "char")]
        public string EntityKeys { get { return _EntityKeys; } set { _EntityKeys = value; OnPropertyChanged(nameof(EntityKeys)); } }

        private string _EntityKeyColumns;
        [StringLength(100)]
        [Column(TypeName = "char")]
        public string EntityKeyColumns { get { return _EntityKeyColumns; } set { _EntityKeyColumns = value; OnPropertyChanged(nameof(EntityKeyColumns)); } }

        private string _DeleteData;
        [StringLength(1000)]
        public string DeleteData { get { return _DeleteData; } set { _DeleteData = value; OnPropertyChanged(nameof(DeleteData)); } }

        private string _EntityKey;
        [StringLength(3000)]
        public string EntityKey { get { return _EntityKey; } set { _EntityKey = value; OnPropertyChanged(nameof(EntityKey)); } }

        private Guid? _UidUvd;
        public Guid? UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private Guid? _UidUl;
        public Guid? UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
