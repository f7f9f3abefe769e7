using System;
using System.Collections.Generic;
using Bellator.Api.Models.DTO;

namespace Bellator.Api.Models.UlDTO
{
    /// <summary>
    /// Данные предприятия (часть файла обмена ЛРР - ЧОП)
    /// </summary>
    public class UlData
    {
        public string SessionKey { get; set; }
        public string ProgramVersion { get; set; }
        public int ExchangeProtocolVersion { get; set; }
        public DateTime UploadDate { get; set; }
        public dto_ul Ul { get; set; }
        public List<dto_address_ul> UlAddresses { get; set; }
        public List<dto_doc_ul> UlDocs { get; set; }
        public List<dto_dd_ul> UlDocDd { get; set; }
        public List<dto_dg_ul> UlDocDg { get; set; }
        public List<dto_dh_ul> UlDocDh { get; set; }
        public List<dto_dk_ul> UlDocDk { get; set; }
        public List<dto_docrekv_ul> UlDocRekv { get; set; }
        public List<dto_po_ul> UlDocPo { get; set; }
        public List<dto_plata_doc_ul> UlPlataDoc { get; set; }
        public List<dto_lic_or_ul> UlDocLicOr { get; set; }
    }
}
