using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Учредители (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class UchData
    {
        public List<dto_uch> Uch { get; set; }
        public List<dto_address_uch> UchAddresses { get; set; }
    }
}
