/*
 * Maps the mgo_region_v table for Entity Framework, with one record per na_cd. Each record holds a
 * further code na_cd_pre, a sort value, two date bounds dt1 and dt2, several fixed-width text
 * fields and two small integer codes.
 */
namespace ValmeVan.Domain.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_region_v")]
    public class mgo_region_v
    {
        /// <summary>
        /// Key column of type char(40), so shorter values come back padded with trailing spaces,
        /// which matters when comparing them in memory.
        /// </summary>
        [StringLength(40)]
        [Key]
        [Column(TypeName = "char")]
        public string na_cd { get; set; }

        [StringLength(40)]
        [Column(TypeName = "char")]
        public string na_cd_pre { get; set; }

        public short? na_cd_sort { get; set; }

        /// <summary>
        /// Stored as a date type, so any time part of dt1 or dt2 is not kept.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? dt1 { get; set; }

        [Column(TypeName = "date")]
        public DateTime? dt2 { get; set; }

        [StringLength(10)]
        [Column(TypeName = "char")]
        public string rprefix { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rdesc { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rcenter { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string rcode { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string rzone { get; set; }

        public short? p_tip { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rnote { get; set; }

        public short? obl_cd { get; set; }
    }
}
