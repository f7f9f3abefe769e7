/*
 * Declares booking operations, each scoped by a chopId: listing educational organisations for a
 * region, reading free exam schedules for a date range, booking a package, listing one date's
 * bookings, and cancelling bookings.
 */
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.NouServices
{
    public interface IChopBookingService
    {
        Dictionary<System.Guid, string> GetEducationalOrgs(System.Guid chopId, int region);

        List<ExamScheduleData> GetFreeSchedule(System.Guid chopId, System.Guid eduOrgId, System.DateTime dateFrom,
            System.DateTime dateTo);

        string TryToBooking(System.Guid chopId, ChopBookingPackage package);

        List<ChopBookingInformation> GetDateBookings(System.Guid chopId, System.DateTime date);

        /// <summary>
        /// Both cancel methods take a free-text cause and return a string rather than a bool.
        /// </summary>
        string CancelBooking(System.Guid chopId, System.Guid bookingId, string cause);

        string CancelGuardBooking(System.Guid chopId, System.Guid chopGuardId, string cause);
    }
}
