using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Сведения об оружии и патронах в заявке
    /// </summary>
    [Table("mgo_lic_or")]
    public class mgo_lic_or
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid Uid { get; set; }

        public Guid UidDoc { get; set; }

        public int CodeGun { get; set; }

        [Required]
        [StringLength(255)]
        public string OrName { get; set; }

        public int OrCount { get; set; }

        public bool IsDeleted { get; set; }
    }
}
