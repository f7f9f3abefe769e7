using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// История изменений (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class UpdateHistoryData
    {
        public List<dto_update_history> UpdateHistory { get; set; }
    }
}
