/*
 * Maps mgo_settings as name-value pairs with an optional description; Id is the key by naming
 * convention.
 */
namespace ValmeVan.Domain.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_settings")]
    public class mgo_settings
    {
        public int Id { get; set; }

        [Required]
        [StringLength(300)]
        public string PropertyName { get; set; }

        /// <summary>
        /// Length limit set far above the 300 allowed for PropertyName, so long values fit.
        /// </summary>
        [StringLength(1073741823)]
        public string PropertyValue { get; set; }

        [StringLength(300)]
        public string Description { get; set; }
    }
}
