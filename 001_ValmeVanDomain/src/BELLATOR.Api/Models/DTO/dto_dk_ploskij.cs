/*
 * Property bag with no logic; only uid and PrStatus are non-nullable, so every other property
 * defaults to null.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_dk_ohrobj
    {
        public Guid uid { get; set; }
        public Guid? uidoc { get; set; }
        public Int16? kodkat { get; set; }
        public Int16? vidpp { get; set; }
        public DateTime? datepp { get; set; }
        public Guid? UidKli { get; set; }
        public DateTime? DateStatus { get; set; }
        /// <summary>
        /// Defaults to 0 when unset.
        /// </summary>
        public Int16 PrStatus { get; set; }

    }
}
