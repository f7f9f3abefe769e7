using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Запись на экзамен через сборщик (Портал)
    /// </summary>
    public partial class ExamBookingService
    {
        /// <summary>
        /// Ид ОЛРР для Портала: "регион/код"
        /// </summary>
        private string GetOlrrClientId(Guid uidUvd)
        {
            var uvd = _context.mgo_uvd.First(u => u.UidUvd == uidUvd);
            return uvd.region + "/" + uvd.OlrrCode;
        }

        public BookingResultDTO MakeBooking(BookingFromChop booking)
        {
            return new WebApiClient(ProgrKindEnum.Chop, booking.ChopNum.ToString())
                .PostData<BookingFromChop, BookingResultDTO>("api/Chop/MakeBooking", booking);
        }

        public bool SendInviteForChop(InviteFromBellatorToChop invite)
        {
            return new WebApiClient(ProgrKindEnum.Bellator, invite.BookingData.OlrrRegionCode + "/" + invite.BookingData.OlrrCode)
                .PostData<InviteFromBellatorToChop, bool>("api/Olrr/SendInviteForChop", invite);
        }

        public List<School> GetSchoolsFromCollector(string commisCode, int chopNum)
        {
            return new WebApiClient(ProgrKindEnum.Chop, chopNum.ToString())
                .GetData<List<School>>("api/Chop/GetSchools?commisCode=" + commisCode);
        }

        public List<Schedule> GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum)
        {
            return new WebApiClient(ProgrKindEnum.Chop, chopNum.ToString())
                .GetData<List<Schedule>>("api/Chop/GetSchedules?commisCode=" + commisCode + "&schoolCode=" + schoolCode
                    + "&year=" + year + "&month=" + month);
        }

        public List<BookingForOlrrControl> GetBookingsForOlrrControl(Guid uidUvd)
        {
            return new WebApiClient(ProgrKindEnum.Bellator, GetOlrrClientId(uidUvd))
                .GetData<List<BookingForOlrrControl>>("api/Olrr/GetBookingsForOlrrControl");
        }

        public bool ConfirmOrCancelBooking(Guid bookingId, bool isConfirm, string comment, Guid olrrId)
        {
            return new WebApiClient(ProgrKindEnum.Bellator, GetOlrrClientId(olrrId))
                .GetData<bool>("api/Olrr/ConfirmOrCancelBooking?bookingId=" + bookingId + "&isConfirm=" + isConfirm
                    + "&comment=" + Uri.EscapeDataString(comment ?? ""));
        }

        /// <summary>
        /// Заявка ЧОП на Портале по ид брони (ChopDocId - документ заявки)
        /// </summary>
        public BookingFromChop GetBookingById(Guid bookingId, int chopNum)
        {
            return new WebApiClient(ProgrKindEnum.Chop, chopNum.ToString())
                .GetData<BookingFromChop>("api/Chop/GetBookingById?bookingId=" + bookingId);
        }

        /// <summary>
        /// Присвоение регистрационных номеров охранникам по тексту уведомления Портала:
        /// JSON-список охранников (ChopGuardId, GuardNumberId)
        /// </summary>
        public void SyncSerialNumbersByText(string text)
        {
            var guards = JsonConvert.DeserializeObject<List<GuardFromChop>>(text);
            foreach (var guard in guards.Where(g => g.GuardNumberId != 0))
            {
                mgo_kli kli = _context.mgo_kli.FirstOrDefault(k => k.UidKli == guard.ChopGuardId);
                if (kli != null)
                {
                    kli.SerialNumber = guard.GuardNumberId.ToString();
                }
            }
            _context.SaveChanges();
        }
    }
}
