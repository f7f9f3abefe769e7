using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Сотрудники предприятия (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KliData
    {
        public List<dto_kli> Kli { get; set; }
        public List<dto_address_kli> KliAddresses { get; set; }
    }
}
