using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Матчасть, указанная в документе
    /// </summary>
    [Table("mgo_dg")]
    public class mgo_dg
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uid { get; set; }

        public Guid? uidoc { get; set; }

        public Guid? UidKxoor { get; set; }

        public DateTime? DateStatus { get; set; }

        public short PrStatus { get; set; }
    }
}
