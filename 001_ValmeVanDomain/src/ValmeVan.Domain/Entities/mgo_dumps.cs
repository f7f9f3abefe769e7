/*
 * Maps mgo_dumps rows, each holding a required file path and the required binary contents stored
 * with it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    [Table("mgo_dumps")]
    public class mgo_dumps {
        /// <summary>
        /// Used as the key by naming convention.
        /// </summary>
        public int id { get; set; }

        [Required]
        [StringLength(245)]
        public string file_path { get; set; }

        [Required]
        public byte[] data { get; set; }
    }
}
