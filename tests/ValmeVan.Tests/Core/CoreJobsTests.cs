using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Utility;
using Xunit;

namespace ValmeVan.Tests.Core
{
    public class CoreJobsTests
    {
        private static long Count(string sql)
        {
            return Convert.ToInt64(TestDatabase.Scalar(sql));
        }

        // вход, как в клиенте: WorkersFacade.LoginUser, пароль admin из Update_admin
        private static mgo_workers LoginAdmin()
        {
            TestDatabase.EnsureCreated();
            var user = InjectionKernelHelper.Get<WorkersFacade>().LoginUser("admin", "1");
            ProgramContext.CurrentUser = user;
            return user;
        }

        [Fact]
        public void WorkerLogsInWithHashedPasswordAndWrongPasswordIsRefused()
        {
            var user = LoginAdmin();
            Assert.NotNull(user);
            Assert.Equal(SecurityUtilities.EncodePassword("1"), user.password);
            Assert.NotEqual("1", user.password);
            Assert.Null(InjectionKernelHelper.Get<WorkersFacade>().LoginUser("admin", "2"));
            Assert.Null(InjectionKernelHelper.Get<WorkersFacade>().LoginUser("nobody", "1"));
            Assert.Contains("<Login>admin</Login>", InjectionKernelHelper.Get<WorkersFacade>().ListUsersForLogin());
        }

        private static void CheckCrud<T>(ICrudRepository<T> repo, T entity, Guid key, Action<T> edit, string table, string keyColumn) where T : class
        {
            string name = typeof(T).Name;
            repo.AddOrUpdateEntity(entity);
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_add_history WHERE EntityTypeName = '{name}' AND EntityKeys = '{key}'"));

            var found = repo.GetEntityByKey(key);
            Assert.NotNull(found);
            edit(found);
            repo.AddOrUpdateEntity(found);
            Assert.True(Count($"SELECT COUNT(*) FROM mgo_update_history WHERE EntityTypeName = '{name}' AND EntityKeys = '{key}'") > 0);

            Assert.True(string.IsNullOrEmpty(repo.DeleteEntityByKey(found)));
            Assert.Equal(0, Count($"SELECT COUNT(*) FROM {table} WHERE {keyColumn} = '{key}'"));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_delete_history WHERE EntityTypeName = '{name}' AND EntityKeys = '{key}'"));
        }

        [Fact]
        public void EntitiesAreCreatedEditedFoundAndDeletedWithHistory()
        {
            LoginAdmin();
            Guid ul = Guid.NewGuid(), kli = Guid.NewGuid(), doc = Guid.NewGuid(), addr = Guid.NewGuid(), obj = Guid.NewGuid(), kxo = Guid.NewGuid(), or = Guid.NewGuid();
            CheckCrud(InjectionKernelHelper.Get<IOrganizationsRepository>(), new mgo_ul { UidUl = ul, UidUvd = Guid.NewGuid(), namekrat = "ЧОП", pr_status = 1, tiporg = 107 }, ul, e => e.namekrat = "ЧОП 2", "mgo_ul", "UidUl");
            CheckCrud(InjectionKernelHelper.Get<IEmployeesRepository>(), new mgo_kli { UidKli = kli, UidUl = ul, f = "Иванов", pr_status = 1 }, kli, e => e.f = "Петров", "mgo_kli", "UidKli");
            CheckCrud(InjectionKernelHelper.Get<IDocumentsRepository>(), new mgo_doc { uidoc = doc, ParentUid = kli, ParentType = 4, tipdoc = 11, doc_status = 1, nomdocstr = "1" }, doc, e => e.nomdocstr = "2", "mgo_doc", "uidoc");
            CheckCrud(InjectionKernelHelper.Get<IAddressesRepository>(), new mgo_address { UidAddr = addr, ParentUid = kli, ParentType = 4, tip = 5, dateot = DateTime.Today, pr_status = 1, street = "Ленина" }, addr, e => e.street = "Мира", "mgo_address", "UidAddr");
            CheckCrud(InjectionKernelHelper.Get<ISecuredObjectsRepository>(), new mgo_ohrobj { UidOhrobj = obj, UidUl = ul, pr_status = 1 }, obj, e => e.pr_status = 2, "mgo_ohrobj", "UidOhrobj");
            CheckCrud(InjectionKernelHelper.Get<IWeaponRoomsRepository>(), new mgo_kxo { UidKxo = kxo, UidUl = ul, pr_status = 1, kxo_name = "КХО" }, kxo, e => e.kxo_name = "КХО 2", "mgo_kxo", "UidKxo");
            CheckCrud(InjectionKernelHelper.Get<IWeaponsRepository>(), new mgo_kxo_or { UidKxoor = or, UidKxo = kxo, orname = "ИЖ", sostor = 0 }, or, e => e.orname = "МР", "mgo_kxo_or", "UidKxoor");

            // отказ удалить ссылку на оружие оставляет документ, и реквизиты остаются с ним
            var docs = InjectionKernelHelper.Get<IDocumentsRepository>();
            docs.AddOrUpdateEntity(new mgo_doc { uidoc = doc, ParentUid = kli, ParentType = 4, tipdoc = 11, doc_status = 1, nomdocstr = "3" });
            TestDatabase.Execute($"INSERT INTO mgo_docrekv (uidoc, param, vl) VALUES ('{doc}', 1, 'А'); INSERT INTO mgo_dg (uid, uidoc, PrStatus) VALUES (UUID(), '{doc}', 1)");
            Assert.False(string.IsNullOrEmpty(docs.DeleteEntityByKey(docs.GetEntityByKey(doc), s => false)));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_docrekv WHERE uidoc = '{doc}'"));
        }

