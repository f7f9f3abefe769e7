using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Xunit;

namespace ValmeVan.Tests.Printing
{
    /// <summary>
    /// Печать по шаблонам Word (mgo_shablons): служба печати из ядра выбирает генератор по tipshablon, генератор
    /// заполняет шаблон из Templates данными подготовленных строк локальной MariaDB, TemplatesHelper сохраняет файл;
    /// в сохранённом документе ищутся значения сущности
    /// </summary>
    public class PrintingTests
    {
        private readonly Guid _uvd = Guid.NewGuid(), _ul = Guid.NewGuid(), _kli = Guid.NewGuid();

        public PrintingTests()
        {
            TestDatabase.EnsureCreated();
            ProgramContext.CurrentUser = new mgo_workers { f = "Инспекторов", i = "Пётр", o = "Петрович", dolg = "инспектор" };
            TestDatabase.Execute(
                $"INSERT INTO mgo_uvd (UidUvd, region, name_ao, name_uvd, name_bellator) VALUES ('{_uvd}', '77', 'ЦАО', 'ОМВД Центр', 'ОЛРР Центр');" +
                $"INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, namefull, tiporg, pr_status, IsSynced) VALUES ('{_ul}', '{_uvd}', 'ЧОО Щит', 'ООО ЧОО Щит', 107, 1, 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status) VALUES ('{_kli}', '{_ul}', 'Охранников', 'Иван', 'Иванович', '1980-01-01', 1);" +
                $"INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status, addr_full) VALUES (UUID(), '{_ul}', 1, '2020-01-01', 1, 'Москва, ул. Тверская, 1')");
        }

        private static mgo_shablons Shablon(string tbname, short tipshablon)
        {
            return InjectionKernelHelper.Get<IShablonsRepository>().Entities.First(s => s.tbname == tbname && s.tipshablon == tipshablon);
        }

        // файлы, которые печать сохранила в папку пользователя (TemplatesHelper.ShowFile)
        private static List<string> Print(Func<bool> print)
        {
            var dir = Path.GetDirectoryName(TemplatesHelper.GetTmpFileName("x.docx"));
            var before = Directory.GetFiles(dir);
            Assert.True(print());
            return Directory.GetFiles(dir).Except(before).ToList();
        }

        private static string PrintedText(Func<bool> print)
        {
            var file = Print(print).Single();
            using (var doc = WordprocessingDocument.Open(file, false))
                return doc.MainDocumentPart.Document.Body.InnerText;
        }

        private mgo_doc Doc(Guid parent, short tipdoc, string nomdocstr)
        {
            var uid = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, tipdoc, nomdocstr, seria, datedoc, doc_status) VALUES ('{uid}', '{parent}', {tipdoc}, '{nomdocstr}', 'АБ', '2024-03-05', 1)");
            return InjectionKernelHelper.Get<BellatorContext>().mgo_doc.Single(d => d.uidoc == uid);
        }

        [Fact]
        public void DocPrintFillsPersonDocumentTemplate()
        {
            var doc = Doc(_kli, 1, "123456");

            var text = PrintedText(() => InjectionKernelHelper.Get<IDocPrintService>().DocPrint(doc, Shablon("mgo_doc", 1)));

            Assert.Contains("Охранников", text);
            Assert.Contains("ЧОО Щит", text);
            Assert.Contains("Москва, ул. Тверская, 1", text);
            Assert.DoesNotContain("#", text);
        }

        [Fact]
        public void DocsPrintFillsOneTableRowPerDocument()
        {
            var kli2 = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status) VALUES ('{kli2}', '{_ul}', 'Сторожев', 'Олег', 'Олегович', '1990-02-02', 1)");
            var docs = new List<mgo_doc> { Doc(_kli, 15, "111111"), Doc(kli2, 15, "222222") };

            var text = PrintedText(() => InjectionKernelHelper.Get<IDocPrintService>().DocsPrint(docs, Shablon("mgo_doc", (short)TemplateTypes.ExcelAldazaReportDocSokr)));

