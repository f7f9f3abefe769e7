using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Города
    /// </summary>
    [Table("mgo_city_v")]
    public class mgo_city_v
    {
        [StringLength(40)]
        [Key]
        [Column(TypeName = "char")]
        public string na_cd { get; set; }

        [StringLength(111)]
        public string cd { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rdesc { get; set; }
    }
}
