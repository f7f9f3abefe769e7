using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Данные клиента из ЧОП (при выгрузке в ЛРР)
    /// </summary>
    [Serializable]
    public class DataFromChopToBellator: IResultWithFileName
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Версия ПО
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Организация (ЧОП)
        /// </summary>
        public mgo_ul Org { get; set; }

        /// <summary>
        /// Ключ первоначального клиента (ЧОП)
        /// </summary>
        public string KeyKli { get; set; }

        /// <summary>
        /// Ключ объекта (ЧОП)
        /// </summary>
        public string KeyOhrObj { get; set; }

        /// <summary>
        /// Сотрудник
        /// </summary>
        public mgo_kli Employee { get; set; }

        /// <summary>
        /// Охраняемый объект
        /// </summary>
        public mgo_ohrobj SecuredObject { get; set; }

        /// <summary>
        /// Руководитель ЧОХ
        /// </summary>
        public mgo_kli SecuredObjectHead { get; set; }

        /// <summary>
        /// Адреса
        /// </summary>
        public List<mgo_address> Addresses { get; set; }

        /// <summary>
        /// Документы
        /// </summary>
        public List<mgo_doc> Docs { get; set; }

        /// <summary>
        /// Приложение документов
        /// </summary>
        public List<mgo_dd> DdDocs { get; set; }

        /// <summary>
        /// Держатели дел
        /// </summary>
        public List<mgo_dh> DhDocs { get; set; }

        /// <summary>
        /// Вырезка из приказа
        /// </summary>
        public List<mgo_dk> DkDocs { get; set; }

        /// <summary>
        /// Поручения
        /// </summary>
        public List<mgo_po> PoDocs { get; set; }

        /// <summary>
        /// Проекты документов
        /// </summary>
        public List<mgo_docrekv> DocrekvDocs { get; set; }

        /// <summary>
        /// Услуги
        /// </summary>
        public List<mgo_services> Services { get; set; }

        /// <summary>
        /// Примечания
        /// </summary>
        public List<mgo_prim> Annotations { get; set; }
    }
}
