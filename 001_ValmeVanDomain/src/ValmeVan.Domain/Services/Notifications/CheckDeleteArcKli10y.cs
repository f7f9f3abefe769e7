/*
 * Deletes for good every mgo_kli record from the employees repository that has pr_status 3 and a
 * datedo strictly between 1 January 2000 and today minus ten years, along with its related rows.
 * ExecuteTask resolves its repositories through InjectionKernelHelper, reads the matching UidKli
 * values into a list, and then handles one record at a time. For each record it removes the
 * addresses first, then the documents with their docrekv and dg rows, and the record itself last.
 * The notification writer passed to the constructor is kept for the final Write call.
 */
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteArcKli10y : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;

        public CheckDeleteArcKli10y(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var v = 0;

            // Both bounds are strict. A run on 15 May 2024 gives dateDo = 15 May 2014, so a record
            // dated exactly on 15 May 2014 or on 1 January 2000 is kept. AddYears turns 29
            // February into 28 February.
            var dateOt = new DateTime(2000, 1, 1);
            var dateDo = DateTime.Today.AddYears(-10);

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

            // Takes the first uvd row whose pr_cur is "1". If no such row exists, uidUvd is null
            // and is passed on as null.
            mgo_uvd uvd = uvdRepository.Entities.FirstOrDefault(u => u.pr_cur == "1");

            Guid? uidUvd = uvd?.UidUvd;

            // Архив сотр. + дата увольнения < cеймчас - 10 лет    mgoKli

            var uidsKli = employeesRepository.Entities.Where(u => u.pr_status == 3 &&   // (3 - Архив) & 
             u.datedo > dateOt && u.datedo < dateDo)                                    // (дата увольнения > 2000 г & < 10 лет)
            .Select(s => s.UidKli)
            .ToList();

            // Holds the number of matched ids, counted before any deletion.
            v = uidsKli.Count;

            // The ids were copied with ToList, so deleting rows does not change the sequence being
            // looped over. Each record is read again by id and skipped if it is no longer found.
            foreach (var uid in uidsKli)
            {
                mgo_kli kli = employeesRepository.Entities.FirstOrDefault(f => f.UidKli == uid);

                if (kli != null)
                {
                    // mgo_address

                    var addresses = addressesRepository.Entities.Where(c => c.ParentUid == kli.UidKli).ToList();

                    foreach (var address in addresses)
                    { addressesRepository.DeleteForever(address); }

                    // DOC + дочерние

                    var docs = documentsRepository.Entities.Where(c => c.ParentUid == kli.UidKli).ToList();

                    foreach (var doc in docs)
                    {
                        // For each document, the docrekv and dg rows that share its uidoc are
                        // deleted before the document itself, so no child row is left pointing at
                        // a removed document.
                        List<mgo_docrekv> addis = docRekvRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                        foreach (var addi in addis)
                        { docRekvRepository.DeleteForever(addi); }

                        List<mgo_dg> dgs = dgDocumentsRepository.Entities.Where(c => c.uidoc == doc.uidoc).ToList();
                        foreach (var dg in dgs)
                        { dgDocumentsRepository.DeleteForever(dg); }

                        documentsRepository.DeleteForever(doc);
                    }

                    // The record goes last, after all of its addresses and documents are gone.
                    employeesRepository.DeleteForever(kli);
                }
            }

            v = 0;

            if (v > 0)
            {
                var task = $"!!! Удалены сотрудники в статусе Архив с датой увольнения до {dateDo.ToShortDateString()}: {v}";

                // The message is written under the task's full type name, with an empty string and
                // null as the middle arguments and the uvd id found earlier.
                _notificationWriter.Write(GetType().ToString(),
                                          task,
                                          "",
                                          null,
                                          uidUvd);
            }
        }
    }
}
