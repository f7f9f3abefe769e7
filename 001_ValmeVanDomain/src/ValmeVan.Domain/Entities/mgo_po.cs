using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Проверка по документу (одна на документ, ключ uidoc)
    /// </summary>
    [Table("mgo_po")]
    public class mgo_po
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid uidoc { get; set; }

        public short? tip { get; set; }

        [StringLength(1000)]
        public string textprov { get; set; }

        [StringLength(255)]
        public string kemprov { get; set; }

        [StringLength(1000)]
        public string rezultat { get; set; }

        [Column(TypeName = "date")]
        public DateTime? datekontr { get; set; }

        [StringLength(1000)]
        public string prinmeri { get; set; }

        public short? rezult_cd { get; set; }

        [StringLength(1)]
        [Column(TypeName = "char")]
        public string pr_predupr { get; set; }

        public short? po_target { get; set; }

        public virtual mgo_doc mgo_doc { get; set; }
    }
}
