// Stand-in for the NOU exam schedule/booking web API (https://booking-host.example/scheduleApi/), written for this project
// from the calls of ValmeVan.Domain.Services.NouServices.ScheduleWebApiClient / ChopBookingService. It serves on
// http://127.0.0.1:<port>/scheduleApi/ (HttpListener) and keeps everything in memory:
//  - Registration/AccessChopRequest: a bearer token for the ChOP (valid one hour); the ChopBooking/* routes need it
//    (Authorization: Bearer) and a well-formed signed time (X-Check), else 401;
//  - ChopBooking/GetEducationalOrgs?region=: the training centres of the region (added by AddSchool);
//  - ChopBooking/GetFreeSchedule?eduOrgId=&dateFrom=&dateTo=: exam times of the centre in those days with free places
//    (added by AddSchedule; Units = places less active bookings);
//  - ChopBooking/TryToBooking: books each guard of the package on the schedule, {"err": message} when refused
//    (unknown schedule, too few free places, a guard already booked there), else {"res": {guardId: bookingId}};
//  - ChopBooking/SaveGuardBookingDocuments?bookingId=: the guard's documents of that booking (see Documents);
//  - ChopBooking/GetDateBookings?date=: the ChOP's bookings on that day;
//  - ChopBooking/CancelBooking?bookingId= and CancelGuardBooking?chopGuardId=: cancel, "" or an error message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NouBookingApiStandIn
{
    public class NouBookingApiServer : IDisposable
    {
        private class School { public Guid Id; public int Region; public string Name; }
        private class ExamSchedule { public Guid Id; public Guid SchoolId; public DateTime DateAndTime; public int Units; }
        private class Booking
        {
            public Guid BookingId; public Guid ChopId; public Guid ScheduleId; public JObject Guard; public int Status;
            public List<JObject> Documents = new List<JObject>();
        }

        // статусы брони (как BookingStatusEnum клиента)
        private const int Booked = 1, CancelledByGuard = 4, CancelledByChop = 5;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private readonly object _sync = new object();
        private readonly List<School> _schools = new List<School>();
        private readonly List<ExamSchedule> _schedules = new List<ExamSchedule>();
        private readonly List<Booking> _bookings = new List<Booking>();
        private readonly Dictionary<string, Tuple<Guid, DateTime>> _tokens = new Dictionary<string, Tuple<Guid, DateTime>>();

        /// <summary> адрес API: http://127.0.0.1:port/scheduleApi/ </summary>
        public string Address { get; private set; }

        public NouBookingApiServer(int port)
        {
            Address = "http://127.0.0.1:" + port + "/scheduleApi/";
            _listener.Prefixes.Add(Address);
            _thread = new Thread(Listen) { IsBackground = true };
        }

        public void Start()
        {
            _listener.Start();
            _thread.Start();
        }

        public Guid AddSchool(int region, string name)
        {
            var school = new School { Id = Guid.NewGuid(), Region = region, Name = name };
            lock (_sync) _schools.Add(school);
            return school.Id;
        }

        public Guid AddSchedule(Guid schoolId, DateTime dateAndTime, int units)
        {
            var schedule = new ExamSchedule { Id = Guid.NewGuid(), SchoolId = schoolId, DateAndTime = dateAndTime, Units = units };
            lock (_sync) _schedules.Add(schedule);
            return schedule.Id;
        }

        /// <summary> документы, присланные к брони: (тип документа, имя файла, содержимое) </summary>
        public List<Tuple<int, string, byte[]>> Documents(Guid bookingId)
        {
            lock (_sync)
                return _bookings.Where(b => b.BookingId == bookingId).SelectMany(b => b.Documents)
                    .Select(d => Tuple.Create((int)d["DocumentTypeId"], (string)d["FileName"], d["Source"].Type == JTokenType.Null ? null : Convert.FromBase64String((string)d["Source"])))
                    .ToList();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    int code;
                    string text;
                    lock (_sync) text = Handle(context.Request, body, out code);
                    Reply(context.Response, code, text);
                }
                catch (Exception ex)
                {
                    Reply(context.Response, 500, JsonConvert.SerializeObject(ex.Message));
                }
            }
        }

        private int FreeUnits(ExamSchedule schedule)
        {
            return schedule.Units - _bookings.Count(b => b.ScheduleId == schedule.Id && b.Status == Booked);
        }

        private string Handle(HttpListenerRequest request, string body, out int code)
        {
            code = 200;
            string route = request.Url.AbsolutePath.Substring(new Uri(Address).AbsolutePath.Length).Trim('/');
            var query = request.QueryString;

            if (route == "Registration/AccessChopRequest")
            {
                var chop = JObject.Parse(body);
                string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                var to = DateTime.UtcNow.AddHours(1);
                _tokens[token] = Tuple.Create((Guid)chop["ChopId"], to);
                return JsonConvert.SerializeObject(new { ToDateTimeUtc = to, Content = token });
            }

            Guid chopId;
            if (!Authorized(request, out chopId))
            {
                code = 401;
                return "\"Unauthorized\"";
            }

            switch (route)
            {
                case "ChopBooking/GetEducationalOrgs":
                    {
                        int region = int.Parse(query["region"]);
                        return JsonConvert.SerializeObject(_schools.Where(s => s.Region == region).ToDictionary(s => s.Id, s => s.Name));
                    }
                case "ChopBooking/GetFreeSchedule":
                    {
                        var schoolId = Guid.Parse(query["eduOrgId"]);
                        var from = DateTime.Parse(query["dateFrom"], CultureInfo.InvariantCulture).Date;
                        var to = DateTime.Parse(query["dateTo"], CultureInfo.InvariantCulture).Date.AddDays(1);
                        var free = _schedules.Where(s => s.SchoolId == schoolId && s.DateAndTime >= from && s.DateAndTime < to && FreeUnits(s) > 0)
                            .OrderBy(s => s.DateAndTime)
                            .Select(s => new { ExamScheduleId = s.Id, s.DateAndTime, Units = FreeUnits(s) });
                        return JsonConvert.SerializeObject(free);
                    }
                case "ChopBooking/TryToBooking":
                    return JsonConvert.SerializeObject(TryToBooking(chopId, JObject.Parse(body)));
                case "ChopBooking/SaveGuardBookingDocuments":
                    {
                        var booking = _bookings.FirstOrDefault(b => b.BookingId == Guid.Parse(query["bookingId"]) && b.ChopId == chopId);
                        if (booking == null)
                        {
                            code = 404;
                            return "\"Бронь не найдена\"";
                        }
                        booking.Documents.AddRange(JArray.Parse(body).Cast<JObject>());
                        return "true";
                    }
                case "ChopBooking/GetDateBookings":
                    {
                        var date = DateTime.Parse(query["date"], CultureInfo.InvariantCulture).Date;
                        var list = from b in _bookings
                                   join s in _schedules on b.ScheduleId equals s.Id
                                   where b.ChopId == chopId && s.DateAndTime.Date == date
                                   select new
                                   {
                                       b.BookingId,
                                       ChopGuardId = (Guid)b.Guard["ChopGuardId"],
                                       LastName = (string)b.Guard["LastName"],
                                       FirstName = (string)b.Guard["FirstName"],
                                       MiddleName = (string)b.Guard["MiddleName"],
                                       s.DateAndTime,
                                       b.Status
                                   };
                        return JsonConvert.SerializeObject(list);
                    }
                case "ChopBooking/CancelBooking":
                    return JsonConvert.SerializeObject(Cancel(_bookings.Where(b => b.ChopId == chopId && b.BookingId == Guid.Parse(query["bookingId"])), CancelledByChop));
                case "ChopBooking/CancelGuardBooking":
                    return JsonConvert.SerializeObject(Cancel(_bookings.Where(b => b.ChopId == chopId && (Guid)b.Guard["ChopGuardId"] == Guid.Parse(query["chopGuardId"])), CancelledByGuard));
                default:
                    code = 404;
                    return "\"Not found\"";
            }
        }

        private JObject TryToBooking(Guid chopId, JObject package)
        {
            var schedule = _schedules.FirstOrDefault(s => s.Id == (Guid)package["ScheduleId"]);
            var guards = ((JArray)package["Guards"] ?? new JArray()).Cast<JObject>().ToList();
            string err = null;
            if (schedule == null)
                err = "Расписание не найдено";
            else if (guards.Count == 0)
                err = "Нет охранников для записи";
            else if (guards.Count > FreeUnits(schedule))
                err = string.Format("Недостаточно свободных мест: {0}, охранников в заявке: {1}", FreeUnits(schedule), guards.Count);
            else
            {
                var already = guards.FirstOrDefault(g => _bookings.Any(b => b.ScheduleId == schedule.Id && b.Status == Booked && (Guid)b.Guard["ChopGuardId"] == (Guid)g["ChopGuardId"]));
                if (already != null)
                    err = string.Format("{0} {1} {2} уже записан на это время", already["LastName"], already["FirstName"], already["MiddleName"]);
            }
            if (err != null)
                return new JObject { ["err"] = err, ["res"] = null };

            var res = new JObject();
            foreach (var guard in guards)
            {
                var booking = new Booking { BookingId = Guid.NewGuid(), ChopId = chopId, ScheduleId = schedule.Id, Guard = guard, Status = Booked };
                _bookings.Add(booking);
                res[(string)guard["ChopGuardId"]] = booking.BookingId;
            }
            return new JObject { ["err"] = "", ["res"] = res };
        }

        private static string Cancel(IEnumerable<Booking> bookings, int status)
        {
            var active = bookings.Where(b => b.Status == Booked).ToList();
            if (active.Count == 0)
                return "Действующая бронь не найдена";
            foreach (var booking in active)
                booking.Status = status;
            return "";
        }

        private bool Authorized(HttpListenerRequest request, out Guid chopId)
        {
            chopId = Guid.Empty;
            string auth = request.Headers["Authorization"] ?? "";
            Tuple<Guid, DateTime> token;
            if (!auth.StartsWith("Bearer ") || !_tokens.TryGetValue(auth.Substring(7), out token) || token.Item2 < DateTime.UtcNow)
                return false;
            // X-Check: base64(дата UTC) + "." + base64(SHA256(дата))
            var check = (request.Headers["X-Check"] ?? "").Split('.');
            if (check.Length != 2)
                return false;
            using (var sha = SHA256.Create())
            {
                if (Convert.ToBase64String(sha.ComputeHash(Convert.FromBase64String(check[0]))) != check[1])
                    return false;
            }
            chopId = token.Item1;
            return true;
        }

        private static void Reply(HttpListenerResponse response, int code, string text)
        {
            response.StatusCode = code;
            response.ContentType = "application/json; charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
