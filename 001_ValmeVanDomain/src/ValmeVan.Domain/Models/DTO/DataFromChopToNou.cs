namespace ValmeVan.Domain.Models.DTO
{
    using ValmeVan.Domain.Services;

    /// <summary>
    /// Передаваемая структура из ГИБДД в НОУ при создании экзамена.
    /// </summary>
    public class DataFromChopToNou : IResultWithFileName
    {
        /// <summary>
        /// Имя файла.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Версия ПО.
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Строка с XML структурой.
        /// </summary>
        public string XmlString { get; set; }

        /// <summary>
        /// Клиент НОУ для которого передаются данные.
        /// </summary>
        public ClientFromChopToNou Client { get; set; }
    }
}
