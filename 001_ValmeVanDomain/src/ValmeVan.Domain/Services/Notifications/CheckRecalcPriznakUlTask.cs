/*
 * Selects every organization with pr_status 1 or 2 whose tiporg is not 2. The whole list goes to
 * IRecalcWithGunFlagForOrganizationsService in one call with a null log callback, so the service
 * handles all of them at once rather than one per organization.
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
    public class CheckRecalcPriznakUl : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckRecalcPriznakUl(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var dateDo = new DateTime(2008, 1, 1);
            var dateCur = DateTime.Now;


            var uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();
            var orgsRepos = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var wepRoomsRepos = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            var wepsRepos = InjectionKernelHelper.Get<IWeaponsRepository>();
            var docsRepos = InjectionKernelHelper.Get<IDocumentsRepository>();

            var curUvd = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = curUvd?.UidUvd;


            // ToList runs the query once, and the service then works on this in-memory list.
            var listUl = orgsRepos.Entities.Where(w => (w.pr_status == 1 || w.pr_status == 2) && w.tiporg != 2).ToList();


            var count = listUl.Count;



            RecalcWithGunFlagForOrganizations(listUl, null);


        }

        private void RecalcWithGunFlagForOrganizations(List<mgo_ul> listUl, Action<string> logAction)
        {
            // The service is resolved from the container at call time rather than injected through
            // the constructor.
            var service = InjectionKernelHelper.Get<IRecalcWithGunFlagForOrganizationsService>();


            service.RecalcWithGunFlagForOrganizations(listUl, logAction);
        }



    }
}
