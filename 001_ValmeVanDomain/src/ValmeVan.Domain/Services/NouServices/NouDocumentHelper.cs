using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Статус резервирования
    /// </summary>
    public enum BookingStatusEnum
    {
        /// <summary> забронирован </summary>
        BookedStatus = 1,
        /// <summary> подтвержден </summary>
        ConfirmedStatus = 2,
        /// <summary> закончен </summary>
        FinishStatus = 3,
        /// <summary> отменен охранником </summary>
        CancelledByGuardStatus = 4,
        /// <summary> отменен загружающей организацией </summary>
        CancelledByNouStatus = 5
    }

    /// <summary>
    /// Numbered from 1, so the default value 0 matches no member.
    /// </summary>
    public enum BookingDocEnum
    {
        /// <summary>
        /// Passport, certificate and invitation keep fixed numbers 1 to 3.
        /// </summary>
        Passport = 1,
        GuardCertificate = 2,
        OlrrInvitation = 3
    }
}
