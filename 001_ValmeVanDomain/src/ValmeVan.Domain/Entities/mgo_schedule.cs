/*
 * Maps mgo_schedule as named, dated entries; Id is the key by naming convention, and Name is
 * required, at most 100 characters.
 */
namespace ValmeVan.Domain.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_schedule")]
    public class mgo_schedule
    {
        public Guid Id { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        public DateTime Date { get; set; }
    }
}
