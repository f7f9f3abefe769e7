using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь улиц по отделам полиции
    /// </summary>
    [Table("mgo_slstrmom")]
    public class mgo_slstrmom
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int nom_ozom { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(20)]
        public string mo_kod { get; set; }

        [StringLength(255)]
        public string chet { get; set; }

        [StringLength(255)]
        public string nechet { get; set; }

        /// <summary>
        /// Отдел полиции (заполняется в StreetsRepository)
        /// </summary>
        [NotMapped]
        public mgo_slvnmo DepName { get; set; }

        /// <summary>
        /// Полное наименование для списка (заполняется в StreetsRepository)
        /// </summary>
        [NotMapped]
        public string FullName { get; set; }
    }
}
