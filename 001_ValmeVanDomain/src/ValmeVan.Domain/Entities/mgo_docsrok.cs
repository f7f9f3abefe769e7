/*
 * Maps the mgo_docsrok table, where a row is identified by the pair tipdoc and pr_task and carries
 * optional year, month and day counts.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace ValmeVan.Domain.Entities {
    [Table("mgo_docsrok")]
    public class mgo_docsrok {
        /// <summary>
        /// Key values are never generated by the database, so the caller must set both parts before
        /// inserting.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short tipdoc { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short pr_task { get; set; }

        public short? ryear { get; set; }

        public short? rmonth { get; set; }

        public short? rday { get; set; }
    }
}
