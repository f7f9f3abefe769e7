/*
 * Permanently deletes mgo_doc records of tipdoc 24 or 35 that are dated before 1 January five
 * years back. For each organization, taken without any status filter, the UidKli values of its
 * employees are matched against a document's ParentUid.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Notifications;


namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteOldDocAktPp : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckDeleteOldDocAktPp(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var count = 0;

            // If the current year is Y, the cutoff is 1 January of Y-5. A document from 31
            // December of Y-6 is deleted, and one from 1 January of Y-5 is kept because the
            // comparison below is strict.
            var year = DateTime.Today.Year - 5;

            var dateDo = new DateTime(year, 1, 1);

            var uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();

            var orgsRepos = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var empsRepos = InjectionKernelHelper.Get<IEmployeesRepository>();
            var docsRepos = InjectionKernelHelper.Get<IDocumentsRepository>();
    

            var curUvd = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = curUvd?.UidUvd;

            short?[] tips = { 24, 35 };

            foreach (Guid uidUl in orgsRepos.Entities.Select(s => s.UidUl).ToList())
            {
                var listKli = empsRepos.Entities.Where(u => u.UidUl == uidUl).Select(s => s.UidKli).ToList();

                var listDoc = docsRepos.Entities.Where(w => listKli.Contains(w.ParentUid) && tips.Contains(w.tipdoc) && w.datedoc < dateDo).ToList();

                count += listDoc.Count;

                foreach (mgo_doc doc in listDoc)
                {
                    // The documents were materialized into listDoc first, so deleting them does
                    // not disturb an open query.
                    docsRepos.DeleteForever(doc);
                }
            }
        }
    }
}
