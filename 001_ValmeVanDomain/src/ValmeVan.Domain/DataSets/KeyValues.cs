// Коды справочников, с которыми работает EmployesFacade. Значения взяты из числовых литералов того же файла и соседнего кода
// (CreateCards: ЛКО 14, статус 1; DocumentsFacade: приказ о приеме 68, об увольнении 69; StatusFacade: удостоверение 15);
// где соседний код числа не называет, код выбран свободный.
namespace ValmeVan.Domain.DataSets
{
    /// <summary>
    /// Владелец документа (ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum ParentTypes : short
    {
        Person = 4
    }

    /// <summary>
    /// Типы документов (mgo_doc.tipdoc)
    /// </summary>
    public enum DocType : short
    {
        Lko = 14,
        Udchou = 15,
        Prik = 68,
        Uvolen = 69,
        LkoOutput = 70
    }

    /// <summary>
    /// Статусы документов и записей
    /// </summary>
    public enum DocStatus : short
    {
        Current = 1,
        Archive = 2,
        Pending = 12
    }

    /// <summary>
    /// Признак задачи (mgo_doc.pr_task)
    /// </summary>
    public enum TaskType : short
    {
        NotNeed = 0,
        Needs = 1
    }

    /// <summary>
    /// Тип программы, внесшей запись (ProgType)
    /// </summary>
    public enum ProgTypes : short
    {
        Bellator = 0,
        Chop = 1
    }
}
