using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Охраняемый объект, указанный в документе
    /// </summary>
    [Table("mgo_dh")]
    public class mgo_dh
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uid { get; set; }

        public Guid? uidoc { get; set; }

        public Guid? UidOhrobj { get; set; }

        public DateTime? DateStatus { get; set; }

        public short PrStatus { get; set; }
    }
}
