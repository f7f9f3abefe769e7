/*
 * Entity for the table mgo_dd, keyed by uid, holding two optional document Guids, an optional
 * status date, a 16-bit status value and a navigation to mgo_doc.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    [Table("mgo_dd")]
    public class mgo_dd
    {
        [Key]
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Guid? list_uidoc { get; set; }
        public DateTime? DateStatus { get; set; }
        public Int16 PrStatus { get; set; }

        public virtual mgo_doc mgo_doc { get; set; }
    }
}
