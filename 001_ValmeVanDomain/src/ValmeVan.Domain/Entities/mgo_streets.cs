using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь улиц
    /// </summary>
    [Table("mgo_streets")]
    public class mgo_streets
    {
        [Key]
        [StringLength(255)]
        public string rname { get; set; }

        public int? nom_ozom { get; set; }
    }
}
