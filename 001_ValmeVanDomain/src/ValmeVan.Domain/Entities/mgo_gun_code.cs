using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Коды оружия
    /// </summary>
    [Table("mgo_gun_code")]
    public class mgo_gun_code
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int code_gun { get; set; }

        public int kindgun_code { get; set; }

        public int type_gun_code { get; set; }

        [StringLength(30)]
        public string model_gun_code { get; set; }

        [StringLength(255)]
        public string model_title { get; set; }

        [StringLength(30)]
        public string parent { get; set; }

        public int? calibr_code1 { get; set; }
    }
}
