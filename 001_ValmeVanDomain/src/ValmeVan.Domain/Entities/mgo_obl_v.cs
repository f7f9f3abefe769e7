/*
 * Maps table mgo_obl_v as a lookup from fixed-width char codes to descriptions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    [Table("mgo_obl_v")]
    public class mgo_obl_v
    {
        /// <summary>
        /// The 40-character char code is the primary key.
        /// </summary>
        [Key]
        [StringLength(40)]
        [Column(TypeName = "char")]
        public string na_cd { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rdesc { get; set; }
    }
}
