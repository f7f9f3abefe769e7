/*
 * Maps the mgo_gun_calibr lookup table of weapon calibres, with a code, a synonym and a
 * one-character type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities {
    ///<summary>
    /// Калибры оружия
    ///</summary>
    [Table("mgo_gun_calibr")]
    public class mgo_gun_calibr {
        /// <summary>
        /// The database does not generate this number, so new rows need it set explicitly.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int rnumber { get; set; }

        /// <summary>
        /// Fixed-width char columns pad shorter values with trailing spaces when stored.
        /// </summary>
        [Column(TypeName="char")]
        [StringLength(20)]
        public string code { get; set; }

        [Column(TypeName="char")]
        [StringLength(20)]
        public string sinonim { get; set; }

        [Column(TypeName="char")] 
        [StringLength(1)]
        public string rtype { get; set; }
    }
}
