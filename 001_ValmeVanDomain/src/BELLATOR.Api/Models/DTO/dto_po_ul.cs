/*
 * Holds one record's values as public auto-properties with no logic. Only uidoc is a non-nullable
 * value type, and every other member may be null.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_po_ul
    {
        public System.Guid uidoc { get; set; }
        public Nullable<short> tip { get; set; }
        public string textprov { get; set; }
        public string kemprov { get; set; }
        public string rezultat { get; set; }
        public Nullable<System.DateTime> datekontr { get; set; }
        public string prinmeri { get; set; }
        public Nullable<short> rezult_cd { get; set; }
        public string pr_predupr { get; set; }
        public Nullable<short> po_target { get; set; }
    }
}
