/*
 * Forwards booking operations to the remote scheduling API. Each method builds a fresh
 * ScheduleWebApiClient for the given chopId, which loads or refreshes the access token before the
 * call, and then issues one GET or POST to a ChopBooking route. Dates go out through .Date and the
 * "s" format, as midnight in yyyy-MM-ddTHH:mm:ss form. HTTP errors reach callers, except during
 * the document uploads in TryToBooking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace ValmeVan.Domain.Services.NouServices
{
    public class ChopBookingService : IChopBookingService
    {
        public Dictionary<Guid, string> GetEducationalOrgs(Guid chopId, int region)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            var result = httpClient.GetData<Dictionary<Guid, string>>(string.Format("ChopBooking/GetEducationalOrgs?region={0}", region));
            return result;
        }

        public List<ExamScheduleData> GetFreeSchedule(Guid chopId, Guid eduOrgId, DateTime dateFrom, DateTime dateTo)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            var result = httpClient.GetData<List<ExamScheduleData>>(string.Format("ChopBooking/GetFreeSchedule?eduOrgId={0}", eduOrgId)
                + string.Format("&dateFrom={0:s}&dateTo={1:s}", dateFrom.Date, dateTo.Date));
            return result;
        }

        /// <summary>
        /// Returns the server's "err" text on rejection and an empty string on success. The "res"
        /// object maps each guard id to its new booking id, and the package documents for each
        /// guard are then posted against that booking, one request per guard. A failed upload is
        /// swallowed, so if res holds two guards and the second upload throws, the method still
        /// returns "".
        /// </summary>
        public string TryToBooking(Guid chopId, ChopBookingPackage package)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            var data = httpClient.PostData<ChopBookingPackage, JObject>("ChopBooking/TryToBooking", package);
            var error = (string)data["err"];
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<Guid, Guid>>(data["res"].ToString());
            foreach (var guardId in result.Keys)
            {
                var guardDocs = package.Documents.Where(d => d.ChopGuardId == guardId).ToList();
                try
                {
                    httpClient.PostData<List<BookingGuardDocument>, dynamic>(string.Format("ChopBooking/SaveGuardBookingDocuments?bookingId={0}", result[guardId]), guardDocs);
                }
                catch
                {
                    // no mather
                }
            }
            return "";
        }

        public List<ChopBookingInformation> GetDateBookings(Guid chopId, DateTime date)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            var result = httpClient.GetData<List<ChopBookingInformation>>(string.Format("ChopBooking/GetDateBookings?date={0:s}", date.Date));
            return result;
        }

        public string CancelBooking(Guid chopId, Guid bookingId, string cause)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            // The cause is sent as a JSON string body, and the server's string reply is returned
            // unchanged, or null when a 2xx other than 200 comes back.
            var result = httpClient.PostData<string, string>(string.Format("ChopBooking/CancelBooking?bookingId={0}", bookingId), cause);
            return result;
        }

        public string CancelGuardBooking(Guid chopId, Guid chopGuardId, string cause)
        {
            var httpClient = new ScheduleWebApiClient(chopId);
            var result = httpClient.PostData<string, string>(string.Format("ChopBooking/CancelGuardBooking?chopGuardId={0}", chopGuardId), cause);
            return result;
        }
    }
}
