using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade.Reports;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using Xunit;

namespace ValmeVan.Tests.Reports
{
    /// <summary>
    /// Отчёты Excel (Facade.Reports, ExcelFileProcessing): на подготовленных строках локальной MariaDB
    /// отчёт заполняет шаблон из Templates и сохраняет книгу; проверяются посчитанные значения в ней
    /// </summary>
    public class ExcelReportsTests
    {
        private readonly Guid _uvd = Guid.NewGuid(), _uvd2 = Guid.NewGuid();
        private readonly List<string> _log = new List<string>();

        public ExcelReportsTests()
        {
            TestDatabase.EnsureCreated();
            TestDatabase.Execute($"INSERT INTO mgo_uvd (UidUvd, region, name_ao) VALUES ('{_uvd}', '77', 'ЦАО'), ('{_uvd2}', '77', 'САО')");
        }

        private static mgo_shablons Shablon(string namefile)
        {
            return InjectionKernelHelper.Get<IShablonsRepository>().Entities.Single(s => s.namefile == namefile);
        }

        private List<mgo_uvd> Uvds(params Guid[] uids)
        {
            var list = InjectionKernelHelper.Get<IUvdRepository>().Entities.Where(u => uids.Contains(u.UidUvd)).ToList();
            return uids.Select(g => list.Single(u => u.UidUvd == g)).ToList();
        }

        // отчёт в конце открывает файл (Process.Start): здесь программы для него нет
        private static void Run(Action report)
        {
            try { report(); }
            catch (Win32Exception) { }
        }

        // последняя книга, сохранённая по шаблону namefile (TemplatesHelper.GetTmpFileName)
        private static XLWorkbook Saved(string namefile)
        {
            var file = new DirectoryInfo(Path.GetDirectoryName(TemplatesHelper.GetTmpFileName(namefile)))
                .GetFiles(Path.GetFileNameWithoutExtension(namefile) + "*" + Path.GetExtension(namefile))
                .OrderByDescending(f => f.LastWriteTimeUtc).First();
            return new XLWorkbook(file.FullName);
        }

        private static string Kli(Guid ul, string f, string status = "1", string cols = "", string vals = "")
        {
            return $"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status{cols}) VALUES (UUID(), '{ul}', '{f}', 'Иван', 'Иванович', '1980-01-01', {status}{vals});";
        }

        [Fact]
        public void PrintStatisticsPpCountsEmployeesPerUvd()
        {
            Guid ptb = Guid.NewGuid(), ptb2 = Guid.NewGuid(), ptbArc = Guid.NewGuid(), ptbOther = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, IsSynced) VALUES ('{ptb}', '{_uvd}', 132, 1, 0), ('{ptb2}', '{_uvd}', 132, 1, 0), " +
                $"('{ptbArc}', '{_uvd}', 132, 3, 0), ('{ptbOther}', '{_uvd2}', 132, 1, 0);" +
                Kli(ptb, "Петров", "1", ", pr_oruzh", ", 1") + Kli(ptb, "Сидоров", "12") + Kli(ptb, "Уволенный", "3") +
                Kli(ptb2, "Петров") + Kli(ptbArc, "Архивный") + Kli(ptbOther, "Другой"));

            Run(() => InjectionKernelHelper.Get<StatisticsPpFacade>().PrintStatisticsPP(Uvds(_uvd, _uvd2), _log.Add, Shablon("StatisticsPP.xlsx"),
                new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));

