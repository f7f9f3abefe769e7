/*
 * Entity Framework maps this class to the mgo_docset table: each row has a GUID key and may point
 * to one mgo_uvd entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace ValmeVan.Domain.Entities {
    [Table("mgo_docset")]
    public class mgo_docset {
        public short tip { get; set; }

        [Key]
        public Guid UidDocset { get; set; }

        public Guid? UidUvd { get; set; }

        [StringLength(255)]
        public string vl { get; set; }

        /// <summary>
        /// Being virtual lets Entity Framework load this related row lazily.
        /// </summary>
        public virtual mgo_uvd mgo_uvd { get; set; }
    }
}
