using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 5 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData5
    {
        public List<dto_doc_kli> KliDocs5 { get; set; }
    }
}
