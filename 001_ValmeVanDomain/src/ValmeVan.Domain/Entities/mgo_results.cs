/*
 * Maps the mgo_results table, one row per UidResult. Each row links a client, question, answer and
 * user by id to a test number and date, pass flags for theory and several practice kinds, and a
 * protocol serial, number and date. Navigation properties reach the related client and document
 * rows.
 */
namespace ValmeVan.Domain.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("mgo_results")]
    public class mgo_results
    {
        /// <summary>
        /// Nullable and not the key; rows are identified by UidResult instead.
        /// </summary>
        public int? pk_ResultId { get; set; }

        [Key]
        public Guid UidResult { get; set; }

        public Guid UidClient { get; set; }

        public int fk_ClientId { get; set; }

        public int TestNumber { get; set; }

        [Column(TypeName = "date")]
        public DateTime TestDate { get; set; }

        public int fk_QuestionId { get; set; }

        public int fk_AnswerId { get; set; }

        public bool? IsPracticPassed { get; set; }

        public bool IsRightAnswer { get; set; }

        public int fk_UserId { get; set; }

        /// <summary>
        /// Required with a 20-character cap, so validation rejects null or longer values before
        /// saving.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string RankResult { get; set; }

        public bool? IsSpecPracticPassed { get; set; }

        public bool IsTheoryPassed { get; set; }

        public bool? IsGrajdPracticPassed { get; set; }

        public bool IsTrainingModeResult { get; set; }

        public bool? IsPeriodicCheckResult { get; set; }

        public int? VidPpResult { get; set; }

        public int? TicketNumber { get; set; }

        public int ResultType { get; set; }

        /// <summary>
        /// Fixed-width char(30) and required, so stored values may carry trailing spaces up to 30
        /// characters.
        /// </summary>
        [Required]
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string ProtocolSerial { get; set; }

        [Required]
        [StringLength(30)]
        [Column(TypeName = "char")]
        public string ProtocolNumber { get; set; }

        [Column(TypeName = "date")]
        public DateTime ProtocolDate { get; set; }

        [StringLength(30)]
        public string RegionResult { get; set; }

        [StringLength(30)]
        public string NouCodeResult { get; set; }

        public bool IsActiveResult { get; set; }

        public bool IsDocCreated { get; set; }

        public Guid? protocol_id { get; set; }

        public Guid? UidUvd { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework can load the related row on first access when lazy loading
        /// is enabled.
        /// </summary>
        public virtual mgo_clients mgo_clients { get; set; }

        public virtual mgo_doc mgo_doc { get; set; }
    }
}
