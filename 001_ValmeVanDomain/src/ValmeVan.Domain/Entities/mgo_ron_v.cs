/*
 * Maps mgo_ron_v with na_cd as a char(40) key, plus a cd of up to 111 characters and a fixed-width
 * rdesc.
 */
namespace ValmeVan.Domain.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_ron_v")]
    public class mgo_ron_v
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
