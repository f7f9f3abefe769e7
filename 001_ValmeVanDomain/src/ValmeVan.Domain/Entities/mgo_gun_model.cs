/*
 * Maps mgo_gun_model, a table of weapon models keyed only by their code.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities {
    ///<summary>
    /// Модели оружия
    ///</summary>
    [Table("mgo_gun_model")]
    public class mgo_gun_model {
        /// <summary>
        /// The key is a fixed-width char(30) column, so stored codes are padded with spaces.
        /// </summary>
        [Column(TypeName = "char")]
        [StringLength(30)]
        [Key]
        public string code { get; set; }
    }
}
