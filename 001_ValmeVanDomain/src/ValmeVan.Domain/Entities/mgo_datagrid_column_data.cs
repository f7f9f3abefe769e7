/*
 * Entity for the table mgo_datagrid_column_data that ties a user, a table name and a selector to
 * an optional header, an enabled flag stored as a bit, and an optional position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    [Table("mgo_datagrid_column_data")]
    public class mgo_datagrid_column_data
    {
        public Int32 Id { get; set; }
        public Guid UserUid { get; set; }
        [Required]
        [StringLength(345)]
        public String TableName { get; set; }
        [Required]
        [StringLength(145)]
        public String SelectorName { get; set; }
        [StringLength(145)]
        public String Header { get; set; }
        [Column(TypeName="bit")]
        public Boolean IsEnabled { get; set; }
        /// <summary>
        /// Nullable, so a row can have no stored position.
        /// </summary>
        public Int32? Order { get; set; }
    }
}
