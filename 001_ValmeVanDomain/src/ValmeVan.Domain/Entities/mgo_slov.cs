using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Общий словарь
    /// </summary>
    [Table("mgo_slov")]
    public class mgo_slov
    {
        /// <summary>
        /// Номер словаря
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short nomsl { get; set; }

        /// <summary>
        /// Значение
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short valsl { get; set; }

        [StringLength(255)]
        public string rdesc { get; set; }

        [StringLength(500)]
        public string rdescf { get; set; }

        [StringLength(50)]
        public string grup { get; set; }

        public short? rcode { get; set; }

        public bool arc { get; set; }

        public bool? pr_chop { get; set; }

        public bool? pr_bellator { get; set; }

        public bool? pr_license { get; set; }

        public bool? pr_PoliceDepartment { get; set; }

        [StringLength(255)]
        public string prim { get; set; }
    }
}
