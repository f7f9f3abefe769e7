using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 3 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData3
    {
        public List<dto_doc_kli> KliDocs3 { get; set; }
    }
}
