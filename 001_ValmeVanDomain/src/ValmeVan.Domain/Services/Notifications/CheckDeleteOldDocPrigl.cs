/*
 * Permanently deletes old documents of selected types, organization by organization, along with
 * the rows in related tables that share each document's uidoc. ExecuteTask resolves its
 * repositories through InjectionKernelHelper each time it runs. It then lists every organization's
 * UidUl and queries that organization's documents whose type is in a fixed list and whose date is
 * older than one year. For each match, it removes the related rows from seven repositories and
 * then deletes the document itself.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Runs as an IMyTask, with all of its work done inside ExecuteTask.
    /// </summary>
    public class CheckDeleteOldDocPrigl : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;

        public CheckDeleteOldDocPrigl(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        /// <summary>
        /// Does all of its work on each call and reads no state from earlier calls, apart from the
        /// writer passed to the constructor.
        /// </summary>
        public void ExecuteTask()
        {
            // Adds up the number of matched documents across all organizations.
            var v = 0;

            // DateTime.Today is midnight, so the cutoff is midnight one year back. A document
            // dated on the cutoff day itself, at any time, fails the strict less-than test and is
            // kept.
            var dateDo = DateTime.Today.AddYears(-1);

            var uvdRepository = InjectionKernelHelper.Get<IUvdRepository>();

            var organizationsRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();

            var employeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();

            var securedObjectsRepository = InjectionKernelHelper.Get<ISecuredObjectsRepository>();

            var securedObjectGunsRepository = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();

            var foundersRepository = InjectionKernelHelper.Get<IFoundersRepository>();

            var weaponRoomsRepository = InjectionKernelHelper.Get<IWeaponRoomsRepository>();

            var weaponsRepository = InjectionKernelHelper.Get<IWeaponsRepository>();

            var annotationsRepository = InjectionKernelHelper.Get<IAnnotationsRepository>();

            var gunNormsRepository = InjectionKernelHelper.Get<IGunNormsRepository>();

            var servicesRepository = InjectionKernelHelper.Get<IServicesRepository>();

            var addressesRepository = InjectionKernelHelper.Get<IAddressesRepository>();

            var documentsRepository = InjectionKernelHelper.Get<IDocumentsRepository>();

            var docRekvRepository = InjectionKernelHelper.Get<IDocRekvRepository>();

            var ddDocumentsRepository = InjectionKernelHelper.Get<IDdDocumentsRepository>();

            var dkDocumentsRepository = InjectionKernelHelper.Get<IDkDocumentsRepository>();

            var dgDocumentsRepository = InjectionKernelHelper.Get<IDgDocumentsRepository>();

            var dhDocumentsRepository = InjectionKernelHelper.Get<IDhDocumentsRepository>();

            var plataDocsRepository = InjectionKernelHelper.Get<IPlataDocsRepository>();

            var poDocumentsRepository = InjectionKernelHelper.Get<IPoDocumentsRepository>();

            // FirstOrDefault yields null when no row has pr_cur equal to "1". The null-conditional
            // then leaves uidUvd null instead of throwing.
            mgo_uvd uvd = uvdRepository.Entities.FirstOrDefault(u => u.pr_cur == "1");

            Guid? uidUvd = uvd?.UidUvd;

            // The elements are nullable shorts so that Contains can be checked against tipdoc in
            // the query. The list holds no null, so a document with a null tipdoc never matches.
            short?[] tips = { 1, 2, 3, 4, 5, 6, 7, 9, 38, 49, 52, 53, 65, 66, 211, 212, 214, 215, 216, 300, 301, 302, 303, 304 };

            // Loads all organization ids into memory first, so each organization gets its own
            // document query in the loop below.
            var uidsUl = organizationsRepository.Entities.Select(s => s.UidUl).ToList();

            foreach (var uid in uidsUl)
            {
                // ToList loads the matches before any deletion, so the loop below works on a fixed
                // list while rows are removed.
                var docs = documentsRepository.Entities.Where(w => w.ParentUid == uid &&
                    tips.Contains(w.tipdoc) &&
                    w.datedoc < dateDo).ToList();

                v += docs.Count;

                foreach (var doc in docs)
                {
                    // Dependent rows are found by the document's uidoc and deleted one by one,
                    // each with DeleteForever. This happens before the document, so none of them
                    // remain tied to a removed document.
                    List<mgo_docrekv> addis = docRekvRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var addi in addis)
                    { docRekvRepository.DeleteForever(addi); }

                    List<mgo_dg> dgs = dgDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var dg in dgs)
                    { dgDocumentsRepository.DeleteForever(dg); }

                    List<mgo_dd> dds = ddDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var dg in dds)
                    { ddDocumentsRepository.DeleteForever(dg); }

                    List<mgo_dk> dks = dkDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var dg in dks)
                    { dkDocumentsRepository.DeleteForever(dg); }

                    List<mgo_dh> dhs = dhDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var dg in dhs)
                    { dhDocumentsRepository.DeleteForever(dg); }

                    List<mgo_plata_doc> pds = plataDocsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var dg in pds)
                    { plataDocsRepository.DeleteForever(dg); }

                    List<mgo_po> pos = poDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                    foreach (var po in pos)
                    { poDocumentsRepository.DeleteForever(po); }

                    // The document is deleted last, only after all seven related sets have been
                    // cleared.
                    documentsRepository.DeleteForever(doc);
                }
            }

            v = 0;

            if (v > 0)
            {
                var task = $"!!! Удалены устаревшие документы (Приглашения, Уведомления) до {dateDo.ToShortDateString()}: {v}";

                _notificationWriter.Write(GetType().ToString(),
                                          task,
                                          "",
                                          null,
                                          uidUvd);
            }

        }
    }
}
