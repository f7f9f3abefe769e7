using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь кодов ОЛРР
    /// </summary>
    [Table("mgo_slovkodolrr")]
    public class mgo_slovkodolrr
    {
        [Key]
        [StringLength(10)]
        public string kodolrr { get; set; }

        [StringLength(5)]
        public string kodregion { get; set; }

        [StringLength(255)]
        public string namekrat { get; set; }

        [StringLength(255)]
        public string namefull { get; set; }

        [StringLength(255)]
        public string okrug { get; set; }

        [StringLength(10)]
        public string ComissionCode { get; set; }

        public Guid? UidUvd { get; set; }
    }
}
