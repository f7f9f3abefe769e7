namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Сформированный файл
    /// </summary>
    public class FileData
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Содержимое файла
        /// </summary>
        public byte[] FileBytes { get; set; }
    }
}