            Assert.Contains("Охранников Иван Иванович", text);
            Assert.Contains("Сторожев Олег Олегович", text);
            Assert.True(text.IndexOf("111111", StringComparison.Ordinal) < text.IndexOf("222222", StringComparison.Ordinal));
            Assert.Contains("ОЛРР Центр", text);
            Assert.DoesNotContain("#", text);
        }

        [Fact]
        public void PermitListPrintsWeaponOnlyForThePersonWhoHasIt()
        {
            var kli2 = Guid.NewGuid();
            var kxoor = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, pr_status) VALUES ('{kli2}', '{_ul}', 'Сторожев', 'Олег', 'Олегович', '1990-02-02', 1)");
            var list = Doc(_ul, 5, "100000");
            // список печатается в порядке uidoc разрешений: оружие у первого, у второго его нет
            var permits = new[] { Doc(_kli, 15, "111111"), Doc(kli2, 15, "222222") }.OrderBy(d => d.uidoc.ToString()).ToList();
            TestDatabase.Execute(
                $"UPDATE mgo_doc SET pr_task = 2 WHERE uidoc IN ('{permits[0].uidoc}', '{permits[1].uidoc}');" +
                $"INSERT INTO mgo_kxo_or (UidKxoor, UidKxo, orname, orseria, ornomer, gw_orug) VALUES ('{kxoor}', UUID(), 'МР-71', 'ХХ', '987123', '2010');" +
                $"INSERT INTO mgo_dg (uid, uidoc, UidKxoor, PrStatus) VALUES (UUID(), '{permits[0].uidoc}', '{kxoor}', 1);" +
                $"INSERT INTO mgo_dd (uid, uidoc, list_uidoc, PrStatus) VALUES (UUID(), '{list.uidoc}', '{permits[0].uidoc}', 1), (UUID(), '{list.uidoc}', '{permits[1].uidoc}', 1)");

            var text = PrintedText(() => InjectionKernelHelper.Get<IDocPrintService>().DocPrint(list, Shablon("mgo_doc", 5)));

            Assert.Contains("Сторожев Олег Олегович", text);
            Assert.Contains("ХХ 987123", text);
            Assert.Equal(text.IndexOf("987123", StringComparison.Ordinal), text.LastIndexOf("987123", StringComparison.Ordinal));
        }

        [Fact]
        public void OhrObjPrintListsSecuredObjects()
        {
            TestDatabase.Execute($"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, nameobj, pr_status) VALUES (UUID(), '{_ul}', 'Склад N 7', 1)");
            var context = InjectionKernelHelper.Get<BellatorContext>();
            var org = context.mgo_ul.Single(u => u.UidUl == _ul);
            var objs = context.mgo_ohrobj.Where(o => o.UidUl == _ul).ToList();

            var text = PrintedText(() => InjectionKernelHelper.Get<IOhrObjPrintService>().DocPrint(org, Shablon("mgo_ohrobj", 1), objs));

            Assert.Contains("ЧОО Щит", text);
            Assert.Contains("Склад N 7", text);
        }

        [Fact]
        public void DocPrintFillsTemplateForOrganizationWithoutHead()
        {
            var doc = Doc(_ul, 8, "444444");

            var text = PrintedText(() => InjectionKernelHelper.Get<IDocPrintService>().DocPrint(doc, Shablon("mgo_doc", 30)));

            Assert.Contains("ЧОО Щит", text);
        }

        [Fact]
        public void PaymentsReportNamesOnlyTheRowsOwnPayer()
        {
            var doc = Doc(_kli, 47, "555555");
            var licence = Doc(_ul, 18, "666666");
            TestDatabase.Execute(
                $"INSERT INTO mgo_plata_doc (uid, uidoc, tipdoc, pr_task, kvit_num, date_pay) VALUES (UUID(), '{doc.uidoc}', 47, 2, 'К-1', '2031-05-05');" +
                $"INSERT INTO mgo_plata_doc (uid, uidoc, tipdoc, pr_task, kvit_num, date_pay) VALUES (UUID(), '{licence.uidoc}', 18, 2, 'К-2', '2031-05-06')");
            var uvd = InjectionKernelHelper.Get<BellatorContext>().mgo_uvd.Single(u => u.UidUvd == _uvd);

            var text = PrintedText(() => InjectionKernelHelper.Get<IBellatorPrintService>().DocPrint(uvd, Shablon("mgo_uvd", 7), new DateTime(2031, 5, 1), new DateTime(2031, 5, 31)));

            Assert.Contains("К-2", text);
            Assert.Single(text.Split(new[] { "Охранников Иван Иванович" }, StringSplitOptions.None).Skip(1));
        }

        [Fact]
        public void KxoUchAndAdresPrintFillTheirTemplates()
        {
            Guid kxo = Guid.NewGuid(), uch = Guid.NewGuid(), addr = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_kxo (UidKxo, UidUl, kxo_name, pr_status) VALUES ('{kxo}', '{_ul}', 'КХО N 1', 1);" +
                $"INSERT INTO mgo_uch (UidUch, UidUl, rname, pr_status) VALUES ('{uch}', '{_ul}', 'Учредителев Семён Семёнович', 1);" +
                $"INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status, addr_full) VALUES ('{addr}', '{_kli}', {(int)TipAddress.UVDUL}, '2021-01-01', 1, 'Москва, ул. Охранная, 5')");

            var kxoText = PrintedText(() => InjectionKernelHelper.Get<IKxoPrintService>().DocPrint(
                InjectionKernelHelper.Get<BellatorContext>().mgo_kxo.Single(k => k.UidKxo == kxo), Shablon("mgo_kxo", 1)));
            Assert.Contains("ООО ЧОО Щит", kxoText);

            var uchText = PrintedText(() => InjectionKernelHelper.Get<IUchPrintService>().DocPrint(
                InjectionKernelHelper.Get<BellatorContext>().mgo_uch.Single(u => u.UidUch == uch), Shablon("mgo_uch", 1)));
            Assert.Contains("Учредителев", uchText);
            Assert.Contains("ОЛРР Центр", uchText);

            var adresText = PrintedText(() => InjectionKernelHelper.Get<IAdresPrintService>().DocPrint(
                InjectionKernelHelper.Get<BellatorContext>().mgo_address.Single(a => a.UidAddr == addr), Shablon("mgo_address", (short)TipShablon.AktOsmVUvedOU)));
            Assert.Contains("Москва, ул. Охранная, 5", adresText);
            Assert.Contains("ОЛРР Центр", adresText);
        }

        [Fact]
        public void OrganizationCardFillsEveryTag()
        {
            TestDatabase.Execute(
                $"INSERT INTO mgo_uch (UidUch, UidUl, rname, pr_status) VALUES (UUID(), '{_ul}', 'Учредителев С. С.', 1);" +
                $"INSERT INTO mgo_kxo (UidKxo, UidUl, kxo_name, pr_status) VALUES (UUID(), '{_ul}', 'КХО N 2', 1)");
            var context = InjectionKernelHelper.Get<BellatorContext>();
            ProgramContext.CurrentUvd = context.mgo_uvd.Single(u => u.UidUvd == _uvd);

            var text = PrintedText(() => InjectionKernelHelper.Get<IOrganizationPrintService>().DocPrint(context.mgo_ul.Single(u => u.UidUl == _ul), Shablon("mgo_ul", 1)));

            Assert.Contains("Учредителев С. С.", text);
            Assert.Contains("КХО N 2", text);
            Assert.DoesNotContain("#", text);
        }

        [Fact]
        public void LicenceDocumentIsOfferedItsTemplates()
        {
            // запрос SelectPrintDocDialogViewModel.SetItems в ЛРР (конструктору диалога нужен WPF): шаблоны по tipdoc документа
            var names = InjectionKernelHelper.Get<IShablonsRepository>().Entities
                .Where(s => s.tbname == "mgo_doc" && s.tipdoc == 8 && s.arc != true && s.pr_bellator == true).Select(s => s.namefile).ToList();

            Assert.Equal(new[] { "T112.docx", "T134.docx", "T135.docx", "T136.docx" }, names.OrderBy(n => n));
        }

        [Fact]
        public void EmployeeStatementGetsCityOfOrganisationAddress()
        {
            TestDatabase.Execute($"INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status, obl, gor, addr_full) VALUES (UUID(), '{_ul}', 1, '2022-01-01', 1, 'Московская обл.', 'Зеленоград', 'корп. 1')");
            var context = InjectionKernelHelper.Get<BellatorContext>();

            var data = new T119DataSource(context).GetTempladeData(context.mgo_kli.Single(k => k.UidKli == _kli));

            Assert.Equal("Зеленоград", data.CommonData["city"]);
        }

        [Fact]
        public void DepartmentReportCountsOnlyTheDepartmentsDocuments()
        {
            Guid otherUl = Guid.NewGuid(), otherKli = Guid.NewGuid();
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, tiporg, pr_status, IsSynced) VALUES ('{otherUl}', UUID(), 'ЧОО Меч', 107, 1, 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f, pr_status) VALUES ('{otherKli}', '{otherUl}', 'Сторожев', 1)");
            Doc(_kli, 16, "161616");
            Doc(otherKli, 16, "171717");
            var context = InjectionKernelHelper.Get<BellatorContext>();

            var data = new T65DataSource(context).GetTempladeData(context.mgo_uvd.Where(u => u.UidUvd == _uvd).ToList(), Shablon("mgo_uvd", 20), new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

            Assert.Equal("1", data.CommonData["5.2"]);
        }

        [Fact]
        public void ShablonWithUnknownTipshablonPrintsNothing()
        {
            var doc = Doc(_kli, 1, "999999");
            var shablon = new mgo_shablons { tbname = "mgo_doc", tipshablon = 9999, namefile = "T44.docx" };

            Assert.Empty(Print(() => InjectionKernelHelper.Get<IDocPrintService>().DocPrint(doc, shablon)));
        }

        [Fact]
        public void ScanOfImageIsCompressedAndPdfKeptAsIs()
        {
            var service = InjectionKernelHelper.Get<IScanDocTransformService>();
            var png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            var pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            using (var bmp = new Bitmap(400, 300))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
                bmp.Save(png, ImageFormat.Png);
            }
            File.WriteAllBytes(pdf, new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D });

            var scan = service.PrepareGraphicDocument(png);
            using (var image = Image.FromStream(new MemoryStream(scan)))
                Assert.Equal(400, image.Width);
            Assert.Equal(File.ReadAllBytes(pdf), service.PrepareGraphicDocument(pdf));
            Assert.False(service.DocumentCanProcess("scan.txt"));
        }
    }
}
