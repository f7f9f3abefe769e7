using System;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.ViewModel.Details;
using Xunit;

namespace ValmeVan.Tests.Client
{
    /// <summary>
    /// The register lists' rows by their parent, the part of ApplyFilter that needs no WPF (the view model takes the current
    /// organisation from App, the parent from WindowsManager.ShowChildDetails), on a database with two organisations and a division:
    /// the tabs «Объекты охраны», «Документы», «Учредители» and the children «Адреса» of an employee and «Объекты» of a document.
    /// </summary>
    public class RegisterListsQueryTests : IDisposable
    {
        private readonly Guid _ul = Guid.NewGuid(), _ul2 = Guid.NewGuid(), _uvd = Guid.NewGuid(), _kli = Guid.NewGuid(), _kli2 = Guid.NewGuid();
        private readonly Guid _oo = Guid.NewGuid(), _oo2 = Guid.NewGuid(), _oo3 = Guid.NewGuid(), _uch = Guid.NewGuid(), _uch2 = Guid.NewGuid();
        private readonly Guid _doc = Guid.NewGuid(), _doc2 = Guid.NewGuid(), _docUvd = Guid.NewGuid(), _docKli = Guid.NewGuid();
        private readonly Guid _addrKli = Guid.NewGuid(), _addrKli2 = Guid.NewGuid(), _addrUl = Guid.NewGuid();

        public RegisterListsQueryTests()
        {
            TestDatabase.EnsureCreated();
            // две организации одного подразделения, у каждой сотрудник, объект, учредитель и документ; документ подразделения;
            // в документ первой организации включен один из двух её объектов
            TestDatabase.Execute(
                $"INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, IsSynced) VALUES ('{_ul}', '{_uvd}', 'ООО «Щит»', 0), ('{_ul2}', '{_uvd}', 'ООО «Меч»', 0);" +
                $"INSERT INTO mgo_kli (UidKli, UidUl, f) VALUES ('{_kli}', '{_ul}', 'Иванов'), ('{_kli2}', '{_ul2}', 'Петров');" +
                $"INSERT INTO mgo_ohrobj (UidOhrobj, UidUl, nameobj) VALUES ('{_oo}', '{_ul}', 'Склад'), ('{_oo3}', '{_ul}', 'Офис'), ('{_oo2}', '{_ul2}', 'Банк');" +
                $"INSERT INTO mgo_uch (UidUch, UidUl) VALUES ('{_uch}', '{_ul}'), ('{_uch2}', '{_ul2}');" +
                "INSERT INTO mgo_doc (uidoc, ParentUid, tipdoc, datedoc) VALUES " +
                $"('{_doc}', '{_ul}', 17, '2020-01-01'), ('{_doc2}', '{_ul2}', 17, '2020-01-01'), ('{_docUvd}', '{_uvd}', 1, '2020-01-01'), ('{_docKli}', '{_kli}', 24, '2020-01-01');" +
                $"INSERT INTO mgo_dh (uid, uidoc, UidOhrobj) VALUES (UUID(), '{_doc}', '{_oo}'), (UUID(), '{_doc2}', '{_oo2}');" +
                "INSERT INTO mgo_address (UidAddr, ParentUid, tip, dateot, pr_status) VALUES " +
                $"('{_addrKli}', '{_kli}', 1, '2020-01-01', 1), ('{_addrKli2}', '{_kli2}', 1, '2020-01-01', 1), ('{_addrUl}', '{_ul}', 1, '2020-01-01', 1)");
        }

        public void Dispose()
        {
            // строки теста убираются, чтобы не мешать другим тестам
            var uls = $"'{_ul}', '{_ul2}'";
            var docs = string.Join(",", new[] { _doc, _doc2, _docUvd, _docKli }.Select(g => "'" + g + "'"));
            TestDatabase.Execute($"DELETE FROM mgo_address WHERE UidAddr IN ('{_addrKli}', '{_addrKli2}', '{_addrUl}');" +
                $"DELETE FROM mgo_dh WHERE uidoc IN ({docs}); DELETE FROM mgo_doc WHERE uidoc IN ({docs});" +
                string.Concat(new[] { "mgo_kli", "mgo_ohrobj", "mgo_uch", "mgo_ul" }.Select(t => $"DELETE FROM {t} WHERE UidUl IN ({uls});")));
        }

        [Fact]
        public void TabsShowTheCurrentOrganisationsRows()
        {
            var objRepos = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            var docRepos = InjectionKernelHelper.Get<IDocumentsRepository>();
            var uchRepos = InjectionKernelHelper.Get<IFoundersRepository>();

            Assert.Equal(new[] { _oo, _oo3 }.OrderBy(g => g), ParentRowsQuery.SecuredObjects(objRepos.Entities, _ul).Select(o => o.UidOhrobj).ToList().OrderBy(g => g));
            // ни документов второй организации, ни документов подразделения и сотрудников
            Assert.Equal(new[] { _doc }, ParentRowsQuery.OrganizationDocuments(docRepos.Entities, _ul).Select(d => d.uidoc).ToList());
            Assert.Equal(new[] { _uch2 }, ParentRowsQuery.Founders(uchRepos.Entities, _ul2).Select(u => u.UidUch).ToList());

            // организация не выбрана - строк нет
            Assert.Empty(ParentRowsQuery.SecuredObjects(objRepos.Entities, Guid.Empty).ToList());
            Assert.Empty(ParentRowsQuery.OrganizationDocuments(docRepos.Entities, Guid.Empty).ToList());
            Assert.Empty(ParentRowsQuery.Founders(uchRepos.Entities, Guid.Empty).ToList());
        }

        [Fact]
        public void ChildListsShowTheParentsRows()
        {
            // «Адреса» сотрудника: ParentKey - ключ сотрудника
            var addrRepos = InjectionKernelHelper.Get<IAddressesRepository>();
            Assert.Equal(new[] { _addrKli }, ParentRowsQuery.Addresses(addrRepos.Entities, _kli).Select(a => a.UidAddr).ToList());
            Assert.Empty(ParentRowsQuery.Addresses(addrRepos.Entities, Guid.Empty).ToList());

            // «Объекты» документа (mgo_doc4): ParentDocId - ключ документа, объекты, включенные в него (mgo_dh)
            var objRepos = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            Assert.Equal(new[] { _oo }, objRepos.GetSecuredObjectsForDocument(_doc).Select(o => o.UidOhrobj).ToList());
        }
    }
}
