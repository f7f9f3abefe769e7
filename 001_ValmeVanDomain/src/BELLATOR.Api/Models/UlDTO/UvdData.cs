using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Данные ЛРР (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class UvdData
    {
        public List<dto_uvd> Uvd { get; set; }
        public List<dto_address_uvd> UvdAddresses { get; set; }
        public List<dto_docset> UvdDocsets { get; set; }
        public List<dto_workers> Users { get; set; }
    }
}
