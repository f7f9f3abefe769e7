using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы охраняемых объектов (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class OhrobjDocsData
    {
        public List<dto_doc_ohrobj> OhrobjDocs { get; set; }
        public List<dto_dk_ohrobj> OhrobjDocDk { get; set; }
    }
}
