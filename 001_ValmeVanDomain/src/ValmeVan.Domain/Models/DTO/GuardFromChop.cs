namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Предмет очереди (заявка)
    /// структура для передачи с НОУ в ГИБДД.
    /// </summary>
    public class GuardFromChop
    {
        /// <summary>
        /// Ид номерка, привязанного к таскам в очереди,
        /// чтобы можно было их сортировать по просьбе менеджера НОУ.
        /// </summary>
        public int GuardNumberId { get; set; }

        /// <summary>
        /// Ид заявки.
        /// </summary>
        public Guid ChopGuardId { get; set; }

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
        public DateTime BirthDay { get; set; }

        /// <summary>
        /// Паспорт: дата выдачи
        /// </summary>
        public DateTime PasspDate { get; set; }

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
        public string CategoryCode { get; set; }

        /// <summary>
        /// НОУ
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// Регион
        /// </summary>
        public string RegionCode { get; set; }

        /// <summary>
        /// Вид пересдачи.
        /// </summary>
        public int VidPp { get; set; }

        /// <summary>
        /// Тип экзамена или сдачи.
        /// </summary>
        public int ExamType { get; set; }

        /// <summary>
        /// Код документа
        /// </summary>
        public string PaspCode { get; set; }

        /// <summary>
        /// Закончил школу где.
        /// </summary>
        public string SchoolNameQu { get; set; }

        /// <summary>
        /// Дата выдачи
        /// </summary>
        public string DateGiveQu { get; set; }

        /// <summary>
        /// Свидетельство серия
        /// </summary>
        public string SvidSerial { get; set; }

        /// <summary>
        /// Свидетельство номер
        /// </summary>
        public string SvidNumber { get; set; }

        /// <summary>
        /// Свидетельство дата выдачи
        /// </summary>
        public string SvidGiveDate { get; set; }

        /// <summary>
        /// Свидетельство кем выдано
        /// </summary>
        public string SvidGiveName { get; set; }

        /// <summary>
        /// Свидетельство где выдано
        /// </summary>
        public string SvidGivePlace { get; set; }

        /// <summary>
        /// Дата регистрации в очереди
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Если в очереди, то нету (Null) это значит, что заявка еще в очереди.
        /// Если не в очереди, то здесь указывается дата присвоения статуса НЕ в очереди.
        /// Для разбора проблемных ситуаций, например, когда заявка ушла из очереди, но не появилась на экзамене
        /// справляемся с помощью полей Status и DateTo можно понять сколько межпроцессные задержки
        /// </summary>
        public DateTime? DateTo { get; set; }

        /// <summary>
        /// Статус
        /// </summary>
        public int Status { get; set; }
    }
}
