// Stand-in for the portal's collector and exam results (https://portal.example), written for this project from the calls of
// ValmeVan.Domain.Services.ExamBookingService and ExamResultsProcessor; kept in memory, served by PortalServer:
//  - test/Chop/schools?commisCode= (a School), test/Chop/schedules?commisCode=&schoolCode= (a Schedule): what the commission offers;
//  - api/Chop/GetSchools?commisCode=, api/Chop/GetSchedules?commisCode=&schoolCode=&year=&month=: those, UsedSlots counting bookings;
//  - api/Chop/MakeBooking: the ChOP's booking, BookingResultDTO (0 - sent to the LRR, 2 - too few places, 3 - not made);
//  - api/Olrr/GetBookingsForOlrrControl: bookings of that LRR (X-ClientId "region/code") awaiting it;
//    api/Olrr/ConfirmOrCancelBooking?bookingId=&isConfirm=&comment=: its answer; api/Chop/GetBookingById?bookingId=: the booking;
//  - api/Olrr/SendInviteForChop: kept (invites);
//  - test/results?bookingId= (a JSON list): the exam results; api/Chop|Olrr/GetResultsByBookingId?bookingId=: those.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PortalStandIn
{
    internal class Collector
    {
        // статусы заявки (как ChopNotificationTypes клиента)
        private const int OlrrPreview = 1, Accept = 2, CancelBellator = 8;

        private readonly object _sync = new object();
        private readonly List<JObject> _schools = new List<JObject>();
        private readonly List<JObject> _schedules = new List<JObject>();
        private readonly List<JObject> _bookings = new List<JObject>();
        private readonly List<JObject> _invites = new List<JObject>();
        private readonly Dictionary<Guid, JArray> _results = new Dictionary<Guid, JArray>();

        /// <summary>
        /// Маршруты сборщика; false - маршрут не его
        /// </summary>
        public bool TryHandle(string path, NameValueCollection query, string clientId, string body, out int code, out string text)
        {
            lock (_sync)
                return Handle(path, query, clientId, body, out code, out text);
        }

        private bool Handle(string path, NameValueCollection query, string clientId, string body, out int code, out string text)
        {
            code = 200;
            text = null;
            switch (path)
            {
                case "test/Chop/schools":
                    var school = JObject.Parse(body);
                    school["CommisCode"] = query["commisCode"];
                    _schools.Add(school);
                    text = "true";
                    break;
                case "test/Chop/schedules":
                    var schedule = JObject.Parse(body);
                    schedule["CommisCode"] = query["commisCode"];
                    schedule["SchoolCode"] = query["schoolCode"];
                    schedule["UsedSlots"] = 0;
                    _schedules.Add(schedule);
                    text = "true";
                    break;
                case "test/results":
                    _results[Guid.Parse(query["bookingId"])] = JArray.Parse(body);
                    text = "true";
                    break;
                case "api/Chop/GetSchools":
                    text = JsonConvert.SerializeObject(_schools.Where(s => (string)s["CommisCode"] == query["commisCode"]));
                    break;
                case "api/Chop/GetSchedules":
                    int year = int.Parse(query["year"]), month = int.Parse(query["month"]);
                    text = JsonConvert.SerializeObject(_schedules.Where(s => (string)s["CommisCode"] == query["commisCode"]
                        && (string)s["SchoolCode"] == query["schoolCode"]
                        && ((DateTime)s["UtcDate"]).Year == year && ((DateTime)s["UtcDate"]).Month == month));
                    break;
                case "api/Chop/MakeBooking":
                    text = JsonConvert.SerializeObject(MakeBooking(JObject.Parse(body)));
                    break;
                case "api/Chop/GetBookingById":
                    text = JsonConvert.SerializeObject(_bookings.FirstOrDefault(b => (string)b["BookingId"] == query["bookingId"]));
                    break;
                case "api/Olrr/GetBookingsForOlrrControl":
                    text = JsonConvert.SerializeObject(_bookings
                        .Where(b => (int)b["Status"] == OlrrPreview && b["OlrrRegionCode"] + "/" + b["OlrrCode"] == clientId)
                        .Select(b => new { BookingId = (Guid)b["BookingId"] }));
                    break;
                case "api/Olrr/ConfirmOrCancelBooking":
                    var booking = _bookings.FirstOrDefault(b => (string)b["BookingId"] == query["bookingId"]
                        && (int)b["Status"] == OlrrPreview && b["OlrrRegionCode"] + "/" + b["OlrrCode"] == clientId);
                    if (booking != null)
                    {
                        booking["Status"] = bool.Parse(query["isConfirm"]) ? Accept : CancelBellator;
                        booking["Comment"] = query["comment"];
                    }
                    text = booking != null ? "true" : "false";
                    break;
                case "api/Olrr/SendInviteForChop":
                    _invites.Add(JObject.Parse(body));
                    text = "true";
                    break;
                case "api/Chop/GetResultsByBookingId":
                case "api/Olrr/GetResultsByBookingId":
                    JArray results;
                    text = _results.TryGetValue(Guid.Parse(query["bookingId"]), out results) ? results.ToString() : "[]";
                    break;
                default:
                    return false;
            }
            return true;
        }

        private JObject MakeBooking(JObject booking)
        {
            var guards = booking["Guards"] as JArray;
            if (guards == null || guards.Count == 0)
                return new JObject { ["ResultCode"] = 3, ["ResultMessage"] = "В заявке нет кандидатов" };
            var schedule = _schedules.FirstOrDefault(s => (string)s["ScheduleId"] == (string)booking["ScheduleId"]);
            if (schedule == null)
                return new JObject { ["ResultCode"] = 3, ["ResultMessage"] = "Расписание не найдено" };
            if ((int)schedule["MaxLimit"] - (int)schedule["UsedSlots"] < guards.Count)
                return new JObject { ["ResultCode"] = 2, ["ResultMessage"] = "Недостаточно мест" };
            schedule["UsedSlots"] = (int)schedule["UsedSlots"] + guards.Count;
            booking["BookingId"] = Guid.NewGuid();
            booking["Status"] = OlrrPreview;
            _bookings.Add(booking);
            return new JObject { ["ResultCode"] = 0, ["ResultMessage"] = "" };
        }
    }
}