            using (var wb = Saved("StatisticsPP.xlsx"))
            {
                var ws = wb.Worksheet("Кол-во сотрудников ПТБ");
                // строка на каждый округ (вторая вставлена), всего / с оружием / без повторов ФИО
                Assert.Equal(new object[] { "ЦАО", 3.0, 1.0, 2.0 }, new[] { "A7", "B7", "C7", "D7" }.Select(a => ws.Cell(a).Value.IsText ? (object)ws.Cell(a).GetString() : ws.Cell(a).GetDouble()));
                Assert.Equal(new object[] { "САО", 1.0 }, new[] { "A8", "B8" }.Select(a => ws.Cell(a).Value.IsText ? (object)ws.Cell(a).GetString() : ws.Cell(a).GetDouble()));
                Assert.Equal(0.0, wb.Worksheet("Кол-во сотрудников ОУЗ").Cell("B7").GetDouble());
            }
        }

        [Fact]
        public void PrintStatisticsPpRegionCountsOuzCandidates()
        {
            Guid ouz = Guid.NewGuid(), ouz2 = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, IsSynced) VALUES ('{ouz}', '{_uvd}', 115, 1, 0), ('{ouz2}', '{_uvd2}', 120, 1, 0);" +
                Kli(ouz, "Первый", "1", ", datepp, pr_oruzh, vidpp", ", '2024-03-01', 1, 22") + Kli(ouz, "Второй", "1", ", datepp", ", '2023-03-01'") +
                Kli(ouz2, "Первый", "1", ", datepp", ", '2024-05-01'") + Kli(ouz2, "Третий", "3", ", datepp", ", '2024-05-01'"));

            Run(() => InjectionKernelHelper.Get<StatisticsPpRegionFacade>().PrintStatisticsPpRegion(Uvds(_uvd, _uvd2), _log.Add, Shablon("StatisticsPpRegion.xlsx"),
                new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));

            using (var wb = Saved("StatisticsPpRegion.xlsx"))
            {
                var ws = wb.Worksheet("ОУЗ ПП Регион");
                Assert.Equal("РЕГИОН", ws.Cell("A2").GetString());
                // за период (без повторов ФИО) / из них с оружием / до периода / всего / пользование оружием
                Assert.Equal(new[] { 1.0, 1.0, 1.0, 2.0, 1.0 }, new[] { "B13", "C13", "B14", "B20", "B21" }.Select(a => ws.Cell(a).GetDouble()));
                Assert.True(wb.Worksheet("ЧОО ПП Регион").Cell("B6").Value.IsNumber);
            }
        }

        [Fact]
        public void PrintStatisticsPpRegionCountsOuzPassedOnTheLastDayOfThePeriod()
        {
            Guid ouz = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, IsSynced) VALUES ('{ouz}', '{_uvd}', 115, 1, 0);" +
                Kli(ouz, "Сдавший", "1", ", date_rsla, datepp, vidpp, komissname", ", '2024-12-31', '2025-12-31', 2, 'ЦЛРР по г. Москве'"));

            Run(() => InjectionKernelHelper.Get<StatisticsPpRegionFacade>().PrintStatisticsPpRegion(Uvds(_uvd, _uvd2), _log.Add, Shablon("StatisticsPpRegion.xlsx"),
                new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));

            using (var wb = Saved("StatisticsPpRegion.xlsx"))
            {
                // сдано в последний день периода
                Assert.Equal(1.0, wb.Worksheet("ОУЗ ПП Регион").Cell("B6").GetDouble());
            }
        }

        [Fact]
        public void ListEmployeesExcelWritesOneBookPerActiveOrganisation()
        {
            Guid ul = Guid.NewGuid(), ulArc = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, namekrat, IsSynced) VALUES ('{ul}', '{_uvd}', 107, 1, 'ЧОП Щит', 0), ('{ulArc}', '{_uvd}', 107, 3, 'ЧОП Архив', 0);" +
                Kli(ul, "Яковлев") + Kli(ul, "Андреев", "2") + Kli(ul, "Уволенный", "3") + Kli(ulArc, "Борисов") +
                $"INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status, addr_full) VALUES (UUID(), '{ul}', 1, '2020-01-01', 1, 'Москва, Тверская 1')");
            ProgramContext.CurrentUvd = Uvds(_uvd).Single();
            var orgs = InjectionKernelHelper.Get<IOrganizationsRepository>().Entities.Where(o => o.UidUl == ul || o.UidUl == ulArc).ToList();

            Run(() => InjectionKernelHelper.Get<ListEmployeesExcelFacade>().PrintListEmployeesExcel(new ObservableCollection<mgo_ul>(orgs), Shablon("ListEmployees.xlsx")));

            var dir = Path.Combine(PathHelper.GetUploadsUserDirectory(), "77_ЦАО");
            Assert.Empty(Directory.GetFiles(dir, "*" + ulArc + ".xlsx"));
            using (var wb = new XLWorkbook(Directory.GetFiles(dir, "77_ЦАО_*" + ul + ".xlsx").Single()))
            {
                var ws = wb.Worksheet("Сотрудники ЮЛ");
                Assert.Equal("ЧОП Щит", ws.Cell("C2").GetString());
                Assert.Equal("Москва, Тверская 1", ws.Cell("C4").GetString());
                // по алфавиту, уволенный не попал
                Assert.Equal(new[] { "1", "2", "" }, new[] { "A7", "A8", "A9" }.Select(a => ws.Cell(a).GetString()));
                Assert.StartsWith("Андреев", ws.Cell("C7").GetString());
                Assert.StartsWith("Яковлев", ws.Cell("C8").GetString());
            }
        }

        [Fact]
        public void PassportReportArcCountsOrganisationsEmployeesAndObjects()
        {
            var cells = new[] { "B5", "C5", "D5", "E5", "G5", "H5", "I5", "J5", "B6", "G6" };
            Func<double[]> report = () =>
            {
                Run(() => InjectionKernelHelper.Get<PassportChopFacade>().PrintReportArcExcel(Shablon("ReportArc.xlsx"), _log.Add));
                using (var wb = Saved("ReportArc.xlsx"))
                    return cells.Select(a => wb.Worksheet("Архивы").Cell(a).GetDouble()).ToArray();
            };
            var before = report();

            Guid chop = Guid.NewGuid(), ouz = Guid.NewGuid(), chopArc = Guid.NewGuid();
            string old = DateTime.Today.AddYears(-7).ToString("yyyy-MM-dd"), recent = DateTime.Today.AddYears(-1).ToString("yyyy-MM-dd");
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, IsSynced) VALUES ('{chop}', '{_uvd}', 107, 1, 0), ('{ouz}', '{_uvd}', 124, 1, 0), ('{chopArc}', '{_uvd}', 107, 3, 0);" +
                Kli(chop, "Действующий") + Kli(chop, "Архивный", "3", ", datedo", $", '{old}'") + Kli(chop, "Архивный2", "3", ", datedo", $", '{recent}'") + Kli(chopArc, "Чужой", "3") +
                $"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, pr_status, datedo) VALUES (UUID(), '{chop}', 1, NULL), (UUID(), '{chop}', 1, NULL), " +
                $"(UUID(), '{chop}', 3, '{old}'), (UUID(), '{chop}', 3, '{recent}'), (UUID(), '{ouz}', 1, NULL), (UUID(), '{chopArc}', 3, '{old}')");

            var after = report();
            // ЧОО: организаций, сотрудников действующих/архивных/архивных старше 5 лет; объектов действующих/архивных/старше 5 и 10 лет; ОУЗ
            Assert.Equal(new[] { 1.0, 1, 2, 1, 2, 2, 1, 0, 1, 1 }, after.Zip(before, (a, b) => a - b).ToArray());
        }

        [Fact]
        public void Rs2Razdel2CountsEmployeeAndOrganisationDocumentsByMonth()
        {
            Guid chop = Guid.NewGuid(), ouz = Guid.NewGuid(), kli = Guid.NewGuid(), kliOuz = Guid.NewGuid();
            int y = DateTime.Now.Year;
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, IsSynced) VALUES ('{chop}', '{_uvd}', 107, 1, 0), ('{ouz}', '{_uvd}', 115, 1, 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f, pr_status) VALUES ('{kli}', '{chop}', 'Охранник', 1), ('{kliOuz}', '{ouz}', 'Другой', 1);" +
                "INSERT INTO mgo_doc (uidoc, ParentUid, tipdoc, pr_task, doc_status, datedoc, dt_status, datedo) VALUES " +
                $"(UUID(), '{kli}', 16, 2, 1, '{y}-01-15', NULL, NULL), (UUID(), '{kli}', 16, 2, 11, '{y}-01-16', NULL, NULL), " +
                $"(UUID(), '{kli}', 16, 0, 14, '{y}-01-01', '{y}-02-10', NULL), (UUID(), '{kli}', 16, 0, 1, '{y}-01-01', NULL, '{y}-06-30'), " +
                $"(UUID(), '{chop}', 16, 2, 1, '{y}-01-15', NULL, NULL), (UUID(), '{kliOuz}', 16, 2, 1, '{y}-01-15', NULL, NULL), " +
                $"(UUID(), '{chop}', 19, 2, 1, '{y}-03-05', NULL, NULL), (UUID(), '{chop}', 19, 0, 14, '{y}-01-01', '{y}-03-07', NULL), " +
                $"(UUID(), '{chop}', 19, 0, 1, '{y}-01-01', NULL, '{y}-04-20'), (UUID(), '{kli}', 19, 2, 1, '{y}-03-05', NULL, NULL)");

            Run(() => InjectionKernelHelper.Get<RS2_Razdel2_Facade>().PrintStatisticsDocuments(Uvds(_uvd).Single(), _log.Add, Shablon("RS2_Razdel2_RSLA_CHOO.xlsx")));

            using (var wb = Saved("RS2_Razdel2_RSLA_CHOO.xlsx"))
            {
                var ws = wb.Worksheet("РСЛа, РХИ (ЧОО)");
                // документы сотрудников ЧОО: задача в январе, аннулировано в феврале, срок в июне; итог в столбце N
                Assert.Equal(new[] { 1.0, 1, 1, 1, 1, 1 }, new[] { "B5", "N5", "C8", "N8", "G10", "N10" }.Select(a => ws.Cell(a).GetDouble()));
                // документы самих ЧОО: задача в марте, аннулировано в марте, срок в апреле
                Assert.Equal(new[] { 1.0, 1, 1, 1 }, new[] { "D14", "N14", "D17", "E19" }.Select(a => ws.Cell(a).GetDouble()));
            }
        }

        [Fact]
        public void UpdateLastPpKliFillsUsersWorkbook()
        {
            Guid ul = Guid.NewGuid(), kli = Guid.NewGuid(), inv = Guid.NewGuid();
            int y = DateTime.Now.Year;
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, tiporg, pr_status, namekrat, IsSynced) VALUES ('{ul}', '{_uvd}', 107, 1, 'ЧОП Барс', 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status, datedo, datepp) VALUES ('{kli}', '{ul}', 'Орлов', 'Олег', 'Олегович', '1980-03-15', 3, '{y}-02-01', '{y}-01-20');" +
                "INSERT INTO mgo_doc (uidoc, ParentUid, tipdoc, doc_status, datedoc, vidana) VALUES " +
                $"('{inv}', '{ul}', 1, 1, '{y}-01-10', NULL), (UUID(), '{kli}', 35, 1, '{y}-01-20', 'ЦЛРР'), (UUID(), '{kli}', 35, 1, '{y - 1}-01-20', 'старая');" +
                $"INSERT INTO mgo_dk (uid, uidoc, UidKli, datepp) VALUES (UUID(), '{inv}', '{kli}', '{y}-01-20')");
            var path = Path.Combine(PathHelper.GetTmpApplicationPath(), "medspravki_" + Guid.NewGuid() + ".xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("Справки");
                ws.Cell("A1").Value = "Фамилия";
                var row = new[] { "Орлов", "Олег", "Олегович", "15.03.1980", "", "", "ЧОП Барс", "ЦАО" };
                for (int c = 0; c < row.Length; c++) ws.Cell(2, c + 1).Value = row[c];
                row[0] = "Неизвестный";
                for (int c = 0; c < row.Length; c++) ws.Cell(3, c + 1).Value = row[c];
                wb.SaveAs(path);
            }

            Run(() => InjectionKernelHelper.Get<ExcelFileProcessing>().UpdateLastPpKli(_log.Add, path, "Справки", 2));

            Assert.Equal("Обработка завершена.", _log.Last());
            using (var wb = new XLWorkbook(path))
            {
                var ws = wb.Worksheet("Справки");
                Assert.Equal(new[] { "Уволен", "Пригл.", "Дата ПП", "Комиссия" }, new[] { "I1", "J1", "K1", "L1" }.Select(a => ws.Cell(a).GetString()));
                Assert.Equal(new[] { new DateTime(y, 2, 1).ToShortDateString(), new DateTime(y, 1, 10).ToShortDateString(), new DateTime(y, 1, 20).ToShortDateString(), "ЦЛРР" },
                    new[] { "I2", "J2", "K2", "L2" }.Select(a => ws.Cell(a).GetString()));
                Assert.Equal("", ws.Cell("K3").GetString());
            }
        }
    }
}
