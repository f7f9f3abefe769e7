using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Aldaza.LicenseService;
using Newtonsoft.Json;
using NouBookingApiStandIn;
using PortalStandIn;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.CloudServices;
using ValmeVan.Domain.Services.NouServices;
using Xunit;

namespace ValmeVan.Tests.Nou
{
    public class NouBookingTests
    {
        /// <summary> ЧОП региона 77 (ОЛРР 1234, комиссия C77) с охранниками: паспорт и его скан у каждого </summary>
        private class Chop
        {
            public Guid Uvd = Guid.NewGuid(), Ul = Guid.NewGuid();
            public int Num = new Random().Next(100000, 999999);
            public List<Guid> Guards = new List<Guid>();

            public Chop(int guards)
            {
                TestDatabase.EnsureCreated();
                TestDatabase.Execute($"INSERT INTO mgo_uvd (UidUvd, region, OlrrCode, ComissionCode, name_bellator) VALUES ('{Uvd}', '77', '1234', 'C77', 'ОЛРР Тест')");
                TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, ChopNum, namekrat, namefull, ogrn, tiporg, pr_status, IsSynced) VALUES ('{Ul}', '{Uvd}', {Num}, 'ЧОП Тест', 'ООО ЧОП Тест', '1027700000000', 107, 1, 0)");
                for (int i = 1; i <= guards; i++)
                {
                    var kli = Guid.NewGuid();
                    Guards.Add(kli);
                    TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status, dateot, SerialNumber, kodkat, vidpp, pr_pol, PrPersonalData, pr_pasp) VALUES ('{kli}', '{Ul}', 'Охранник{i}', 'Иван', 'Иванович', '1980-01-0{i}', 1, '2020-01-01', '{Num}{i}', 51, 1, 'М', 1, 1)");
                    TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status, seria, nomdocstr, datedoc) VALUES ('{Guid.NewGuid()}', '{kli}', 4, 11, 1, '45 0{i}', '12345{i}', '2010-01-01')");
                    TestDatabase.Execute($"INSERT INTO mgo_docscans (UidScan, ParentUid, ParentType, ProgType, DateAdd, DocType, FileName, Content) VALUES ('{Guid.NewGuid()}', '{kli}', 4, 1, NOW(), 11, 'passport{i}.jpg', 'scan{i}')");
                }
            }

            /// <summary> охранники в заявке (как ItemsDk редактора документа) </summary>
            public List<mgo_dk> ItemsDk(BellatorContext context)
            {
                return context.mgo_kli.Where(k => Guards.Contains(k.UidKli)).ToList()
                    .Select(k => new mgo_dk { UidKli = k.UidKli, Kli = k, kodkat = 51, vidpp = 1 }).ToList();
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string ScriptPath([CallerFilePath] string sourcePath = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourcePath), "sftp-start.sh");
        }

        private static NouBookingApiServer StartNou()
        {
            var server = new NouBookingApiServer(FreePort());
            server.Start();
            NouSettings.ScheduleApiUrl = server.Address;
            return server;
        }

        private static PortalServer StartPortal()
        {
            var server = new PortalServer(FreePort());
            server.Start();
            PortalSettings.Address = server.Address;
            return server;
        }

        private static void Post(PortalServer portal, string path, object data)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(portal.Address + path, JsonConvert.SerializeObject(data));
            }
        }

        [Fact]
        public void ChopBookingService_ListsCentresAndFreeDates_BooksTwoGuardsWithDocuments_CancelsOne()
        {
            var chop = new Chop(2);
            var day = DateTime.Today.AddDays(3);
            using (var nou = StartNou())
            {
                var school = nou.AddSchool(77, "НОУ Тест");
                nou.AddSchool(50, "НОУ другого региона");
                var scheduleId = nou.AddSchedule(school, day.AddHours(10), 5);
                nou.AddSchedule(school, day.AddDays(7), 5);
                var service = new ChopBookingService();

                Assert.Equal(new[] { "НОУ Тест" }, service.GetEducationalOrgs(chop.Ul, 77).Values);
                var free = service.GetFreeSchedule(chop.Ul, school, day, day.AddDays(6)).Single();
                Assert.Equal(scheduleId, free.ExamScheduleId);
                Assert.Equal(5, free.Units);

                var package = new NouBookingService(InjectionKernelHelper.Get<BellatorContext>()).PrepareChopBookingPackage(chop.ItemsDk(InjectionKernelHelper.Get<BellatorContext>()), scheduleId, chop.Ul);
                Assert.Equal("", service.TryToBooking(chop.Ul, package));
                // после записи заявление (tipdoc 70) получает этот статус, а редактор документа сохраняет его только со статусом 34
                Assert.Equal(34, (short)DogovorStatus.SendNou);

                var bookings = service.GetDateBookings(chop.Ul, day);
                Assert.Equal(chop.Guards.OrderBy(g => g), bookings.Select(b => b.ChopGuardId).OrderBy(g => g));
                foreach (var booking in bookings)
                {
                    var doc = nou.Documents(booking.BookingId).Single();
                    Assert.Equal((int)BookingDocEnum.Passport, doc.Item1);
                    Assert.Equal("scan" + booking.LastName.Last(), Encoding.UTF8.GetString(doc.Item3));
                }
                Assert.Equal(3, service.GetFreeSchedule(chop.Ul, school, day, day).Single().Units);

                Assert.Equal("", service.CancelBooking(chop.Ul, bookings[0].BookingId, "болезнь"));
                Assert.Equal(new[] { (int)BookingStatusEnum.CancelledByNouStatus, (int)BookingStatusEnum.BookedStatus },
                    service.GetDateBookings(chop.Ul, day).OrderBy(b => b.BookingId != bookings[0].BookingId).Select(b => b.Status));
                Assert.Equal(4, service.GetFreeSchedule(chop.Ul, school, day, day).Single().Units);
            }
        }

        [Fact]
        public void ChopBookingService_BookingRefusedByApi_ReturnsItsMessage()
        {
            var chop = new Chop(2);
            using (var nou = StartNou())
            {
                var scheduleId = nou.AddSchedule(nou.AddSchool(77, "НОУ Тест"), DateTime.Today.AddDays(3), 1);
                var package = new NouBookingService(InjectionKernelHelper.Get<BellatorContext>()).PrepareChopBookingPackage(chop.ItemsDk(InjectionKernelHelper.Get<BellatorContext>()), scheduleId, chop.Ul);

                Assert.Equal("Недостаточно свободных мест: 1, охранников в заявке: 2", new ChopBookingService().TryToBooking(chop.Ul, package));
                Assert.Empty(new ChopBookingService().GetDateBookings(chop.Ul, DateTime.Today.AddDays(3)));
            }
        }

        [Fact]
        public void NouChopConnectorService_GetData_ListsActiveExamCentresOverSftp()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nou-sftp-" + Guid.NewGuid().ToString("N"));
            string remote = Path.Combine(dir, "nou");
            Directory.CreateDirectory(remote);
            File.WriteAllText(Path.Combine(remote, "1.json"), JsonConvert.SerializeObject(new NouObj { NouCode = "77-01", Name = "НОУ Один", Port = 3307, IsActive = true }));
            File.WriteAllText(Path.Combine(remote, "2.json"), JsonConvert.SerializeObject(new NouObj { NouCode = "77-02", Name = "НОУ Закрыт", Port = 3308, IsActive = false }));
            File.WriteAllText(Path.Combine(remote, "3.json"), JsonConvert.SerializeObject(new NouObj { NouCode = "77-03", Name = "НОУ Три", Port = 3309, IsActive = true }));
            int port = FreePort();
            string password = Guid.NewGuid().ToString("N");

            // sshd из пакета openssh-server: пользователь noutest с паролем, SFTP на 127.0.0.1:port
            var start = Process.Start(new ProcessStartInfo("bash", $"\"{ScriptPath()}\" {port} \"{dir}\" noutest {password}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string pid = start.StandardOutput.ReadToEnd().Trim();
            string error = start.StandardError.ReadToEnd();
            start.WaitForExit();
            Assert.True(start.ExitCode == 0, "sshd did not start: " + error);
            try
            {
                NouSettings.SshHost = "127.0.0.1";
                NouSettings.SshPort = port;
                NouSettings.SshUser = "noutest";
                NouSettings.SshPassword = password;
                NouSettings.RemoteDirectory = remote;

                var list = new NouChopConnectorService().GetData();

                Assert.Equal(new[] { "77-01 НОУ Один", "77-03 НОУ Три" }, list.Select(n => n.NouCode + " " + n.Name).OrderBy(n => n));
            }
            finally
            {
                Process.GetProcessById(int.Parse(pid)).Kill();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ExchangeService_BookingThroughCollector_IsConfirmedByLrr()
        {
            var chop = new Chop(2);
            using (var portal = StartPortal())
            {
                var schedule = new Schedule { ScheduleId = Guid.NewGuid(), MaxLimit = 5, UtcDate = new DateTime(2030, 5, 15, 7, 0, 0) };
                Post(portal, "test/Chop/schools?commisCode=C77", new School { SchoolId = Guid.NewGuid(), Name = "НОУ Тест", SchoolCode = "S1" });
                Post(portal, "test/Chop/schedules?commisCode=C77&schoolCode=S1", schedule);
                var exchange = new ExchangeService();
                var bookingService = InjectionKernelHelper.Get<ExamBookingService>();

                // ЧОП: выбор НОУ и даты, запись (EditDocumentsViewModel)
                Assert.Equal("S1", exchange.GetSchoolsFromCollector("C77", chop.Num).Single().SchoolCode);
                var docId = Guid.NewGuid();
                var booking = bookingService.PrepareBooking(chop.ItemsDk(InjectionKernelHelper.Get<BellatorContext>()), schedule.ScheduleId, chop.Ul, docId);
                Assert.Equal(0, exchange.MakeBooking(booking).ResultCode);
                Assert.Equal(3, exchange.GetSchedulesFromCollector("C77", "S1", 2030, 5, chop.Num).Single().LeftSlots);

                // ЛРР: заявки на контроль и подтверждение (OlrrBookingControlViewModel)
                var toControl = exchange.GetBookingsForOlrrControl(chop.Uvd).Single();
                Assert.True(exchange.ConfirmOrCancelBooking(toControl.BookingId, true, "", chop.Uvd));
                Assert.Empty(exchange.GetBookingsForOlrrControl(chop.Uvd));
                Assert.Equal(docId, bookingService.GetBookingById(toControl.BookingId, chop.Num).ChopDocId);
            }
        }

        [Fact]
        public void ExamResultsProcessor_ProcessBookingResults_AddsActsAndRenewsPeriodicCheckTerms()
        {
            var chop = new Chop(2);
            var bookingId = Guid.NewGuid();
            var testDate = DateTime.Today.AddDays(-2);
            TestDatabase.Execute($"UPDATE mgo_kli SET SerialNumber = NULL WHERE UidKli = '{chop.Guards[1]}'");
            using (var portal = StartPortal())
            {
                Post(portal, "test/results?bookingId=" + bookingId, new[]
                {
                    new ExamResultForChopDTO { SerialNumber = chop.Num + "1", TotalResult = true, Rank = "r4", ProtocolSerial = "ПР", TestNumber = 101, TestDate = testDate, VidPp = 2, ComissName = "Комиссия 77" },
                    // охранник без серийного номера в реестре: ищется по ФИО и дате рождения среди организаций с категорией r4 (51)
                    new ExamResultForChopDTO { SerialNumber = "П" + chop.Num, LastName = "Охранник2", FirstName = "Иван", MiddleName = "Иванович", BirthDay = new DateTime(1980, 1, 2), TotalResult = false, Rank = "r4", ProtocolSerial = "ПР", TestNumber = 102, TestDate = testDate, VidPp = 2, ComissName = "Комиссия 77" }
                });

                InjectionKernelHelper.Get<ExamResultsProcessor>().ProcessBookingResults(bookingId, chop.Num.ToString(), ProgrKindEnum.Chop);
            }

            // акты (тип 24): сдал - результат 1, не сдал - 2; срок ПП: через год и через 14 дней
            Assert.Equal("ПР 101 1", TestDatabase.Scalar($"SELECT CONCAT(seria, ' ', nomdocstr, ' ', result) FROM mgo_doc WHERE tipdoc = 24 AND ParentUid = '{chop.Guards[0]}'"));
            Assert.Equal("ПР 102 2", TestDatabase.Scalar($"SELECT CONCAT(seria, ' ', nomdocstr, ' ', result) FROM mgo_doc WHERE tipdoc = 24 AND ParentUid = '{chop.Guards[1]}'"));
            Assert.Equal(testDate.AddYears(1), TestDatabase.Scalar($"SELECT datepp FROM mgo_kli WHERE UidKli = '{chop.Guards[0]}'"));
            Assert.Equal(testDate.AddDays(14), TestDatabase.Scalar($"SELECT datepp FROM mgo_kli WHERE UidKli = '{chop.Guards[1]}'"));
        }
    }
}
