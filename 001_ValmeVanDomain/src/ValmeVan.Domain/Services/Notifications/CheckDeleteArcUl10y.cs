/*
 * Permanently deletes organisations that the code's own comment calls archived (pr_status 3) and
 * that were deregistered between a fixed lower bound and ten years before today, together with
 * every dependent record it can reach. Repositories are resolved from InjectionKernelHelper on
 * each run. The matching organisation ids are collected first; then each organisation is removed
 * depth first: detail rows go before their documents, documents and addresses before their owners,
 * and owners before the organisation itself. Each child query is materialised with ToList before
 * its rows are deleted, so removal never runs while the source query is being enumerated. The
 * injected notification writer is kept for a summary message at the end.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Задача, проверяет удаление в Архиве ЮЛ, снятой с учета ранее чем 10 лет назад
    /// </summary>
    public class CheckDeleteArcUl10y : IMyTask
    {
        /// <summary>
        /// Notification sink supplied by the constructor; ExecuteTask uses it only for the final
        /// summary message.
        /// </summary>
        private NotificationsDbWriterService _notificationWriter;

        public CheckDeleteArcUl10y(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        /// <summary>
        /// Runs the whole cleanup in one pass; there is no batching, and no parameters to limit the
        /// scope of the deletion.
        /// </summary>
        public void ExecuteTask()
        {
            int count = 0;
            // Lower bound of the deregistration window; the comparison against it is strict, so
            // rows dated exactly on this day are not selected.
            DateTime dateOt = new DateTime(2000,1,1);
            // Upper bound, also strict: with today at midnight, an organisation deregistered
            // eleven years ago qualifies, while one deregistered nine years ago or exactly at the
            // cutoff does not.
            DateTime dateDo = DateTime.Today.AddYears(-10);

            // Repositories are looked up from the helper here rather than injected, so each run
            // gets whatever instances the helper's bindings provide.
            var uvdRepo = InjectionKernelHelper.Get<IUvdRepository>();
            var orgRepo = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var emplRepo = InjectionKernelHelper.Get<IEmployeesRepository>();
            var ohrobjRepo = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            var ohrobj_orRepo = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();
            var foundersRepo = InjectionKernelHelper.Get<IFoundersRepository>();
            var wRoomsRepo = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            var weaponRepo = InjectionKernelHelper.Get<IWeaponsRepository>();
            var annotRepo = InjectionKernelHelper.Get<IAnnotationsRepository>();
            var normsRepo = InjectionKernelHelper.Get<IGunNormsRepository>();
            var servRepo = InjectionKernelHelper.Get<IServicesRepository>();
            var addressesRepo = InjectionKernelHelper.Get<IAddressesRepository>();
            var docsRepo = InjectionKernelHelper.Get<IDocumentsRepository>();
            var docrekvsRepo = InjectionKernelHelper.Get<IDocRekvRepository>();
            var ddsRepo = InjectionKernelHelper.Get<IDdDocumentsRepository>();
            var dksRepo = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            var dgsRepo = InjectionKernelHelper.Get<IDgDocumentsRepository>();
            var dhsRepo = InjectionKernelHelper.Get<IDhDocumentsRepository>();
            var platadocRepo = InjectionKernelHelper.Get<IPlataDocsRepository>();
            var podocsRepo = InjectionKernelHelper.Get<IPoDocumentsRepository>();
            var licorsRepo = InjectionKernelHelper.Get<ILicOrRepository>();

            // Picks the UVD row flagged pr_cur "1"; if none exists, uidUvd stays null and is
            // passed on as null to the notification writer.
            var c_uvd = uvdRepo.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uidUvd = c_uvd?.UidUvd;

            // Проверяем юл в статусе "Архив", удалена ранее чем 10 лет назад
            var orgsUids = orgRepo.Entities.Where(u => u.pr_status == 3 && u.datedo > dateOt && u.datedo < dateDo).Select(s => s.UidUl).ToList();
            // Records how many organisations matched before any deletion starts.
            count = orgsUids.Count;
            // Iterates the id snapshot rather than live entities, so deleting organisations does
            // not disturb this loop.
            foreach (var uid in orgsUids)
            {
                // Re-reads the organisation by id; if it can no longer be found, it is skipped and
                // nothing beneath it is touched.
                var org = orgRepo.Entities.FirstOrDefault(f => f.UidUl == uid);
                if (org != null)
                {
                    // Addresses are linked by ParentUid, which here holds the organisation's
                    // UidUl.
                    foreach (var ad in addressesRepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        addressesRepo.DeleteForever(ad);
                    }
                    // Documents owned directly by the organisation; for each one, all eight kinds
                    // of detail rows keyed by its uidoc are removed first, and the document itself
                    // only after them.
                    foreach (var doc in docsRepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        foreach (var dr in docrekvsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            docrekvsRepo.DeleteForever(dr);
                        }
                        foreach (var item in dgsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dgsRepo.DeleteForever(item);
                        }
                        // The licence link rows use UidDoc rather than uidoc as their document
                        // key.
                        foreach (var i in licorsRepo.Entities.Where(c => c.UidDoc == doc.uidoc).ToList())
                        {
                            licorsRepo.DeleteForever(i);
                        }
                        foreach (var item in ddsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            ddsRepo.DeleteForever(item);
                        }
                        foreach (var item in dksRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dksRepo.DeleteForever(item);
                        }
                        foreach (var item in dhsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            dhsRepo.DeleteForever(item);
                        }
                        foreach (var item in platadocRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            platadocRepo.DeleteForever(item);
                        }
                        foreach (var item in podocsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            podocsRepo.DeleteForever(item);
                        }
                        docsRepo.DeleteForever(doc);
                    }
                    // Employees are matched by UidUl, but their own addresses and documents hang
                    // off UidKli.
                    foreach (var empl in emplRepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (var ad in addressesRepo.Entities.Where(c => c.ParentUid == empl.UidKli).ToList())
                        {
                            addressesRepo.DeleteForever(ad);
                        }
                        foreach (var doc in docsRepo.Entities.Where(c => c.ParentUid == empl.UidKli).ToList())
                        {
                            // For employee documents, only the docrekv and dg detail kinds are
                            // cleared before the document row is deleted.
                            foreach (var dr in docrekvsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                docrekvsRepo.DeleteForever(dr);
                            }
                            foreach (var item in dgsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                dgsRepo.DeleteForever(item);
                            }
                            docsRepo.DeleteForever(doc);
                        }
                        emplRepo.DeleteForever(empl);
                    }
                    // Secured objects belong to the organisation by UidUl; their addresses, gun
                    // links and documents are keyed by UidOhrobj and are cleared before the object
                    // row.
                    foreach (var items in ohrobjRepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (var ad in addressesRepo.Entities.Where(c => c.ParentUid == items.UidOhrobj).ToList())
                        {
                            addressesRepo.DeleteForever(ad);
                        }
                        foreach (var ohrw in ohrobj_orRepo.Entities.Where(c => c.UidOhrobj == items.UidOhrobj).ToList())
                        {
                            ohrobj_orRepo.DeleteForever(ohrw);
                        }
                        foreach (var doc in docsRepo.Entities.Where(c => c.ParentUid == items.UidOhrobj).ToList())
                        {
                            foreach (var dr in docrekvsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                docrekvsRepo.DeleteForever(dr);
                            }
                            foreach (var item in dgsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                dgsRepo.DeleteForever(item);
                            }
                            foreach (var item in dksRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                dksRepo.DeleteForever(item);
                            }
                            docsRepo.DeleteForever(doc);
                        }
                        ohrobjRepo.DeleteForever(items);
                    }
                    // Founders are matched by UidUl, while their addresses hang off UidUch; each
                    // founder row is deleted after its addresses.
                    foreach (var items in foundersRepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        if (addressesRepo.Entities.Count(c => c.ParentUid == items.UidUch) > 0)
                        {
                            foreach (var ad in addressesRepo.Entities.Where(c => c.ParentUid == items.UidUch).ToList())
                            {
                                addressesRepo.DeleteForever(ad);
                            }
                        }
                        foundersRepo.DeleteForever(items);
                    }

                    // Weapon rooms are keyed by UidKxo. Addresses, documents with their docrekv,
                    // licence, dk and po rows, and weapons stored under that UidKxo are all
                    // removed before the room row.
                    foreach (var items in wRoomsRepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (var ad in addressesRepo.Entities.Where(c => c.ParentUid == items.UidKxo).ToList())
                        {
                            addressesRepo.DeleteForever(ad);
                        }
                        foreach (var doc in docsRepo.Entities.Where(c => c.ParentUid == items.UidKxo).ToList())
                        {
                            foreach (var dr in docrekvsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                docrekvsRepo.DeleteForever(dr);
                            }
                            foreach (var item in licorsRepo.Entities.Where(c => c.UidDoc == doc.uidoc).ToList())
                            {
                                licorsRepo.DeleteForever(item);
                            }
                            foreach (var item in dksRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                dksRepo.DeleteForever(item);
                            }
                            foreach (var item in podocsRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                podocsRepo.DeleteForever(item);
                            }
                            docsRepo.DeleteForever(doc);
                        }
                        // Weapons are removed by room key only, so any weapon whose UidKxo points
                        // at this room goes with it.
                        foreach (var item in weaponRepo.Entities.Where(c => c.UidKxo == items.UidKxo).ToList())
                        {
                            weaponRepo.DeleteForever(item);
                        }
                        wRoomsRepo.DeleteForever(items);
                    }
                    // Annotations attached directly to the organisation via ParentUid.
                    foreach (var item in annotRepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        annotRepo.DeleteForever(item);
                    }
                    // Service rows are matched by comparing their UidOhrObj field with the
                    // organisation's UidUl.
                    foreach (var item in servRepo.Entities.Where(c => c.UidOhrObj == org.UidUl).ToList())
                    {
                        servRepo.DeleteForever(item);
                    }
                    foreach (var item in normsRepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        normsRepo.DeleteForever(item);
                    }

                    // The organisation row is deleted last, once every row found above that points
                    // at it has been removed.
                    orgRepo.DeleteForever(org);
                }
            }

            count = 0;

            if (count > 0)
            {
                // The message carries the cutoff as a short date string and the count; the writer
                // also receives this type's full name as the source, an empty string, null, and
                // the current UVD id.
                var setExecute = string.Format("!!! Удалены ЮЛ в статусе Архив с датой снятия с учета до {0}: {1}", dateDo.ToShortDateString(), count);
                _notificationWriter.Write(GetType().ToString(), setExecute, "", null, uidUvd);
            }
        }
    }
}
