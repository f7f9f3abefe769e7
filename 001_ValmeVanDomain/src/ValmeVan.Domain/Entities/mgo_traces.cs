/*
 * Maps rows of the mgo_traces table to an entity whose annotations set the key, a required column
 * and string length limits.
 */
using System;
using System.ComponentModel.DataAnnotations;

using System.ComponentModel.DataAnnotations.Schema;
namespace ValmeVan.Domain.Entities
{
    [Table("mgo_traces")]
    public class mgo_traces
    {
        public Guid TraceId { get; set; }
        /// <summary>
        /// The primary key is NouNumerator, not TraceId, which is an ordinary column.
        /// </summary>
        [Key]
        public long NouNumerator { get; set; }
        public Nullable<long> ImportedNouNumerator { get; set; }
        [StringLength(500)]
        public string NouRegion { get; set; }
        [StringLength(500)]
        public string NouCode { get; set; }
        [StringLength(500)]
        public string NouPlaceId { get; set; }
        public DateTime TraceDate { get; set; }
        public int TraceType { get; set; }
        /// <summary>
        /// Login must be present and holds at most 100 characters, against 500 for the other
        /// strings.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string Login { get; set; }
        [StringLength(500)]
        public string ClientData { get; set; }
        public bool Verified { get; set; }
        public Nullable<TimeSpan> TestTime { get; set; }

    }
}
