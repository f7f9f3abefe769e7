/*
 * For every organization with pr_status 1 or 2, loads that organization's mgo_ohrobj records whose
 * own pr_status is also 1 or 2 and hands them to IRecalcWithGunFlagForObjectsService. Each
 * organization is one batch and one service call, and a batch with no objects is passed as well.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Notifications;
using System.Collections.Generic;


namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckRecalcPriznakOhrObj : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckRecalcPriznakOhrObj(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var dateCur = DateTime.Now;

            var unitOfWork = InjectionKernelHelper.Get<IUnitOfWork>();


            var curUvd = unitOfWork.UvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = curUvd?.UidUvd;



            // The ids are materialized with ToList before the loop, so each per-organization
            // object query runs separately against the same unit of work.
            var listUidUl = unitOfWork.OrgsRepos.Entities.Where(w => w.pr_status == 1 || w.pr_status == 2)
                .Select(s => s.UidUl).ToList();


            var count = listUidUl.Count;

            foreach (Guid uidUl in listUidUl)
            {

                List<mgo_ohrobj> objects = unitOfWork.SecuredObjectsRepos.Entities.Where(
                    w => w.UidUl == uidUl && (w.pr_status == 1 || w.pr_status == 2)).ToList();

                RecalcWithGunFlagForObjects(objects);

            }
        }

        private void RecalcWithGunFlagForObjects(List<mgo_ohrobj> objects)
        {
            // The service is resolved from the container on each call, which means once per
            // organization.
            var service = InjectionKernelHelper.Get<IRecalcWithGunFlagForObjectsService>();

            service.RecalcWithGunFlagForObjects(objects);
        }

    }
}
