// Коды типов документов, которые удаляет DeleteUnnecessaryInformation.DeleteOldDocPrigl
// (приглашения 1 и 7 — как в EmployesFacade.RecalcWithPriglFlagForClients; код новой заявки выбран свободный).
namespace ValmeVan.Domain.ExtentionClasses
{
    /// <summary>
    /// Типы документов (mgo_doc.tipdoc)
    /// </summary>
    public enum DocType : short
    {
        Приглашение = 1,
        Заявка = 7,
        Новая_Заявка = 9
    }
}
