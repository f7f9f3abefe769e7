using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// История изменений
    /// </summary>
    [Table("mgo_update_history")]
    public class mgo_update_history : INotifyPropertyChanged
    {
        private Guid _UId;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UId { get { return _UId; } set { _UId = value; OnPropertyChanged(nameof(UId)); } }

        private string _EntityTypeName;
        [StringLength(50)]
        public string EntityTypeName { get { return _EntityTypeName; } set { _EntityTypeName = value; OnPropertyChanged(nameof(EntityTypeName)); } }

        private string _EntityKeys;
        [StringLength(100)]
        [Column(TypeName = "char")]
        public string EntityKeys { get { return _EntityKeys; } set { _EntityKeys = value; OnPropertyChanged(nameof(EntityKeys)); } }

        private string _EntityKeyColumns;
        [StringLength(100)]
        [Column(TypeName = "char")]
        public string EntityKeyColumns { get { return _EntityKeyColumns; } set { _EntityKeyColumns = value; OnPropertyChanged(nameof(EntityKeyColumns)); } }

        private string _PropertyName;
        [StringLength(145)]
        public string PropertyName { get { return _PropertyName; } set { _PropertyName = value; OnPropertyChanged(nameof(PropertyName)); } }

        private string _PropertyOldValue;
        public string PropertyOldValue { get { return _PropertyOldValue; } set { _PropertyOldValue = value; OnPropertyChanged(nameof(PropertyOldValue)); } }

        private string _PropertyNewValue;
        public string PropertyNewValue { get { return _PropertyNewValue; } set { _PropertyNewValue = value; OnPropertyChanged(nameof(PropertyNewValue)); } }

        private Guid? _UidUl;
        public Guid? UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private Guid? _UidUvd;
        public Guid? UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private string _Login;
        [StringLength(145)]
        public string Login { get { return _Login; } set { _Login = value; OnPropertyChanged(nameof(Login)); } }

        private string _Fio;
        [StringLength(145)]
        public string Fio { get { return _Fio; } set { _Fio = value; OnPropertyChanged(nameof(Fio)); } }

        private DateTime? _Date;
        public DateTime? Date { get { return _Date; } set { _Date = value; OnPropertyChanged(nameof(Date)); } }

        private string _Info;
        [StringLength(1000)]
        public string Info { get { return _Info; } set { _Info = value; OnPropertyChanged(nameof(Info)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
