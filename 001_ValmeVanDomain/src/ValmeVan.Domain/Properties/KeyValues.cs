using System;

// Коды справочников, с которыми работает ClientCopyService. Значения взяты из числовых литералов соседнего кода
// (EmployesFacade: организации 107 и 3; StatusFacade/CreateCards: лицензия 8, удостоверение 15; DocumentsFacade: приказ о приеме 68)
// и словаря mgo_slov; где соседний код числа не называет, код выбран свободный.
namespace ValmeVan.Domain.Properties
{
    /// <summary>
    /// Статусы записей (pr_status)
    /// </summary>
    public enum PrStatus
    {
        Новый = 1,
        Удален = 2
    }

    /// <summary>
    /// Статусы документов (mgo_doc.doc_status)
    /// </summary>
    public enum DocStatus
    {
        Активен = 1
    }

    /// <summary>
    /// Владелец документа (ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum ParentTypes
    {
        Клиент = 4
    }

    /// <summary>
    /// Признак задачи (mgo_doc.pr_task)
    /// </summary>
    public enum IsTask
    {
        ЛРР = 1
    }

    /// <summary>
    /// Вид лицензии (mgo_doc.MedForma у лицензии)
    /// </summary>
    public enum DocLicenseKind
    {
        ЧО = 1,
        ЧД = 2,
        ЧС = 3
    }

    /// <summary>
    /// Типы организаций (mgo_ul.tiporg)
    /// </summary>
    public enum OrgKind
    {
        Чохр = 3,
        ЧОО = 107
    }

    /// <summary>
    /// Типы документов (mgo_doc.tipdoc)
    /// </summary>
    public static class DocTypes
    {
        /// <summary>
        /// Документы сотрудника
        /// </summary>
        public enum ТД
        {
            Заявление_о_частной_охранной_деятельности = 5,
            Лицензия = 8,
            Удостоверение = 15,
            Свидетельство_о_наличии_подготовленных_кадров = 55,
            Документ_о_приеме = 68,
            Трудовой_договор = 70,
            Трудовая_книжка = 71,
            Номенклатура_дел = 72,
            Штатное_расписание = 73,
            Выписка_из_ЕГРЮЛ = 74
        }
    }

    public static class EnumValueExtensions
    {
        /// <summary>
        /// Числовое значение элемента перечисления
        /// </summary>
        public static int ToValue(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
