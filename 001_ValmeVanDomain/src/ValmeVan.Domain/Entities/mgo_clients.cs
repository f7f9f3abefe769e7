using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Слушатели (клиенты НОУ)
    /// </summary>
    [Table("mgo_clients")]
    public class mgo_clients : INotifyPropertyChanged
    {
        public mgo_clients()
        {
            mgo_results = new HashSet<mgo_results>();
        }

        private Guid _UidClient;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidClient { get { return _UidClient; } set { _UidClient = value; OnPropertyChanged(nameof(UidClient)); } }

        private string _f;
        [StringLength(50)]
        public string f { get { return _f; } set { _f = value; OnPropertyChanged(nameof(f)); } }

        private string _i;
        [StringLength(50)]
        public string i { get { return _i; } set { _i = value; OnPropertyChanged(nameof(i)); } }

        private string _o;
        [StringLength(50)]
        public string o { get { return _o; } set { _o = value; OnPropertyChanged(nameof(o)); } }

        private DateTime? _birthday;
        [Column(TypeName = "date")]
        public DateTime? birthday { get { return _birthday; } set { _birthday = value; OnPropertyChanged(nameof(birthday)); } }

        private string _pr_pol;
        public string pr_pol { get { return _pr_pol; } set { _pr_pol = value; OnPropertyChanged(nameof(pr_pol)); } }

        private string _pasp_ser;
        public string pasp_ser { get { return _pasp_ser; } set { _pasp_ser = value; OnPropertyChanged(nameof(pasp_ser)); } }

        private string _pasp_num;
        public string pasp_num { get { return _pasp_num; } set { _pasp_num = value; OnPropertyChanged(nameof(pasp_num)); } }

        private string _pasp_vidan;
        public string pasp_vidan { get { return _pasp_vidan; } set { _pasp_vidan = value; OnPropertyChanged(nameof(pasp_vidan)); } }

        private string _street;
        public string street { get { return _street; } set { _street = value; OnPropertyChanged(nameof(street)); } }

        private string _bld;
        public string bld { get { return _bld; } set { _bld = value; OnPropertyChanged(nameof(bld)); } }

        private string _korp;
        public string korp { get { return _korp; } set { _korp = value; OnPropertyChanged(nameof(korp)); } }

        private string _stroen;
        public string stroen { get { return _stroen; } set { _stroen = value; OnPropertyChanged(nameof(stroen)); } }

        private string _flat;
        public string flat { get { return _flat; } set { _flat = value; OnPropertyChanged(nameof(flat)); } }

        private string _prim;
        public string prim { get { return _prim; } set { _prim = value; OnPropertyChanged(nameof(prim)); } }

        private string _rank;
        public string rank { get { return _rank; } set { _rank = value; OnPropertyChanged(nameof(rank)); } }

        private string _pasp_grajd;
        public string pasp_grajd { get { return _pasp_grajd; } set { _pasp_grajd = value; OnPropertyChanged(nameof(pasp_grajd)); } }

        private string _pasp_subekt;
        public string pasp_subekt { get { return _pasp_subekt; } set { _pasp_subekt = value; OnPropertyChanged(nameof(pasp_subekt)); } }

        private string _pasp_municip;
        public string pasp_municip { get { return _pasp_municip; } set { _pasp_municip = value; OnPropertyChanged(nameof(pasp_municip)); } }

        private string _pasp_naspunkt;
        public string pasp_naspunkt { get { return _pasp_naspunkt; } set { _pasp_naspunkt = value; OnPropertyChanged(nameof(pasp_naspunkt)); } }

        private string _med_ser;
        public string med_ser { get { return _med_ser; } set { _med_ser = value; OnPropertyChanged(nameof(med_ser)); } }

        private string _med_nomer;
        public string med_nomer { get { return _med_nomer; } set { _med_nomer = value; OnPropertyChanged(nameof(med_nomer)); } }

        private string _med_vidan;
        public string med_vidan { get { return _med_vidan; } set { _med_vidan = value; OnPropertyChanged(nameof(med_vidan)); } }

        private string _med_protivopokaz;
        public string med_protivopokaz { get { return _med_protivopokaz; } set { _med_protivopokaz = value; OnPropertyChanged(nameof(med_protivopokaz)); } }

        private string _podg_uchZaved;
        public string podg_uchZaved { get { return _podg_uchZaved; } set { _podg_uchZaved = value; OnPropertyChanged(nameof(podg_uchZaved)); } }

        private string _podg_mesto;
        public string podg_mesto { get { return _podg_mesto; } set { _podg_mesto = value; OnPropertyChanged(nameof(podg_mesto)); } }

        private string _podg_vidan;
        public string podg_vidan { get { return _podg_vidan; } set { _podg_vidan = value; OnPropertyChanged(nameof(podg_vidan)); } }

        private string _podg_mestoVidachi;
        public string podg_mestoVidachi { get { return _podg_mestoVidachi; } set { _podg_mestoVidachi = value; OnPropertyChanged(nameof(podg_mestoVidachi)); } }

        private string _podg_nomerZachetki;
        public string podg_nomerZachetki { get { return _podg_nomerZachetki; } set { _podg_nomerZachetki = value; OnPropertyChanged(nameof(podg_nomerZachetki)); } }

        private string _rabota_org;
        public string rabota_org { get { return _rabota_org; } set { _rabota_org = value; OnPropertyChanged(nameof(rabota_org)); } }

        private string _rabota_inn;
        public string rabota_inn { get { return _rabota_inn; } set { _rabota_inn = value; OnPropertyChanged(nameof(rabota_inn)); } }

        private string _rojd_subekt;
        public string rojd_subekt { get { return _rojd_subekt; } set { _rojd_subekt = value; OnPropertyChanged(nameof(rojd_subekt)); } }

        private string _rojd_municip;
        public string rojd_municip { get { return _rojd_municip; } set { _rojd_municip = value; OnPropertyChanged(nameof(rojd_municip)); } }

        private string _rojd_nasPunkt;
        public string rojd_nasPunkt { get { return _rojd_nasPunkt; } set { _rojd_nasPunkt = value; OnPropertyChanged(nameof(rojd_nasPunkt)); } }

        private string _rabota_licNumber;
        public string rabota_licNumber { get { return _rabota_licNumber; } set { _rabota_licNumber = value; OnPropertyChanged(nameof(rabota_licNumber)); } }

        private string _podg_docName;
        public string podg_docName { get { return _podg_docName; } set { _podg_docName = value; OnPropertyChanged(nameof(podg_docName)); } }

        private string _podg_docSer;
        public string podg_docSer { get { return _podg_docSer; } set { _podg_docSer = value; OnPropertyChanged(nameof(podg_docSer)); } }

        private string _podg_docNom;
        public string podg_docNom { get { return _podg_docNom; } set { _podg_docNom = value; OnPropertyChanged(nameof(podg_docNom)); } }

        private string _protNumber;
        public string protNumber { get { return _protNumber; } set { _protNumber = value; OnPropertyChanged(nameof(protNumber)); } }

        private string _keyovd;
        public string keyovd { get { return _keyovd; } set { _keyovd = value; OnPropertyChanged(nameof(keyovd)); } }

        private string _fk;
        public string fk { get { return _fk; } set { _fk = value; OnPropertyChanged(nameof(fk)); } }

        private string _ik;
        public string ik { get { return _ik; } set { _ik = value; OnPropertyChanged(nameof(ik)); } }

        private string _ok;
        public string ok { get { return _ok; } set { _ok = value; OnPropertyChanged(nameof(ok)); } }

        private string _place_id;
        public string place_id { get { return _place_id; } set { _place_id = value; OnPropertyChanged(nameof(place_id)); } }

        private string _upload_to;
        public string upload_to { get { return _upload_to; } set { _upload_to = value; OnPropertyChanged(nameof(upload_to)); } }

        private string _place_id_history;
        public string place_id_history { get { return _place_id_history; } set { _place_id_history = value; OnPropertyChanged(nameof(place_id_history)); } }

        private string _unique_id;
        public string unique_id { get { return _unique_id; } set { _unique_id = value; OnPropertyChanged(nameof(unique_id)); } }

        private string _nou_code;
        public string nou_code { get { return _nou_code; } set { _nou_code = value; OnPropertyChanged(nameof(nou_code)); } }

        private string _region_code;
        public string region_code { get { return _region_code; } set { _region_code = value; OnPropertyChanged(nameof(region_code)); } }

        private string _svid_serial;
        public string svid_serial { get { return _svid_serial; } set { _svid_serial = value; OnPropertyChanged(nameof(svid_serial)); } }

        private bool? _totalResult;
        /// <summary>
        /// Итоговый результат проверки (сдал/не сдал)
        /// </summary>
        public bool? totalResult { get { return _totalResult; } set { _totalResult = value; OnPropertyChanged(nameof(totalResult)); } }

        public virtual ICollection<mgo_results> mgo_results { get; set; }

        private bool? _isChecked;
        /// <summary>
        /// Признак проверки ФИО (не хранится в БД)
        /// </summary>
        [NotMapped]
        public bool? isChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged(nameof(isChecked)); } }

        private DateTime? _checkedDate;
        /// <summary>
        /// Проверенная дата рождения (не хранится в БД)
        /// </summary>
        [NotMapped]
        public DateTime? checkedDate { get { return _checkedDate; } set { _checkedDate = value; OnPropertyChanged(nameof(checkedDate)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
