using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь НОУ (учебных организаций)
    /// </summary>
    [Table("mgo_slovso")]
    public class mgo_slovso : INotifyPropertyChanged
    {
        private string _keyso;
        [Key]
        [StringLength(20)]
        public string keyso { get { return _keyso; } set { _keyso = value; OnPropertyChanged(nameof(keyso)); } }

        private string _namefull;
        [StringLength(255)]
        public string namefull { get { return _namefull; } set { _namefull = value; OnPropertyChanged(nameof(namefull)); } }

        private string _namekrat;
        [StringLength(255)]
        public string namekrat { get { return _namekrat; } set { _namekrat = value; OnPropertyChanged(nameof(namekrat)); } }

        private string _adres;
        [StringLength(255)]
        public string adres { get { return _adres; } set { _adres = value; OnPropertyChanged(nameof(adres)); } }

        private string _telefon;
        [StringLength(100)]
        public string telefon { get { return _telefon; } set { _telefon = value; OnPropertyChanged(nameof(telefon)); } }

        private bool? _arc;
        public bool? arc { get { return _arc; } set { _arc = value; OnPropertyChanged(nameof(arc)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
