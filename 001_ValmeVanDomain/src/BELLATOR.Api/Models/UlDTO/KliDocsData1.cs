using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 1 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData1
    {
        public List<dto_doc_kli> KliDocs1 { get; set; }
    }
}
