using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// КХО (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class KxoData
    {
        public List<dto_kxo> Kxo { get; set; }
        public List<dto_address_kxo> KxoAddresses { get; set; }
        public List<dto_doc_kxo> KxoDocs { get; set; }
        public List<dto_kxo_or> KxoOr { get; set; }
        public List<dto_dk_kxo> KxoDocDk { get; set; }
        public List<dto_plata_doc_kxo> KxoPlataDoc { get; set; }
        public List<dto_lic_or_kxo> KxoDocLicOr { get; set; }
    }
}
