/*
 * Holds one param/vl pair tied to an optional uidoc Guid, with no logic.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_docrekv_kli
    {
        public Guid? uidoc { get; set; }
        public Int16 param { get; set; }
        public string vl { get; set; }
    }
}
