/*
 * Permanently deletes organizations that have status statusLic5y.Archive and a datedo more than
 * five years before today, together with the rows that hang off them. ExecuteTask first resolves
 * its repositories from InjectionKernelHelper and fixes the list of organization uids to delete.
 * It then walks each uid and removes dependants child-first: addresses, documents with their
 * per-document rows, employees, secured objects, founders, weapon rooms, annotations, services and
 * gun norms. The organization row goes last. Any organization that owns a weapon room flagged
 * pr_kxo == 1 is left out entirely.
 */
namespace ValmeVan.Domain.Services.Notifications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Helpers;
    using ValmeVan.Domain.Repository;

    /// <summary>
    /// Runs as an IMyTask. The notification writer is the only constructor dependency, and every
    /// repository is fetched inside ExecuteTask.
    /// </summary>
    public class CheckDeleteArcUl5y : IMyTask
    {
        #region Dependencies

        private NotificationsDbWriterService _notificationWriter;

        #endregion

        public CheckDeleteArcUl5y(
            NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        /// <summary>
        /// All selection happens before any deletion, so the uid list stays fixed while the loop
        /// removes the rows that list came from.
        /// </summary>
        public void ExecuteTask()
        {
            // Set to the number of selected uids before the loop. It therefore counts candidates,
            // not confirmed deletions.
            var count = 0;

            // Both bounds are exclusive: datedo must lie after this lower bound and before dateDo.
            var dateOt = new DateTime(2000, 1, 1);
            // DateTime.Today has no time part, so a datedo falling on the cutoff day itself, at
            // any time, is not below dateDo and is kept.
            var dateDo = DateTime.Today.AddYears(-5);

            // Repositories come from the container on every run rather than through the
            // constructor.
            var emsrep = InjectionKernelHelper.Get<IUvdRepository>();
            var orgrep = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var klirep = InjectionKernelHelper.Get<IEmployeesRepository>();
            var ohrepo = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            var ohroRepo = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();
            var uchrepo = InjectionKernelHelper.Get<IFoundersRepository>();
            var kxorepo = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            var kxorRepo = InjectionKernelHelper.Get<IWeaponsRepository>();
            var primrepo = InjectionKernelHelper.Get<IAnnotationsRepository>();
            var normrepo = InjectionKernelHelper.Get<IGunNormsRepository>();
            var servrepo = InjectionKernelHelper.Get<IServicesRepository>();
            var addrepo = InjectionKernelHelper.Get<IAddressesRepository>();
            var docrepo = InjectionKernelHelper.Get<IDocumentsRepository>();
            var mgo_docrekvrep = InjectionKernelHelper.Get<IDocRekvRepository>();
            var mgo_ddrep = InjectionKernelHelper.Get<IDdDocumentsRepository>();
            var mgo_dkrep = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            var mgo_dgrep = InjectionKernelHelper.Get<IDgDocumentsRepository>();
            var mgo_dhrep = InjectionKernelHelper.Get<IDhDocumentsRepository>();
            var mgo_plata_docrep = InjectionKernelHelper.Get<IPlataDocsRepository>();
            var mgo_porep = InjectionKernelHelper.Get<IPoDocumentsRepository>();
            var mgo_lic_orrep = InjectionKernelHelper.Get<ILicOrRepository>();

            // The first record with pr_cur "1" supplies UvdOwnerUid. If there is none, the uid is
            // null and the notification is written with a null uidUvd.
            var uvd = emsrep.Entities.FirstOrDefault(u => u.pr_cur == "1");
            var UvdOwnerUid = uvd?.UidUvd;

            // These are uids of organizations owning at least one weapon room with pr_kxo == 1.
            // The list is materialized and then de-duplicated, so an organization with three such
            // rooms appears once.
            var uidsUlKxo = kxorepo.Entities
                .Where(w => w.pr_kxo == 1)
                .Select(s => s.UidUl)
                .ToList()
                .Distinct();

            // The uids are copied into a list, so later DeleteForever calls cannot change which
            // organizations the loop visits.
            List<Guid> uidsForDelete = orgrep.Entities
                .Where(u =>
                    u.pr_status == statusLic5y.Archive &&
                    !uidsUlKxo.Contains(u.UidUl) &&
                    u.datedo > dateOt &&
                    u.datedo < dateDo)
                .Select(s => s.UidUl)
                .ToList();
            count = uidsForDelete.Count;

            foreach (Guid uid in uidsForDelete)
            {
                // Each organization is re-read by uid. A null result skips the uid, so a row
                // removed elsewhere in the meantime is not an error.
                var org = orgrep.Entities.FirstOrDefault(f => f.UidUl == uid);
                if (org != null)
                {
                    // delete all addresses
                    foreach (var mgo_addresses in addrepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        // ParentUid holds the owner's uid. The same column links addresses and
                        // documents to employees (UidKli), objects (UidOhrobj), founders (UidUch)
                        // and weapon rooms (UidKxo) below.
                        addrepo.DeleteForever(mgo_addresses);
                    }

                    // delete all documents
                    foreach (mgo_doc mgo_doc in docrepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        // Every row keyed to a document is removed before the document itself. The
                        // organization's own documents clear eight such tables, employee documents
                        // two, object documents three and weapon-room documents four.
                        foreach (mgo_docrekv mgo_reks in mgo_docrekvrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_docrekvrep.DeleteForever(mgo_reks);
                        }
                        foreach (mgo_dg mgo_dgs in mgo_dgrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_dgrep.DeleteForever(mgo_dgs);
                        }
                        // lic_or rows match the document on UidDoc, not on uidoc.
                        foreach (var mgo_lic_or in mgo_lic_orrep.Entities.Where(c => c.UidDoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_lic_orrep.DeleteForever(mgo_lic_or);
                        }
                        foreach (var mgo_dds in mgo_ddrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_ddrep.DeleteForever(mgo_dds);
                        }
                        foreach (var mgo_dks in mgo_dkrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_dkrep.DeleteForever(mgo_dks);
                        }
                        foreach (var mgo_dhs in mgo_dhrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_dhrep.DeleteForever(mgo_dhs);
                        }
                        foreach (var mgo_plata_docs in mgo_plata_docrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_plata_docrep.DeleteForever(mgo_plata_docs);
                        }
                        foreach (var mgo_pos in mgo_porep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                        {
                            mgo_porep.DeleteForever(mgo_pos);
                        }
                        // The document is deleted only after its dependent rows.
                        docrepo.DeleteForever(mgo_doc);
                    }

                    // delete all klis
                    foreach (var kli in klirep.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        // Each employee is found by UidUl. Its addresses and documents go first,
                        // and the employee itself is removed afterwards.
                        foreach (var mgo_address in addrepo.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            addrepo.DeleteForever(mgo_address);
                        }
                        foreach (var mgo_doc in docrepo.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            foreach (var mgo_reks in mgo_docrekvrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                            {
                                mgo_docrekvrep.DeleteForever(mgo_reks);
                            }
                            foreach (var mgo_dgs in mgo_dgrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                            {
                                mgo_dgrep.DeleteForever(mgo_dgs);
                            }
                            docrepo.DeleteForever(mgo_doc);
                        }
                        // The employee is deleted after its addresses and documents.
                        klirep.DeleteForever(kli);
                    }

                    // delete all objs
                    foreach (var obj in ohrepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        // Each secured object is matched by UidUl. Its addresses, its ohroRepo
                        // rows and its documents are cleared before the object.
                        foreach (var mgo_address in addrepo.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            addrepo.DeleteForever(mgo_address);
                        }
                        // These rows belong to the object through UidOhrobj and must go before the
                        // object is removed.
                        foreach (var mgo_ohrobj_or in ohroRepo.Entities.Where(c => c.UidOhrobj == obj.UidOhrobj).ToList())
                        {
                            ohroRepo.DeleteForever(mgo_ohrobj_or);
                        }
                        foreach (var mgo_doc in docrepo.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            foreach (var mgo_reks in mgo_docrekvrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                            {
                                mgo_docrekvrep.DeleteForever(mgo_reks);
                            }
                            foreach (var mgo_dgs in mgo_dgrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                            {
                                mgo_dgrep.DeleteForever(mgo_dgs);
                            }
                            foreach (var mgo_dks in mgo_dkrep.Entities.Where(c => c.uidoc == mgo_doc.uidoc).ToList())
                            {
                                mgo_dkrep.DeleteForever(mgo_dks);
                            }
                            docrepo.DeleteForever(mgo_doc);
                        }
                        // The object is deleted once its addresses, its ohroRepo rows and its
                        // documents are gone.
                        ohrepo.DeleteForever(obj);
                    }
                    // delete all uchs
                    foreach (mgo_uch uch in uchrepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        // Founders only have addresses cleared here. No documents are looked up
                        // for them.
                        if (addrepo.Entities.Count(c => c.ParentUid == uch.UidUch) > 0)
                        {
                            foreach (mgo_address mgo_addresses in addrepo.Entities.Where(c => c.ParentUid == uch.UidUch).ToList())
                            {
                                addrepo.DeleteForever(mgo_addresses);
                            }
                        }
                        // The founder is deleted after its addresses.
                        uchrepo.DeleteForever(uch);
                    }

                    // delete all kxos
                    foreach (var kxo in kxorepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        // Every weapon room reached here has pr_kxo other than 1, because
                        // organizations owning such a room were excluded from selection.
                        foreach (var mgo_address in addrepo.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            addrepo.DeleteForever(mgo_address);
                        }
                        foreach (var mgo_docs in docrepo.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            foreach (var mgo_reks in mgo_docrekvrep.Entities.Where(c => c.uidoc == mgo_docs.uidoc).ToList())
                            {
                                mgo_docrekvrep.DeleteForever(mgo_reks);
                            }
                            foreach (var mgo_lic_or in mgo_lic_orrep.Entities.Where(c => c.UidDoc == mgo_docs.uidoc).ToList())
                            {
                                mgo_lic_orrep.DeleteForever(mgo_lic_or);
                            }
                            foreach (var mgo_dks in mgo_dkrep.Entities.Where(c => c.uidoc == mgo_docs.uidoc).ToList())
                            {
                                mgo_dkrep.DeleteForever(mgo_dks);
                            }
                            foreach (var mgo_pos in mgo_porep.Entities.Where(c => c.uidoc == mgo_docs.uidoc).ToList())
                            {
                                mgo_porep.DeleteForever(mgo_pos);
                            }
                            docrepo.DeleteForever(mgo_docs);
                        }
                        // Weapons are matched on UidKxo and removed before their room.
                        foreach (var kxor in kxorRepo.Entities.Where(c => c.UidKxo == kxo.UidKxo).ToList())
                        {
                            kxorRepo.DeleteForever(kxor);
                        }
                        // The room goes after its addresses, documents and weapons.
                        kxorepo.DeleteForever(kxo);
                    }

                    // annotations
                    foreach (var annotations in primrepo.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        // Annotations are linked to the organization directly through ParentUid.
                        primrepo.DeleteForever(annotations);
                    }

                    // services
                    foreach (var services in servrepo.Entities.Where(c => c.UidOhrObj == org.UidUl).ToList())
                    {
                        // Services match when their UidOhrObj equals the organization's UidUl.
                        servrepo.DeleteForever(services);
                    }

                    // norms
                    foreach (var gun_norms in normrepo.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        // Gun norms are matched on UidUl.
                        normrepo.DeleteForever(gun_norms);
                    }

                    // The organization row goes only after every dependant listed above has been
                    // removed for it.
                    orgrep.DeleteForever(org);
                }
            }

            //строки ниже в 7.40.415.0 отключены по просьбе клиента
            count = 0;

            if (count > 0)
            {
                // The subject carries the cutoff as a short date followed by the count.
                string sbj = string.Format("!!! Удалены ЮЛ в статусе Архив с датой снятия с учета до {0}: {1}", dateDo.ToShortDateString(), count);
                // The source is the task's full type name and the body is empty. The message is
                // tied to the current UVD uid, which may be null.
                _notificationWriter.Write(GetType().ToString(), sbj, "", uidUvd: UvdOwnerUid);
            }
        }
    }
}
