using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 4 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData4
    {
        public List<dto_doc_kli> KliDocs4 { get; set; }
    }
}
