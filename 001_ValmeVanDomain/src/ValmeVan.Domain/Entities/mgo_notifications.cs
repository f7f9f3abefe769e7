using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Уведомления
    /// </summary>
    [Table("mgo_notifications")]
    public class mgo_notifications : INotifyPropertyChanged
    {
        public mgo_notifications()
        {
            Uid = Guid.NewGuid();
            Date = DateTime.Now;
        }

        private Guid _Uid;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid Uid { get { return _Uid; } set { _Uid = value; OnPropertyChanged(nameof(Uid)); } }

        private Guid? _UidUvd;
        public Guid? UidUvd { get { return _UidUvd; } set { _UidUvd = value; OnPropertyChanged(nameof(UidUvd)); } }

        private Guid? _UidUl;
        public Guid? UidUl { get { return _UidUl; } set { _UidUl = value; OnPropertyChanged(nameof(UidUl)); } }

        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { _Date = value; OnPropertyChanged(nameof(Date)); } }

        private string _Login;
        [StringLength(20)]
        [Column(TypeName = "char")]
        public string Login { get { return _Login; } set { _Login = value; OnPropertyChanged(nameof(Login)); } }

        private string _NotificationTypeName;
        [Required]
        [StringLength(350)]
        public string NotificationTypeName { get { return _NotificationTypeName; } set { _NotificationTypeName = value; OnPropertyChanged(nameof(NotificationTypeName)); } }

        private string _NotificationText;
        [Required]
        public string NotificationText { get { return _NotificationText; } set { _NotificationText = value; OnPropertyChanged(nameof(NotificationText)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
