/*
 * For each organization with pr_status 1 or 2, the organization is reloaded and its mgo_kli
 * records with pr_status 1, 2 or 12 are collected. Those records go to the
 * RecalcWithGunFlagForClients service. When the organization's tiporg is in a precomputed set,
 * they also go to the RecalcPeriodicCheckTermForClients service. That set is built once before the
 * loop from the tiporg values other than 2 in ITipOrgRepository. Organizations without matching
 * mgo_kli records are skipped, so neither service is called for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Notifications;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckRecalcPriznakKli : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckRecalcPriznakKli(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var dateDo = new DateTime(2008, 1, 1);
            var dateCur = DateTime.Now;

            var uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();
            var orgsRepos = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var empsRepos = InjectionKernelHelper.Get<IEmployeesRepository>();
            var addrRepos = InjectionKernelHelper.Get<IAddressesRepository>();
            var docsRepos = InjectionKernelHelper.Get<IDocumentsRepository>();
            var dkdocsRepos = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            var tipOrgRepository = InjectionKernelHelper.Get<ITipOrgRepository>();



            var curUvd = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = curUvd?.UidUvd;

            #region Список видов организаций, по которым надо расчитывать периодичность проверки (ОРЖ)

            var listOrgType = new List<short?>();

            // Each short is stored as short? so that listOrgType.Contains can be called with
            // org.tiporg below. Distinct keeps each value once.
            foreach (short tiporg in tipOrgRepository.Entities.Where(w => w.tiporg != 2).Select(s => s.tiporg).Distinct().ToList())
            {
                listOrgType.Add(tiporg);
            }


            #endregion



            var listUidUl = orgsRepos.Entities.Where(w => w.pr_status == 1 || w.pr_status == 2).Select(s => s.UidUl).ToList();


            var count = listUidUl.Count;

            foreach (Guid uid in listUidUl)
            {
                // The organization is fetched again by UidUl. If the lookup returns null, that
                // organization is skipped.
                mgo_ul org = orgsRepos.Entities.FirstOrDefault(f => f.UidUl == uid);

                if (org != null)
                {
                    // Status 12 is accepted here in addition to 1 and 2, unlike in the
                    // organization filter above.
                    List<mgo_kli> listKli = empsRepos.Entities.Where(
                        w => w.UidUl == org.UidUl && (w.pr_status == 1 || w.pr_status == 2 || w.pr_status == 12)).ToList();

                    if (listKli.Any())
                    {
                        RecalcWithGunFlagForClients(org, listKli);

                        #region Пересчет ОРЖ

                        // The gun-flag recalculation has already run for every organization with
                        // clients. This step adds only the listed types.
                        if(listOrgType.Contains(org.tiporg))
                        {
                            // A null logAction is passed, so the service receives no callback for
                            // log messages.
                            RecalcPeriodicCheckTermForClients(org, listKli, null);
                        }

                        #endregion

                    }
                }
            }
        }


        private void RecalcWithGunFlagForClients(mgo_ul ul, List<mgo_kli> clients)
        {
            var service = InjectionKernelHelper.Get<IRecalcWithGunFlagForClientsService>();

            service.RecalcWithGunFlagForClients(ul, clients);
        }


        private void RecalcPeriodicCheckTermForClients(mgo_ul ul, List<mgo_kli> clients, Action<string> logAction)
        {
            var service = InjectionKernelHelper.Get<IRecalcPeriodicCheckTermForClientsService>();

            service.RecalcPeriodicCheckTermForClients(ul, clients, logAction);
        }

    }
}
