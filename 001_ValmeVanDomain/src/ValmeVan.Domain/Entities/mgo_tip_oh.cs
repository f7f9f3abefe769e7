using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Типы объектов охраны
    /// </summary>
    [Table("mgo_tip_oh")]
    public class mgo_tip_oh
    {
        [Key]
        [StringLength(40)]
        [Column(TypeName = "char")]
        public string icode { get; set; }

        [StringLength(40)]
        [Column(TypeName = "char")]
        public string icode_pre { get; set; }

        [StringLength(255)]
        public string namekrat { get; set; }

        [StringLength(500)]
        public string namefull { get; set; }
    }
}
