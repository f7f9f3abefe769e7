using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь кодов регионов
    /// </summary>
    [Table("mgo_slovkodregion")]
    public class mgo_slovkodregion
    {
        [Key]
        [StringLength(5)]
        public string kodregion { get; set; }

        [StringLength(255)]
        public string nameregion { get; set; }

        [StringLength(255)]
        public string NameRegionBellator { get; set; }

        [StringLength(40)]
        public string RegionFromAdres { get; set; }

        [StringLength(255)]
        public string CommissionPp { get; set; }

        [StringLength(20)]
        public string kodokato { get; set; }
    }
}
