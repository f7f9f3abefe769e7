/*
 * Permanently deletes records from the secured-objects repository that have pr_status 3 and a
 * datedo strictly between 1 Jan 2000 and five years before today. Records whose UidUl has a weapon
 * room with pr_kxo 1 are excluded. For each selected mgo_ohrobj it first removes its addresses (by
 * ParentUid) and its mgo_ohrobj_or rows (by UidOhrobj). It then removes its documents, deleting
 * each document's mgo_docrekv, mgo_dg and mgo_dk rows before the document itself, and deletes the
 * object last. Repositories are resolved through InjectionKernelHelper on every run, and the
 * current mgo_uvd id is prepared for the notification writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteArcOhrObj5y : IMyTask
    {
        /// <summary>
        /// Supplied by the constructor and used only in the notification branch at the end of
        /// ExecuteTask.
        /// </summary>
        private NotificationsDbWriterService _notificationWriter;

        public CheckDeleteArcOhrObj5y(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            int cnt = 0;

            // Both bounds are exclusive. On a run dated 10 March of year Y, dateDo is 10 March of
            // Y-5, so an object with datedo on that day stays.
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

            // Takes the mgo_uvd row flagged with pr_cur "1"; uidUvd is null if no such row exists.
            mgo_uvd UvdCurrent = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = UvdCurrent?.UidUvd;

            // ToList executes the query once, so the set of excluded UidUl values does not change
            // while deletions run.
            IEnumerable<Guid> uidsUlKxo = weaponRoomsRepos.Entities.Where(w => w.pr_kxo == 1).Select(s => s.UidUl).ToList().Distinct(); // список uid_ul где кхo

            // Selection filters on pr_status 3, a UidUl outside the exclusion set, and a datedo
            // inside the window. Ids are listed up front so deletions cannot change which objects
            // are processed.
            List<Guid> uidsOhr = securObjRepos.Entities.Where(u => u.pr_status == 3 && !uidsUlKxo.Contains(u.UidUl) && u.datedo > dateOt && u.datedo < dateDo).Select(s => s.UidOhrobj).ToList();
            cnt = uidsOhr.Count;

            foreach (Guid uid in uidsOhr)
            {
                // Each object is fetched again by id, and a missing row is skipped.
                mgo_ohrobj ohr = securObjRepos.Entities.FirstOrDefault(f => f.UidOhrobj == uid);
                if (ohr != null)
                {
                    foreach (mgo_address addr in addrRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).ToList())
                    {
                        addrRepos.DeleteForever(addr);
                    }
                    // mgo_ohrobj_or rows are linked by UidOhrobj rather than ParentUid. They are
                    // listed, then deleted before the object.
                    foreach (mgo_ohrobj_or oror in securObjGunsRepos.Entities.Where(c => c.UidOhrobj == ohr.UidOhrobj).ToList())
                    {
                        securObjGunsRepos.DeleteForever(oror);
                    }
                    // Documents belong to the object through ParentUid. Each document's detail
                    // rows, linked by uidoc, are deleted before the document so none remain
                    // pointing at a removed uidoc.
                    foreach (mgo_doc doc in docsRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).ToList())
                    {
                        foreach (mgo_docrekv dr in docRekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            docRekvRepos.DeleteForever(dr);
                        }
                        foreach (mgo_dg dg in dgDocsRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dgDocsRepos.DeleteForever(dg);
                        }
                        // Unlike the employee cleanup, mgo_dk rows are also removed here.
                        foreach (mgo_dk dk in dkDocsRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dkDocsRepos.DeleteForever(dk);
                        }
                        docsRepos.DeleteForever(doc);
                    }
                    // The object itself goes last, after everything found through its UidOhrobj.
                    securObjRepos.DeleteForever(ohr);
                }
            }

            cnt = 0;

            if (cnt > 0)
            {
                string message = $"!!! Удалены охр. объекты в статусе Архив с датой снятия с охраны до {dateDo.ToShortDateString()}: {cnt}";
                _notificationWriter.Write(GetType().ToString(), message, "", null, uidUvd);
            }
        }
    }
}
