/*
 * Permanently deletes records from the employees repository that have pr_status 3 and a datedo
 * strictly between 1 Jan 2000 and five years before today. Records whose UidUl matches a weapon
 * room with pr_kxo 1 are skipped. For each match it removes the dependent rows first: addresses
 * and documents found by ParentUid, and each document's mgo_docrekv and mgo_dg rows found by
 * uidoc. Only then does it delete the mgo_kli row itself. Repositories are resolved from
 * InjectionKernelHelper on each ExecuteTask call, and the current mgo_uvd id is prepared for the
 * notification writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteArcKli5y : IMyTask
    {
        /// <summary>
        /// Set once by the constructor and used only inside the final notification branch.
        /// </summary>
        private NotificationsDbWriterService _notificationWriter;

        public CheckDeleteArcKli5y(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            int cnt = 0;

            // Both bounds are exclusive. If the run happens on 10 March of year Y, dateDo is 10
            // March of Y-5, and a datedo on that exact day is not selected.
            DateTime dateOt = new DateTime(2000, 1, 1);
            DateTime dateDo = DateTime.Today.AddYears(-5); // через 5 лет

            IUvdRepository uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();
            IOrganizationsRepository orgRepos = InjectionKernelHelper.Get<IOrganizationsRepository>();
            IEmployeesRepository empRepos = InjectionKernelHelper.Get<IEmployeesRepository>();
            ISecuredObjectsRepository securObjRepos = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            ISecuredObjectGunsRepository securObjGunsRepos = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();
            IFoundersRepository foundersRepos = InjectionKernelHelper.Get<IFoundersRepository>();
            IWeaponRoomsRepository weaponRoomsRepos = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            IWeaponsRepository weaponsRepos = InjectionKernelHelper.Get<IWeaponsRepository>();
            IAnnotationsRepository annotaionsRepos = InjectionKernelHelper.Get<IAnnotationsRepository>();
            IGunNormsRepository gunNormsRepos = InjectionKernelHelper.Get<IGunNormsRepository>();
            IServicesRepository servicesRepos = InjectionKernelHelper.Get<IServicesRepository>();
            IAddressesRepository addrRepos = InjectionKernelHelper.Get<IAddressesRepository>();
            IDocumentsRepository docsRepos = InjectionKernelHelper.Get<IDocumentsRepository>();
            IDocRekvRepository docRekvRepos = InjectionKernelHelper.Get<IDocRekvRepository>();
            IDdDocumentsRepository ddDocsRepos = InjectionKernelHelper.Get<IDdDocumentsRepository>();
            IDkDocumentsRepository dkDocsRepos = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            IDgDocumentsRepository dgDocsRepos = InjectionKernelHelper.Get<IDgDocumentsRepository>();
            IDhDocumentsRepository dhDocsRepos = InjectionKernelHelper.Get<IDhDocumentsRepository>();
            IPlataDocsRepository plataDocsRepos = InjectionKernelHelper.Get<IPlataDocsRepository>();
            IPoDocumentsRepository poDocsRepos = InjectionKernelHelper.Get<IPoDocumentsRepository>();

            // Picks the mgo_uvd row whose pr_cur is "1". If there is none, uidUvd is null.
            mgo_uvd UvdCurrent = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = UvdCurrent?.UidUvd;

            // ToList runs the query once, so the exclusion set of UidUl values is fixed before the
            // next query uses it in Contains.
            IEnumerable<Guid> uidsUlKxo = weaponRoomsRepos.Entities.Where(w => w.pr_kxo == 1).Select(s => s.UidUl).ToList().Distinct();

            // Only ids are collected, and ToList fixes the list before any deletion starts. cnt
            // takes this list's size.
            List<Guid> uidsKli = empRepos.Entities.Where(u => u.pr_status == 3 && !uidsUlKxo.Contains(u.UidUl) && u.datedo > dateOt && u.datedo < dateDo).Select(s => s.UidKli).ToList();
            cnt = uidsKli.Count;

            foreach (Guid uid in uidsKli)
            {
                // Each id is looked up again. The null check skips an id whose row no longer
                // exists by the time the loop reaches it.
                mgo_kli emp = empRepos.Entities.FirstOrDefault(f => f.UidKli == uid);
                if (emp != null)
                {
                    // Matches are read into a list before deleting, so DeleteForever never runs
                    // while the query is still being enumerated.
                    foreach (mgo_address addr in addrRepos.Entities.Where(c => c.ParentUid == emp.UidKli).ToList())
                    {
                        addrRepos.DeleteForever(addr);
                    }
                    // For each document, its mgo_docrekv and mgo_dg rows are deleted before the
                    // document. This ensures no row left behind still refers to a deleted uidoc.
                    foreach (mgo_doc doc in docsRepos.Entities.Where(c => c.ParentUid == emp.UidKli).ToList())
                    {
                        foreach (mgo_docrekv dr in docRekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            docRekvRepos.DeleteForever(dr);
                        }
                        foreach (mgo_dg dg in dgDocsRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dgDocsRepos.DeleteForever(dg);
                        }
                        docsRepos.DeleteForever(doc);
                    }
                    // The employee is deleted last, after all rows found through its UidKli.
                    empRepos.DeleteForever(emp);
                }
            }

            cnt = 0;

            if (cnt > 0)
            {
                string message = $"!!! Удалены сотрудники в статусе Архив с датой увольнения до {dateDo.ToShortDateString()}: {cnt}";
                _notificationWriter.Write(GetType().ToString(), message, "", null, uidUvd);
            }
        }
    }
}
