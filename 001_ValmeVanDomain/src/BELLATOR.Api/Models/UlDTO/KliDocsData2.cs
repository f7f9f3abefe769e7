using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 2 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData2
    {
        public List<dto_doc_kli> KliDocs2 { get; set; }
    }
}
