/*
 * Entity Framework entity for table mgo_np, keyed by UidNp, holding nullable counts and a decimal
 * rate, with a virtual navigation to mgo_ul.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    [Table("mgo_np")]
    public class mgo_np
    {
        public int kindgun_code { get; set; }
        [Key]
        public Guid UidNp { get; set; }
        public Guid? UidUl { get; set; }
        public int? cnt_gun { get; set; }
        public int? cnt_humanr { get; set; }
        public decimal? r_norma { get; set; }

        /// <summary>
        /// Maps to a one-character fixed-width char column; StringLength enforces that limit on
        /// validation.
        /// </summary>
        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_norma { get; set; }

        public virtual mgo_ul mgo_ul { get; set; }
    }
}
