using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Дополнительные реквизиты документа (uidoc + param)
    /// </summary>
    [Table("mgo_docrekv")]
    public class mgo_docrekv
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uidoc { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short param { get; set; }

        [StringLength(255)]
        public string vl { get; set; }

        public virtual mgo_doc mgo_doc { get; set; }
    }
}
