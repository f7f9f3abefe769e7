using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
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
            System.Func<string, int, bool, int[]> offered = (table, tipDoc, group) =>
            {
                dialog.SetItems(table, tipDoc, group);
                return dialog.Items.Select(i => (int)i.valsl).ToArray();
            };

            // заявления охранников: групповой документ из выделенных сотрудников
            Assert.Contains(12, offered("mgo_kli", 0, true));
            Assert.Contains(70, offered("mgo_kli", 0, true));
            Assert.DoesNotContain(70, offered("mgo_kli", 0, false));
            // пара «документ 16 → 4/9», и ничего для документов другого вида
            Assert.Equal(new[] { 4, 9 }, offered("mgo_doc", 16, true).OrderBy(v => v));
            Assert.Empty(offered("mgo_doc", 15, true));
            // кейс сохранения 106 (прежде без вида) предлагается организации; 61 (шаблон 31, без кейса) - нет
            var single = offered("mgo_ul", 0, false);
            Assert.Contains(106, single);
            Assert.Equal(106, DocumentsFacade.GetDocumentKindByType(106).NumTemplate);
            Assert.DoesNotContain(61, single);
        }
    }
}
