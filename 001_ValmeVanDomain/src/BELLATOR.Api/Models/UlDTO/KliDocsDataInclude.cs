using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Подчинённые документов сотрудников (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliDocsDataInclude
    {
        public List<dto_dg_kli> KliDocDg { get; set; }
        public List<dto_docrekv_kli> KliDocRekv { get; set; }
        public List<dto_plata_doc_kli> KliPlataDoc { get; set; }
    }
}
