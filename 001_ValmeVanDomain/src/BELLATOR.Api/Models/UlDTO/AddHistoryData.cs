using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// История добавлений (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class AddHistoryData
    {
        public List<dto_add_history> AddHistory { get; set; }
    }
}
