namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Данные организации для файла лицензии (запрос активации), передаются в xml
    /// </summary>
    public class OrgLicenseData
    {
        /// <summary>
        /// Версия протокола
        /// </summary>
        public string ProtocolVersion { get; set; }

        public bool IsChop { get; set; }

        /// <summary>
        /// Ключ организации (UidUl или UidUvd)
        /// </summary>
        public string KeyOrg { get; set; }

        public string NameFull { get; set; }

        public string NameShort { get; set; }

        /// <summary>
        /// ОГРН
        /// </summary>
        public string BIN { get; set; }

        public string OlrrCode { get; set; }

        public string OlrrRegion { get; set; }

        /// <summary>
        /// Ф.И.О. руководителя
        /// </summary>
        public string DirectorName { get; set; }

        public string ActualAddr { get; set; }

        public string ActualPhone { get; set; }

        public string LegalAddr { get; set; }

        public string LegalPhone { get; set; }

        /// <summary>
        /// Лицензия ЛЧОД/ЛЧДД
        /// </summary>
        public string LicenseInfo { get; set; }

        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Закодированный отпечаток сервера с guid клиента
        /// </summary>
        public string EncodedFingerPrint { get; set; }
    }
}
