namespace ValmeVan.Domain.Models
{
    using System;
    using System.Collections.Generic;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Models.Enums;

    /// <summary>
    /// Данные выгрузки ЧОП (файл .4op)
    /// </summary>
    public class ChopData
    {
        /// <summary>
        /// Версия протокола обмена
        /// </summary>
        public int ExchangeProtocolVersion { get; set; }

        /// <summary>
        /// Тип программы, из которой выгружено
        /// </summary>
        public ProgramTypes UploadProgramType { get; set; }

        /// <summary>
        /// Дата выгрузки
        /// </summary>
        public DateTime UploadDate { get; set; }

        /// <summary>
        /// Скрипт создания таблиц временной базы
        /// </summary>
        public string CreateTablesScript { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public mgo_ul Org { get; set; }

        /// <summary>
        /// ЛРР организации
        /// </summary>
        public mgo_uvd Uvd { get; set; }

        /// <summary>
        /// Пользователи ЛРР
        /// </summary>
        public List<mgo_workers> Users { get; set; }

        /// <summary>
        /// Адреса ЛРР
        /// </summary>
        public List<mgo_address> UvdAddresses { get; set; }

        /// <summary>
        /// Документы ЛРР
        /// </summary>
        public List<mgo_doc> UvdDocs { get; set; }

        /// <summary>
        /// Примечания ЛРР
        /// </summary>
        public List<mgo_prim> UvdPrims { get; set; }
    }
}
