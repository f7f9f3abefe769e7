namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Резервная копия базы
    /// </summary>
    public class BackupInfo
    {
        /// <summary>
        /// Имя резервной копии
        /// </summary>
        public string BackupName { get; set; }
    }
}
