using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Xunit;

namespace ValmeVan.Tests.EntityFramework
{
    /// <summary>
    /// Запросы и сохранения через BellatorContext и репозитории программы на локальной MariaDB (провайдер stubs/MySql.Data.EntityFramework)
    /// </summary>
    public class QueryShapesTests : IDisposable
    {
        private readonly Guid _ul = Guid.NewGuid(), _ul2 = Guid.NewGuid(), _kli = Guid.NewGuid(), _oo = Guid.NewGuid(), _kxo = Guid.NewGuid(), _uch = Guid.NewGuid();
        private readonly Guid _addrLatest = Guid.NewGuid(), _doc1 = Guid.NewGuid(), _doc2 = Guid.NewGuid(), _doc3 = Guid.NewGuid();

        public QueryShapesTests()
        {
            TestDatabase.EnsureCreated();
            // организация с сотрудником, объектом охраны, КХО и учредителем; вторая организация — чужие строки
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, IsSynced) VALUES ('{_ul}', '{_ul2}', 'ООО «Щит 100%»', 0), ('{_ul2}', '{_ul2}', 'ООО «Щит 1000»', 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f) VALUES ('{_kli}', '{_ul}', 'Иванов');" +
                $"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl) VALUES ('{_oo}', '{_ul}');" +
                $"INSERT INTO mgo_kxo (UidKxo, UidUl) VALUES ('{_kxo}', '{_ul}');" +
                $"INSERT INTO mgo_uch (UidUch, UidUl) VALUES ('{_uch}', '{_ul}');" +
                "INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status) VALUES " +
                $"(UUID(), '{_ul}', 1, '2020-01-01', 1), ('{_addrLatest}', '{_ul}', 2, '2021-05-01', 1), (UUID(), '{_ul}', 2, '2022-01-01', 2), " +
                $"(UUID(), '{_kli}', 1, '2020-01-01', 1), (UUID(), '{_oo}', 1, '2020-01-01', 1), (UUID(), '{_kxo}', 1, '2020-01-01', 1), " +
                $"(UUID(), '{_uch}', 1, '2020-01-01', 1), (UUID(), '{_ul2}', 1, '2020-01-01', 1);" +
                "INSERT INTO mgo_doc (uidoc, ParentUid, tipdoc, datedoc, nomdocstr) VALUES " +
                $"('{_doc1}', '{_kli}', 24, '2010-01-01', '№1'), ('{_doc2}', '{_oo}', 1, '2022-01-01', '№2'), ('{_doc3}', '{_ul2}', 24, '2010-01-01', '№3');" +
                $"INSERT INTO mgo_dd (uid, uidoc, list_uidoc) VALUES (UUID(), '{_doc1}', '{_doc2}'), (UUID(), '{_doc1}', NULL);" +
                $"INSERT INTO mgo_dh (uid, uidoc) VALUES (UUID(), '{_doc1}'); INSERT INTO mgo_dk (uid, uidoc) VALUES (UUID(), '{_doc1}');" +
                $"INSERT INTO mgo_dg (uid, uidoc) VALUES (UUID(), '{_doc1}'); INSERT INTO mgo_po (uidoc, textprov) VALUES ('{_doc1}', 'проверка');" +
                $"INSERT INTO mgo_docrekv (uidoc, param, vl) VALUES ('{_doc1}', 1, 'а'), ('{_doc1}', 2, 'б');" +
                "INSERT INTO mgo_kxo_or (UidKxoor, UidKxo, uidoc, code_gun, orname) VALUES " +
                $"(UUID(), '{_kxo}', '{_doc2}', 1, 'ИЖ-71'), (UUID(), '{_kxo}', '{_doc2}', 1, 'МР-654К'), (UUID(), '{_kxo}', '{_doc2}', 1, 'ИЖ-71'), (UUID(), '{_kxo}', '{_doc2}', 2, 'ИЖ-71')");
        }

        public void Dispose()
        {
            // строки теста убираются, чтобы не мешать другим тестам
            var parents = string.Join(",", new[] { _ul, _ul2, _kli, _oo, _kxo, _uch }.Select(g => "'" + g + "'"));
            var docs = string.Join(",", new[] { _doc1, _doc2, _doc3 }.Select(g => "'" + g + "'"));
            TestDatabase.Execute($"DELETE FROM mgo_address WHERE ParentUid IN ({parents}); DELETE FROM mgo_kxo_or WHERE UidKxo='{_kxo}';" +
                string.Concat(new[] { "mgo_dd", "mgo_dh", "mgo_dk", "mgo_dg", "mgo_po", "mgo_docrekv", "mgo_doc" }.Select(t => $"DELETE FROM {t} WHERE uidoc IN ({docs});")) +
                string.Concat(new[] { "mgo_kli", "mgo_ohrobj", "mgo_kxo", "mgo_uch", "mgo_ul" }.Select(t => $"DELETE FROM {t} WHERE UidUl IN ({parents});")));
        }

        [Fact]
        public void RepositoriesReadRowsOfOneOrganisation()
        {
            var uow = InjectionKernelHelper.Get<IUnitOfWork>();
            var addrRepos = uow.AddrRepos;
            var docsRepos = uow.DocsRepos;
            var empsRepos = uow.EmplRepos;

            // объединение адресов организации, её сотрудников, объектов, КХО и учредителей
            Assert.Equal(7, addrRepos.GetAllAdresForOrg(_ul).Count());
            Assert.Equal(new[] { _doc1, _doc2 }.OrderBy(g => g), docsRepos.GetAllDocsForOrg(_ul).Select(d => d.uidoc).ToList().OrderBy(g => g));
            // последняя действующая строка (как StatusFacade)
            Assert.Equal(_addrLatest, addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == _ul && d.pr_status == 1 && (d.tip == 1 || d.tip == 2)).UidAddr);
            Assert.Null(addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == _ul && d.tip == 3));

            // Contains на List<Guid> и short?[] (как CheckDeleteOldDocAktPp), на подзапросе IQueryable
            var listKli = empsRepos.Entities.Where(u => u.UidUl == _ul).Select(s => s.UidKli).ToList();
            short?[] tips = { 24, 35 };
            Assert.Equal(_doc1, docsRepos.Entities.Where(w => listKli.Contains(w.ParentUid) && tips.Contains(w.tipdoc) && w.datedoc < new DateTime(2015, 1, 1)).Single().uidoc);
            var kliOfUl = empsRepos.Entities.Where(k => k.UidUl == _ul).Select(k => (Guid?)k.UidKli);
            Assert.Equal(_doc1, docsRepos.Entities.Where(d => kliOfUl.Contains(d.ParentUid)).Single().uidoc);
            Assert.Equal(_doc2, docsRepos.GetDocsForDocument(_doc1).Single().uidoc);

            // документ со всеми подчинёнными таблицами
            var doc = docsRepos.DocsWithChilds.Single(d => d.uidoc == _doc1);
            Assert.Equal(new[] { 2, 1, 1, 1, 2 }, new[] { doc.mgo_dd.Count, doc.mgo_dh.Count, doc.mgo_dk.Count, doc.mgo_dg.Count, doc.mgo_docrekv.Count });
            Assert.Equal("проверка", doc.mgo_po.textprov);
            Assert.Null(docsRepos.DocsWithChilds.Single(d => d.uidoc == _doc2).mgo_po);
        }

        [Fact]
        public void RussianLikeAndGroupsWithElements()
        {
            TestDatabase.Execute("INSERT INTO mgo_streets (rname, nom_ozom) VALUES ('Тверская ул.', 7), ('Тверской бул.', 8)");
            try
            {
                // LIKE по нижнему регистру с кириллицей и группировка целых групп (StreetsRepository)
                var streets = InjectionKernelHelper.Get<IStreetsRepository>().GetStreets(" ТВЕР ");
                Assert.Equal(new[] { "Тверская ул.", "Тверской бул." }, streets.Select(s => s.rname).OrderBy(s => s));
            }
            finally
            {
                TestDatabase.Execute("DELETE FROM mgo_streets WHERE nom_ozom IN (7, 8)");
            }

            using (var context = InjectionKernelHelper.Get<BellatorContext>())
            {
                var ours = new List<Guid> { _ul, _ul2 };
                var uls = context.mgo_ul.AsNoTracking().Where(u => ours.Contains(u.UidUl));
                // % и _ в образце — обычные символы
                Assert.Equal(_ul, uls.Single(u => u.namekrat.Contains("100%")).UidUl);
                Assert.Equal(2, uls.Count(u => u.namekrat.StartsWith("ООО «Щит") && !u.namekrat.EndsWith("_»")));
                Assert.Equal(_ul2, uls.Single(u => u.namekrat.EndsWith("1000»")).UidUl);

                // группировка с элементами группы (как T76DataSource)
                var grouporspec = context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == _doc2 && o.code_gun == 1).GroupBy(o => o.orname).Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();
                Assert.Equal(new[] { "ИЖ-71:2", "МР-654К:1" }, grouporspec.Select(g => g.OrName + ":" + g.CurentGroup.Count()).OrderBy(s => s));
            }
        }

        [Fact]
        public void QueryAfterChangeDatabaseReadsTheOtherDatabase()
        {
            TestDatabase.Execute("DROP DATABASE IF EXISTS valmevan_ef2; CREATE DATABASE valmevan_ef2 CHARACTER SET cp1251;" +
                "CREATE TABLE valmevan_ef2.mgo_ul LIKE valmevan.mgo_ul;" +
                $"INSERT INTO valmevan_ef2.mgo_ul (UidUl, UidUvd, namekrat, IsSynced) VALUES ('{_ul}', '{_ul2}', 'Временная база', 0)");
            try
            {
                var uow = InjectionKernelHelper.Get<IUnitOfWork>();
                uow.ChangeDatabase("valmevan_ef2");
                Assert.Equal("valmevan_ef2", uow.DatabaseName);
                Assert.Equal(new[] { "Временная база" }, uow.OrgsRepos.Entities.Select(u => u.namekrat).ToList());
            }
            finally
            {
                TestDatabase.Execute("DROP DATABASE valmevan_ef2");
            }
        }

        [Fact]
        public void SaveChangesInsertsUpdatesAndDeletes()
        {
            // таблица с автоинкрементным ключом через SettingsRepository
            var settings = InjectionKernelHelper.Get<ISettingsRepository>();
            settings.SaveSetting("ТестEF", "один");
            var id = Convert.ToInt32(TestDatabase.Scalar("SELECT Id FROM mgo_settings WHERE PropertyName='ТестEF' AND PropertyValue='один'"));
            settings.SaveSetting("ТестEF", "два");
            Assert.Equal("два", TestDatabase.Scalar($"SELECT PropertyValue FROM mgo_settings WHERE Id={id}"));
            Assert.True(settings.DeleteForever(new mgo_settings { Id = id }));
            Assert.Equal(0L, Convert.ToInt64(TestDatabase.Scalar("SELECT COUNT(*) FROM mgo_settings WHERE PropertyName='ТестEF'")));

            var uid = Guid.NewGuid();
            using (var context = InjectionKernelHelper.Get<BellatorContext>())
            {
                var st = new mgo_settings { PropertyName = "ТестEF2", PropertyValue = "x" };
                context.mgo_settings.Add(st);
                context.mgo_ul.Add(new mgo_ul { UidUl = uid, UidUvd = _ul2, namekrat = "Новая 'ЧОП' \\ %", dateot = new DateTime(2023, 3, 4), PrGbr = true, tiporg = 5 });
                Assert.Equal(2, context.SaveChanges());
                Assert.Equal("ТестEF2", TestDatabase.Scalar($"SELECT PropertyName FROM mgo_settings WHERE Id={st.Id}"));
                Assert.Equal("Новая 'ЧОП' \\ %|2023-03-04|1|5|" + _ul2, TestDatabase.Scalar($"SELECT CONCAT(namekrat,'|',dateot,'|',PrGbr+0,'|',tiporg,'|',UidUvd) FROM mgo_ul WHERE UidUl='{uid}'"));

                var ul = context.mgo_ul.Single(u => u.UidUl == uid);
                ul.namekrat = "Изменена";
                ul.PrGbr = false;
                ul.dateot = null;
                Assert.Equal(1, context.SaveChanges());
                Assert.Equal("Изменена|1|0", TestDatabase.Scalar($"SELECT CONCAT(namekrat,'|',dateot IS NULL,'|',PrGbr+0) FROM mgo_ul WHERE UidUl='{uid}'"));

                context.mgo_ul.Remove(ul);
                context.mgo_settings.Remove(st);
                Assert.Equal(2, context.SaveChanges());
                Assert.Equal(0L, Convert.ToInt64(TestDatabase.Scalar($"SELECT (SELECT COUNT(*) FROM mgo_ul WHERE UidUl='{uid}') + (SELECT COUNT(*) FROM mgo_settings WHERE Id={st.Id})")));
            }
        }
    }
}
