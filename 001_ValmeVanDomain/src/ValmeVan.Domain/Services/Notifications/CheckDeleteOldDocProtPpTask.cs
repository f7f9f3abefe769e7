/*
 * Purges mgo_doc records of tipdoc 31 or 61 that are dated before 1 January of the previous year,
 * together with the mgo_results linked by protocol_id and the mgo_clients those results reference.
 * It then deletes any result whose protocol_id is not a kept document of those types under the
 * current Uvd. If any results remain after that, it also deletes every client that no remaining
 * result references. Clients are reached through results and results through documents, so the
 * order matters.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Notifications;


namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteOldDocProtPp : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckDeleteOldDocProtPp(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var count = 0;

            // In year Y, documents dated up to 31 December of Y-2 are purged, and those from 1
            // January of Y-1 onward are kept.
            var year = DateTime.Today.Year - 1;

            var dateDo = new DateTime(year, 1, 1);

            var uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();
            var docsRepos = InjectionKernelHelper.Get<IDocumentsRepository>();
            var resultsRepos = InjectionKernelHelper.Get<IResultsRepository>();
            var clientsRepos = InjectionKernelHelper.Get<IClientsRepository>();

            var curUvd = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = curUvd?.UidUvd;

            short?[] tips = { 31, 61 };

            var listDoc = docsRepos.Entities.Where(w => tips.Contains(w.tipdoc) && w.datedoc < dateDo).ToList();

            count += listDoc.Count;

            foreach (mgo_doc doc in listDoc)
            {
                #region Delete OWL
                {
                    var listResult = resultsRepos.Entities.Where(c => c.protocol_id == doc.uidoc).ToList();
                    // Client ids are read before the results are deleted, because once the results
                    // are gone the UidClient links are lost.
                    var listUidCli = listResult.Select(s => s.UidClient).ToList();
                    var listClients = clientsRepos.Entities.Where(c => listUidCli.Contains(c.UidClient)).ToList();

                    foreach (mgo_results result in listResult)
                    {
                        resultsRepos.DeleteForever(result);
                    }
                    foreach (mgo_clients client in listClients)
                    {
                        clientsRepos.DeleteForever(client);
                    }
                }
                #endregion

                docsRepos.DeleteForever(doc);
            }


            // These are the kept documents at or after the cutoff whose parent is the current Uvd.
            // Results pointing to any other protocol are removed next.
            var listUidDoc = docsRepos.Entities.Where(w => w.ParentUid == uidUvd && tips.Contains(w.tipdoc) && w.datedoc >= dateDo).ToList().Select(s => new Guid?(s.uidoc)).ToList();

            foreach (mgo_results result in resultsRepos.Entities.Where(c => !listUidDoc.Contains(c.protocol_id)).ToList())
            {
                resultsRepos.DeleteForever(result);
            }

            var listUidClient = resultsRepos.Entities.Select(s => s.UidClient).ToList();

            // When no results remain at all, clients are left untouched rather than all being
            // deleted.
            if (listUidClient.Any())
            {
                foreach (mgo_clients client in clientsRepos.Entities.ToList())
                {
                    if (!listUidClient.Contains(client.UidClient))
                    {
                        clientsRepos.DeleteForever(client);
                    }
                }
            }
        }
    }
}
