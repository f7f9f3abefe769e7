using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Шаблоны печатных документов
    /// </summary>
    [Table("mgo_shablons")]
    public class mgo_shablons
    {
        [Key]
        [StringLength(100)]
        public string namefile { get; set; }

        [StringLength(50)]
        public string tbname { get; set; }

        [StringLength(255)]
        public string namedoc { get; set; }

        public short? tipdoc { get; set; }

        public short? tipshablon { get; set; }

        public bool? arc { get; set; }

        public bool? pr_chop { get; set; }

        public bool? pr_bellator { get; set; }

        public bool? pr_license { get; set; }

        public bool? pr_PoliceDepartment { get; set; }
    }
}
