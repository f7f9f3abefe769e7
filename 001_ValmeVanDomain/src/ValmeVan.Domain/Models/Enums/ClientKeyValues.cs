// Коды, которые проверяет клиент (DetailsBaseViewModel, EditDocumentsViewModel, EditAddressesViewModel).
// Значения взяты из числовых литералов соседнего кода: статусы записей - ChangeStatusViewModel и вкладки списков
// (1 - действует, 2 - регистрация, 3 - архив, 8 - архив (ош. запись)); реквизиты документа - EditDocumentsViewModel
// и T46/T47DataSource (1, 4, 8, 9, 10); акты ПП 24 и 35, РСЛа 4 - EmployesFacade и DocumentsBaseViewModel;
// удостоверение 15 - StatusFacade; коды с числом в имени имеют это число; где соседний код числа не называет, код выбран свободный.
namespace ValmeVan.Domain.Models.Enums
{
    /// <summary>
    /// Типы документов (mgo_doc.tipdoc)
    /// </summary>
    public enum TipDocKeyKeyTypes : short
    {
        /// <summary>
        /// РСЛа
        /// </summary>
        AnnualReport = 4,
        /// <summary>
        /// Удостоверение частного охранника
        /// </summary>
        Udlo = 15,
        /// <summary>
        /// Акт периодической проверки
        /// </summary>
        OPW = 24,
        /// <summary>
        /// Акт периодической проверки (повторный)
        /// </summary>
        OPK = 35,
        OPF = 41,
        OPR = 42,
        OPI = 43,
        SE_ganjaEgypt = 44,
        KKxO_300 = 300
    }

    /// <summary>
    /// Статусы записей (pr_status)
    /// </summary>
    public enum StatusCodes : short
    {
        StatusNone = 1,
        StatusEditing = 2,
        StatusArhiv = 3,
        StatusArhivError = 8
    }

    /// <summary>
    /// Признак задачи документа (mgo_doc.pr_task)
    /// </summary>
    public enum IsDocumentInTask : short
    {
        InTask = 1
    }

    /// <summary>
    /// Реквизиты документа (mgo_docrekv.param)
    /// </summary>
    public enum RekvTypeEnum : short
    {
        CheckedObject = 1,
        Addinfo = 4,
        UdcoRecipient = 8,
        UdcoUsername = 9,
        UdcoPlace = 10
    }

    /// <summary>
    /// Типы организаций (mgo_ul.tiporg)
    /// </summary>
    public enum OrganizationType : short
    {
        ForeignMilitaryAttache = 150
    }

    /// <summary>
    /// Типы документов (mgo_doc.osn_tipdoc)
    /// </summary>
    public enum DocumentType : short
    {
        Udco = 15
    }

    /// <summary>
    /// Владелец адреса (mgo_address.ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum AddrDocPrimParentTypesEnum : byte
    {
        Ul = 2,
        Tr = 4,
        Kxo = 5
    }

    /// <summary>
    /// Статусы адресов (mgo_address.pr_status)
    /// </summary>
    public enum PrTypes : short
    {
        В_Работе = 2
    }
}
