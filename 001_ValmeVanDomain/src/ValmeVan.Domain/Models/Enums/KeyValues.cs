/*
 * Lookup codes for parent-table kinds, booking statuses, CHOP and OLRR notification kinds, and
 * program kinds.
 */
namespace ValmeVan.Domain.Models.Enums
{
    /// <summary>
    /// Member names match entity types such as mgo_uvd and mgo_ul. Values run 1 to 7, so default 0
    /// is not a member.
    /// </summary>
    public enum AddrDocPrimParentTypes : byte
    {
        mgo_uvd = 1,
        mgo_ul = 2,
        mgo_uch = 3,
        mgo_kli = 4,
        mgo_kxo = 5,
        mgo_ohrobj = 6,
        mgo_kxo_or = 7
    }

    public enum BookingStasusesEnum
    {
        /// <summary>
        /// ОЛРРПредварительно
        /// </summary>
        OlrrPreview = 1,
        /// <summary>
        /// Принято
        /// </summary>
        Accept = 2,
        /// <summary>
        /// ОтказаноКЛРР
        /// </summary>
        CancelClrr = 3,
        /// <summary>
        /// ОтказаноЧОП
        /// </summary>
        CancelChop = 4,
        /// <summary>
        /// ВОбработке
        /// </summary>
        Processing = 5,
        /// <summary>
        /// Обработка завершена
        /// </summary>
        ResultProcessing = 6,
        /// <summary>
        /// Завершено
        /// </summary>
        Completed = 7,
        /// <summary>
        /// ОтказаноЛРР
        /// </summary>
        CancelBellator = 8,
        /// <summary>
        /// КомиссПредварительно
        /// </summary>
        CommissPreview = 9
    }

    /// <summary>
    /// Values 1 to 9 repeat BookingStasusesEnum name for name, so casting a booking status number
    /// to this type keeps its meaning. InviteForChop (-1) and NumbersForGuards (100) lie outside
    /// that range, and 0 is NotDefined.
    /// </summary>
    public enum ChopNotificationTypes
    {
        NotDefined = 0,
        OlrrPreview = 1,
        Accept = 2,
        CancelClrr = 3,
        CancelChop = 4,
        Processing = 5,
        ResultProcessing = 6,
        Completed = 7,
        CancelBellator = 8,
        CommissPreview = 9,
        InviteForChop = -1,
        NumbersForGuards = 100
    }

    /// <summary>
    /// Completed shares the value 7 with the booking status of the same name.
    /// </summary>
    public enum OlrrNotificationTypes
    {
        NotDefined = 0,
        Completed = 7
    }

    /// <summary>
    /// The numbering differs from ProgramTypes: Bellator is 3 here but 0 there, while Chop is 1 in
    /// both.
    /// </summary>
    public enum ProgrKindEnum
    {
        Undefined = 0,
        Chop = 1,
        Nou = 2,
        Bellator = 3,
        Technical = 4,
        ChopLicenseUpdate = 5
    }
}
