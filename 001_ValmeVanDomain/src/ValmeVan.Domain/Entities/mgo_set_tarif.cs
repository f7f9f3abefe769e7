/*
 * Maps mgo_set_tarif, where an optional r_sum is found by tipdoc, dt1, pr_task, doc_status and
 * reason together; dt2 lies outside the key.
 */
namespace ValmeVan.Domain.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_set_tarif")]
    public class mgo_set_tarif
    {
        /// <summary>
        /// First of a five-part composite key. Column Order 0 to 4 fixes the order Entity Framework
        /// expects key values in, as in Find(tipdoc, dt1, pr_task, doc_status, reason).
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short tipdoc { get; set; }

        [Key]
        [Column(Order = 1, TypeName = "date")]
        public DateTime dt1 { get; set; }

        [Column(TypeName = "date")]
        public DateTime? dt2 { get; set; }

        [Key]
        [Column(Order = 2)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short pr_task { get; set; }

        [Key]
        [Column(Order = 3)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short doc_status { get; set; }

        public decimal? r_sum { get; set; }

        [Key]
        [Column(Order = 4)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short reason { get; set; }
    }
}
