// Коды справочников, с которыми работает пересчет признаков сотрудников (RecalcWithGunFlagForClientsService).
// Значения взяты из числовых литералов соседнего кода (EmployesFacade, StatusFacade, DocumentsFacade, DeleteFacade,
// ExamBookingService) и словаря mgo_slov; где соседний код числа не называет, код выбран свободный.
namespace ValmeVan.Domain.Models.Static
{
    /// <summary>
    /// Типы документов (mgo_doc.tipdoc)
    /// </summary>
    public static class Docs
    {
        /// <summary>Приглашение на периодическую проверку (082)</summary>
        public const short Letter082 = 1;
        /// <summary>Предписание (122)</summary>
        public const short Letter122 = 5;
        /// <summary>Предписание (122), ЧОП</summary>
        public const short Letter122Chop = 6;
        /// <summary>Приглашение на периодическую проверку (082), ЧОП</summary>
        public const short Letter082Chop = 7;
        /// <summary>Направление на освидетельствование</summary>
        public const short LetterOsvid = 9;
        /// <summary>Паспорт</summary>
        public const short PaspOsnoy = 11;
        /// <summary>Личная карточка охранника</summary>
        public const short LkoCh = 14;
        /// <summary>Удостоверение частного охранника</summary>
        public const short Udlo = 15;
        /// <summary>Разрешение на оружие (РСЛа)</summary>
        public const short EtapVipOruj = 16;
        /// <summary>Диплом (свидетельство) об обучении</summary>
        public const short DiplomCh = 40;
        /// <summary>Свидетельство о квалификации</summary>
        public const short Svid = 55;
        /// <summary>Приказ о приеме на работу</summary>
        public const short Priem = 68;
        /// <summary>Приказ об увольнении</summary>
        public const short Uvolnenie = 69;
        /// <summary>Справка об отсутствии судимости</summary>
        public const short Parfum = 205;
        /// <summary>Справка об отсутствии судимости (краткая)</summary>
        public const short ParfumSmall = 206;
        /// <summary>Медицинское заключение</summary>
        public const short Spravka086u = 217;
    }

    /// <summary>
    /// Статусы документов (mgo_doc.doc_status)
    /// </summary>
    public static class StatusDoc
    {
        public const short Действ = 1;
        public const short Проект = 12;
        public const short СнятСУчета = 14;
    }

    /// <summary>
    /// Статусы сотрудников (mgo_kli.pr_status)
    /// </summary>
    public static class StatusWorkEnum
    {
        public const short Работает = 1;
        public const short биВБазе = 2;
        public const short Дополнить = 11;
        public const short Уволен = 12;
    }

    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public static class TypeAdrEnum
    {
        public const short ДляРегистрации = 5;
        public const short Проживание = 8;
    }

    /// <summary>
    /// Статусы записей (pr_status)
    /// </summary>
    public static class PrStatus
    {
        public const short Действ = 1;
    }

    /// <summary>
    /// Типы организаций (mgo_ul.tiporg)
    /// </summary>
    public static class TipOrg
    {
        public const short Чоп = 107;
        public const short Госсектор = 115;
        public const short НЕкоммерц = 120;
        public const short Перевозка = 121;
    }

    /// <summary>
    /// Формы медицинских справок (mgo_doc.MedForma)
    /// </summary>
    public static class MedForma
    {
        public const short STANDART = 1;
        public const short ALL = 2;
        public const short _701 = 3;
    }

    /// <summary>
    /// Условия оплаты (mgo_kli.dolg)
    /// </summary>
    public static class TypeDebt
    {
        public const short Контр = 2;
        public const short Кредит = 7;
        public const short Code1 = 8;
        public const short Code2 = 9;
    }
}
