/*
 * Maps mgo_set_np, giving an optional r_norma for each kindgun_code.
 */
namespace ValmeVan.Domain.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_set_np")]
    public class mgo_set_np
    {
        /// <summary>
        /// With None set, the int key is not an identity column, so callers must supply
        /// kindgun_code.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int kindgun_code { get; set; }

        public decimal? r_norma { get; set; }
    }
}
