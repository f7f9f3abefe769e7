/*
 * Plain data holder: non-nullable tip and UidDocset, optional UidUvd, string vl; no logic.
 */
using System;

namespace Bellator.Api.Models.DTO
{
    public class dto_docset
    {
        public Int16 tip { get; set; }
        public Guid UidDocset { get; set; }
        public Guid? UidUvd { get; set; }
        public string vl { get; set; }
    }
}
