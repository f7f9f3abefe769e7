namespace ValmeVan.Domain.Models.DTO
{
    /// <summary>
    /// Код доступа ЧОП
    /// </summary>
    public class AccessCode
    {
        /// <summary>
        /// Номер ЧОП
        /// </summary>
        public string ChopNum { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }
    }
}
