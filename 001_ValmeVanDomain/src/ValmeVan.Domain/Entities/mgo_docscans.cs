using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Сканы документов
    /// </summary>
    [Table("mgo_docscans")]
    public class mgo_docscans
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UidScan { get; set; }

        public Guid ParentUid { get; set; }

        public byte ParentType { get; set; }

        public short ProgType { get; set; }

        public DateTime DateAdd { get; set; }

        public DateTime? DateEdit { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string LoginEdit { get; set; }

        public short? PrStatus { get; set; }

        public DateTime? DateStatus { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string LoginStatus { get; set; }

        public int DocType { get; set; }

        [StringLength(256)]
        public string FileName { get; set; }

        [StringLength(6)]
        public string FileExtension { get; set; }

        public byte[] Content { get; set; }

        [StringLength(50)]
        public string FioAddEdit { get; set; }

        [StringLength(50)]
        public string FioStatus { get; set; }
    }
}