        [Fact]
        public void StatusFacadeMovesRecordsWithNeededDataToActual()
        {
            LoginAdmin();
            Guid ul = Guid.NewGuid(), ready = Guid.NewGuid(), notReady = Guid.NewGuid(), kli = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, pr_status) VALUES ('{ready}', '{ul}', 2), ('{notReady}', '{ul}', 2)");
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status) VALUES ('{kli}', '{ul}', 2)");
            TestDatabase.Execute($"INSERT INTO mgo_address (UidAddr, ParentUid, ParentType, tip, pr_status, dateot) VALUES ('{Guid.NewGuid()}', '{ready}', 6, 7, 1, '2020-01-01')");
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status) VALUES ('{Guid.NewGuid()}', '{ready}', 6, 21, 1), ('{Guid.NewGuid()}', '{ready}', 6, 22, 1)");

            var log = new List<string>();
            InjectionKernelHelper.Get<StatusFacade>().TransferFromRegistrationToActual(log.Add);

            Assert.Equal(1L, Count($"SELECT pr_status FROM mgo_ohrobj WHERE UidOhrobj = '{ready}'"));
            Assert.Equal("admin", TestDatabase.Scalar($"SELECT LoginStatus FROM mgo_ohrobj WHERE UidOhrobj = '{ready}'"));
            Assert.Equal(2L, Count($"SELECT pr_status FROM mgo_ohrobj WHERE UidOhrobj = '{notReady}'"));
            Assert.Equal(2L, Count($"SELECT pr_status FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal("Операция выполнена.", log.Last());
        }

        [Fact]
        public void RecalcServicesSetPeriodicCheckTermAndWithGunFlags()
        {
            LoginAdmin();
            Guid ul = Guid.NewGuid(), kli = Guid.NewGuid(), obj = Guid.NewGuid(), uvd = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_uvd (UidUvd, region) VALUES ('{uvd}', '69')");
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced, tiporg, pr_status, namekrat) VALUES ('{ul}', '{uvd}', 0, 107, 1, 'ЧОП')");
            TestDatabase.Execute($"INSERT IGNORE INTO mgo_tiporg (tiporg, kodkategorii) VALUES (107, 51)");
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status, dateot, birthday) VALUES ('{kli}', '{ul}', 1, '2020-01-01', '1990-01-01')");
            // действующее удостоверение, паспорт, акт периодической проверки (успешно) и адрес объекта
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status, datedoc, datedo, nomdocstr, seria) VALUES "
                + $"('{Guid.NewGuid()}', '{kli}', 4, 15, 1, '{DateTime.Today.AddYears(-1):yyyy-MM-dd}', '{DateTime.Today.AddYears(1):yyyy-MM-dd}', '777', 'УД'), "
                + $"('{Guid.NewGuid()}', '{kli}', 4, 11, 1, '2015-01-01', NULL, '123456', '4500')");
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status, datedoc, result, kodkat) VALUES ('{Guid.NewGuid()}', '{kli}', 4, 24, 1, '{DateTime.Today.AddMonths(-2):yyyy-MM-dd}', 1, 52)");
            TestDatabase.Execute($"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, pr_status) VALUES ('{obj}', '{ul}', 1)");
            TestDatabase.Execute($"INSERT INTO mgo_address (UidAddr, ParentUid, ParentType, tip, pr_status, dateot, addr_full, KodRegion, om) VALUES ('{Guid.NewGuid()}', '{obj}', 6, 7, 1, '2020-01-01', 'г. Тверь', '69', '2801')");

            var orgs = InjectionKernelHelper.Get<IOrganizationsRepository>().Entities.Where(o => o.UidUl == ul).ToList();
            var log = new List<string>();
            InjectionKernelHelper.Get<EmployesFacade>().RecalcPeriodicCheckTerm(orgs, log.Add);
            InjectionKernelHelper.Get<EmployesFacade>().RecalcWithGunFlag(orgs, log.Add);
            InjectionKernelHelper.Get<SecuredObjectsFacade>().RecalcWithGunFlag(orgs, log.Add);
            InjectionKernelHelper.Get<OrganizationsFacade>().RecalcWithGunFlag(orgs, log.Add);

            Assert.Equal(DateTime.Today.AddMonths(-2).AddYears(1), Convert.ToDateTime(TestDatabase.Scalar($"SELECT datepp FROM mgo_kli WHERE UidKli = '{kli}'")));
            Assert.Equal(52L, Count($"SELECT KodkatPp FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal(1L, Count($"SELECT pr_udlo FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal("777", TestDatabase.Scalar($"SELECT UdloNumber FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal(1L, Count($"SELECT pr_pasp FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal(0L, Count($"SELECT pr_oruzh FROM mgo_kli WHERE UidKli = '{kli}'"));
            Assert.Equal("69", TestDatabase.Scalar($"SELECT KodRegion FROM mgo_ohrobj WHERE UidOhrobj = '{obj}'"));
            Assert.Equal("2801", TestDatabase.Scalar($"SELECT PoliceDepCode FROM mgo_ohrobj WHERE UidOhrobj = '{obj}'"));
            Assert.Contains("100% СОТР.", log);
        }

        [Fact]
        public void SecuredObjectIsCopiedAndArchivedInformationIsDeleted()
        {
            LoginAdmin();
            Guid from = Guid.NewGuid(), to = Guid.NewGuid(), obj = Guid.NewGuid(), uvd = Guid.NewGuid(), oldKli = Guid.NewGuid(), newKli = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, pr_status, nameobj) VALUES ('{obj}', '{from}', 1, 'Склад')");
            TestDatabase.Execute($"INSERT INTO mgo_address (UidAddr, ParentUid, ParentType, tip, pr_status, dateot, addr_full) VALUES ('{Guid.NewGuid()}', '{obj}', 6, 7, 1, '2020-01-01', 'ул. Мира')");

            var so = InjectionKernelHelper.Get<ISecuredObjectsRepository>().Entities.First(o => o.UidOhrobj == obj);
            InjectionKernelHelper.Get<SecuredObjectsFacade>().CopySecuredObject(so, to);

            Assert.Equal(1L, Count($"SELECT COUNT(*) FROM mgo_ohrobj WHERE UidUl = '{to}' AND nameobj = 'Склад' AND inspector = 'admin' AND UidOhrobj <> '{obj}'"));
            Assert.Equal(1L, Count($"SELECT COUNT(*) FROM mgo_address a JOIN mgo_ohrobj o ON a.ParentUid = o.UidOhrobj WHERE o.UidUl = '{to}' AND a.addr_full = 'ул. Мира'"));
            Assert.Equal(1L, Count($"SELECT COUNT(*) FROM mgo_ohrobj WHERE UidOhrobj = '{obj}' AND UidUl = '{from}'"));

            // архивные сотрудники, уволенные раньше даты, удаляются вместе с адресами и документами
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced) VALUES ('{from}', '{uvd}', 0)");
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status, datedo) VALUES ('{oldKli}', '{from}', 3, '2001-01-01'), ('{newKli}', '{from}', 3, '{DateTime.Today:yyyy-MM-dd}')");
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status) VALUES ('{Guid.NewGuid()}', '{oldKli}', 4, 11, 1)");
            // архивный сотрудник организации другого подразделения остаётся
            Guid otherUl = Guid.NewGuid(), otherKli = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced) VALUES ('{otherUl}', '{Guid.NewGuid()}', 0)");
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status, datedo) VALUES ('{otherKli}', '{otherUl}', 3, '2001-01-01')");
            var log = new List<string>();
            InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteArcEmpl(uvd, DateTime.Today.AddYears(-5), log.Add);

            Assert.Equal(0L, Count($"SELECT COUNT(*) FROM mgo_kli WHERE UidKli = '{oldKli}'"));
            Assert.Equal(0L, Count($"SELECT COUNT(*) FROM mgo_doc WHERE ParentUid = '{oldKli}'"));
            Assert.Equal(1L, Count($"SELECT COUNT(*) FROM mgo_kli WHERE UidKli = '{newKli}'"));
            Assert.Equal(1L, Count($"SELECT COUNT(*) FROM mgo_kli WHERE UidKli = '{otherKli}'"));
            Assert.Equal("Удаление завершено.", log.Last());
        }
    }
}
