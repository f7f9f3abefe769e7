using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Документы сотрудников, пакет 6 (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsData6
    {
        public List<dto_doc_kli> KliDocs6 { get; set; }
    }
}
