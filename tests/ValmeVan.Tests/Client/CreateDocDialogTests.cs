using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Repository.Concrete;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel;
using Xunit;

namespace ValmeVan.Tests.Client
{
    /// <summary>
    /// What «Создать» offers (SelectCreateDocDialogViewModel.SetItems) on the created database's dictionary 7003.
    /// </summary>
    public class CreateDocDialogTests
    {
        [Fact]
        public void CreateDialogOffersGroupApplicationsAndKindsOfEverySaveCase()
        {
            TestDatabase.EnsureCreated();
            ProgramContext.CurrentUser = InjectionKernelHelper.Get<BellatorContext>().mgo_workers.Single(w => w.login == "admin");
            ProgramContext.ProgramType = ProgramTypes.Chop;
            var dialog = new SelectCreateDocDialogViewModel(InjectionKernelHelper.Get<MainDictionary>());
            Func<string, int, bool, int[]> offered = (table, tipDoc, group) =>
            {
                dialog.SetItems(table, tipDoc, group);
                return dialog.Items.Select(i => (int)i.valsl).ToArray();
            };

            // заявления охранников: групповой документ из выделенных сотрудников
            Assert.Contains(12, offered("mgo_kli", 0, true));
            Assert.Contains(70, offered("mgo_kli", 0, true));
            Assert.DoesNotContain(70, offered("mgo_kli", 0, false));
            // приглашения (1, 7) и предписания (5, 6) - групповые документы из выделенных сотрудников
            Assert.Subset(new HashSet<int>(offered("mgo_kli", 0, true)), new HashSet<int> { 1, 5, 6, 7 });
            Assert.Empty(offered("mgo_kli", 0, false).Intersect(new[] { 1, 5, 6, 7 }));
            // пара «документ 16 → 4/9», и ничего для документов другого вида
            Assert.Equal(new[] { 4, 9 }, offered("mgo_doc", 16, true).OrderBy(v => v));
            Assert.Empty(offered("mgo_doc", 15, true));
            // кейс сохранения 106 (прежде без вида) предлагается организации; 61 (шаблон 31, без кейса) - нет
            var single = offered("mgo_ul", 0, false);
            Assert.Contains(106, single);
            Assert.Equal(106, DocumentsFacade.GetDocumentKindByType(106).NumTemplate);
            Assert.DoesNotContain(61, single);
        }

        // «Добавить в документ» на списке сотрудников (DetailsBaseViewModel.AddToDocumentCommand) для приглашения организации
        [Fact]
        public void AddToInvitationStoresEachEmployeeOnceAndSetsInvitationFlag()
        {
            TestDatabase.EnsureCreated();
            ProgramContext.CurrentUser = InjectionKernelHelper.Get<BellatorContext>().mgo_workers.Single(w => w.login == "admin");
            ProgramContext.ProgramType = ProgramTypes.Chop;
            Guid ul = Guid.NewGuid(), doc = Guid.NewGuid(), working = Guid.NewGuid(), dismissed = Guid.NewGuid();
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced, tiporg, pr_status, namekrat) VALUES ('{ul}', '{Guid.NewGuid()}', 0, 107, 1, 'ЧОП')");
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status, datepp, kodkat) VALUES ('{working}', '{ul}', 1, '2027-03-01', 52), ('{dismissed}', '{ul}', 12, '2027-04-01', 52)");
            TestDatabase.Execute($"INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, doc_status, datedoc, nomdocstr) VALUES ('{doc}', '{ul}', 2, 1, 1, '2026-12-01', '1')");
            var employees = InjectionKernelHelper.Get<IEmployeesRepository>().Entities.Where(k => k.UidUl == ul).OrderBy(k => k.pr_status).ToList();

            for (var time = 0; time < 2; time++)
            {
                InjectionKernelHelper.Get<DocumentsFacade>().SaveGroupDataForDocument(doc, typeof(mgo_kli), employees.Select(k => (object)k).ToList());
                InjectionKernelHelper.Get<EmployesFacade>().RecalcWithGunFlag<mgo_kli>(employees);
            }

            Assert.Equal("2027-03-01 52,2027-04-01 52", TestDatabase.Scalar($"SELECT GROUP_CONCAT(CONCAT(DATE(datepp), ' ', kodkat) ORDER BY datepp) FROM mgo_dk WHERE uidoc = '{doc}'"));
            Assert.Equal("1", TestDatabase.Scalar($"SELECT pr_prigl FROM mgo_kli WHERE UidKli = '{working}'").ToString());
            Assert.Equal("0", TestDatabase.Scalar($"SELECT COALESCE(pr_prigl, 0) FROM mgo_kli WHERE UidKli = '{dismissed}'").ToString());
        }
    }
}
