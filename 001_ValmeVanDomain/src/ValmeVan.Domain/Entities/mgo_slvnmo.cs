using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь наименований отделов полиции
    /// </summary>
    [Table("mgo_slvnmo")]
    public class mgo_slvnmo
    {
        [Key]
        [StringLength(20)]
        public string kodnmo { get; set; }

        [StringLength(255)]
        public string rname { get; set; }

        [StringLength(255)]
        public string name2 { get; set; }

        [StringLength(40)]
        public string na_cd_reg { get; set; }

        [StringLength(255)]
        public string nach { get; set; }

        [StringLength(20)]
        public string keyovd { get; set; }
    }
}
