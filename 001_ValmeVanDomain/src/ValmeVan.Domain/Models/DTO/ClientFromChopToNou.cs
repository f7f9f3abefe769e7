namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Передаваемая структура с НОУ в ГИБДД при создании экзамена.
    /// </summary>
    public class ClientFromChopToNou
    {
        /// <summary>
        /// Фамилия
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Отчество
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// Пол
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime? BirthDay { get; set; }

        /// <summary>
        /// Паспорт: дата выдачи
        /// </summary>
        public DateTime? PasspDate { get; set; }

        /// <summary>
        /// Паспорт: серия
        /// </summary>
        public string PasspSer { get; set; }

        /// <summary>
        /// Паспорт: номер
        /// </summary>
        public string PasspNumber { get; set; }

        /// <summary>
        /// Паспорт: кем выдан
        /// </summary>
        public string PasspEmit { get; set; }

        /// <summary>
        /// Справка: дата выдачи
        /// </summary>
        public DateTime? MedDate { get; set; }

        /// <summary>
        /// Справка: серия
        /// </summary>
        public string MedSer { get; set; }

        /// <summary>
        /// Справка: номер
        /// </summary>
        public string MedNumber { get; set; }

        /// <summary>
        /// Справка: кем выдана
        /// </summary>
        public string MedEmit { get; set; }

        /// <summary>
        /// Удостоверел: где выдано
        /// </summary>
        public string SpecTrainPlace { get; set; }

        /// <summary>
        /// Удостоверел: серия
        /// </summary>
        public string SpecTrainSer { get; set; }

        /// <summary>
        /// Удостоверел: номер
        /// </summary>
        public string SpecTrainNumber { get; set; }

        /// <summary>
        /// Удостоверел: комиссия
        /// </summary>
        public string SpecTrainDocName { get; set; }

        /// <summary>
        /// Адрес рождения: регион
        /// </summary>
        public string BirthPlaceRegion { get; set; }

        /// <summary>
        /// Адрес рождения: район
        /// </summary>
        public string BirthPlaceArea { get; set; }

        /// <summary>
        /// Адрес рождения: город
        /// </summary>
        public string BirthPlaceLocality { get; set; }

        /// <summary>
        /// Адрес регистрации: регион
        /// </summary>
        public string RegAddrRegion { get; set; }

        /// <summary>
        /// Адрес регистрации: район
        /// </summary>
        public string RegAddrArea { get; set; }

        /// <summary>
        /// Адрес регистрации: город
        /// </summary>
        public string RegAddrLocality { get; set; }

        /// <summary>
        /// Адрес регистрации: улица
        /// </summary>
        public string RegAddrStreet { get; set; }

        /// <summary>
        /// Адрес регистрации: дом
        /// </summary>
        public string RegAddrHouse { get; set; }

        /// <summary>
        /// Адрес регистрации: корпус
        /// </summary>
        public string RegAddrBld { get; set; }

        /// <summary>
        /// Адрес регистрации: строение
        /// </summary>
        public string RegAddrHousing { get; set; }

        /// <summary>
        /// Адрес регистрации: село
        /// </summary>
        public string RegAddrBarony { get; set; }

        /// <summary>
        /// Адрес регистрации: микрорай
        /// </summary>
        public string RegAddrMicroDistrict { get; set; }

        /// <summary>
        /// Адрес регистрации: квартира
        /// </summary>
        public string RegAddrFlat { get; set; }

        /// <summary>
        /// Адрес регистрации: телефон
        /// </summary>
        public string RegAddrPhone { get; set; }

        /// <summary>
        /// Категория
        /// </summary>
        public short? CategoryCode { get; set; }

        /// <summary>
        /// НОУ
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// Регион
        /// </summary>
        public string RegionCode { get; set; }

        /// <summary>
        /// Код УВД
        /// </summary>
        public string UvdCode { get; set; }
    }
}
