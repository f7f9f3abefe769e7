namespace ValmeVan.Domain.Models
{
    using System;

    /// <summary>
    /// Настройки загрузки из АИПС «Оружие» и выгрузки в неё
    /// </summary>
    public class AipsOrujieData
    {
        /// <summary>
        /// Файл XML из АИПС для загрузки
        /// </summary>
        public string FileNameXmlAips { get; set; }

        /// <summary>
        /// Выгружать изменения с даты
        /// </summary>
        public DateTime? DateFrom { get; set; }

        /// <summary>
        /// Количество ЮЛ в одном файле выгрузки
        /// </summary>
        public int UlByFile { get; set; }
    }
}
