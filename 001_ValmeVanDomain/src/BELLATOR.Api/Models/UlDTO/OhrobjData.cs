using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Охраняемые объекты (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class OhrobjData
    {
        public List<dto_ohrobj> Ohrobj { get; set; }
        public List<dto_address_ohrobj> OhrobjAddresses { get; set; }
        public List<dto_ohrobj_or> OhrobjOr { get; set; }
    }
}
