/*
 * Cleans orphaned and inconsistent rows out of the database in two phases. First, a fixed sequence
 * of raw SQL statements normalizes a few mgo_doc and history columns and deletes rows whose parent
 * keys are missing. Then, for ParentType values 4, 6, 5 and 2, it loads the existing parent keys
 * into memory and finds mgo_doc rows whose ParentUid is not among them. For each such document it
 * deletes the dependent rows through their repositories, then deletes the document. Raw SQL goes
 * through DatabaseHelper, while entity reads use a BellatorContext and repositories resolved from
 * InjectionKernelHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Runnable as an IMyTask; all the work happens inside ExecuteTask.
    /// </summary>
    public class CheckIncorrectInfo :IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;
        public CheckIncorrectInfo(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }
        /// <summary>
        /// Resolves its dependencies on every call rather than keeping them in fields. The raw SQL
        /// sweep runs before the per-document loops, so orphans created by those loops are not
        /// swept in the same call.
        /// </summary>
        public void ExecuteTask()
        {

            // The context is used only to read key lists and documents; deletions go through the
            // repositories resolved below.
            var context = InjectionKernelHelper.Get<BellatorContext>();
            var uvdRepo = InjectionKernelHelper.Get<IUvdRepository>();
            var orgRepo = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var empRepo = InjectionKernelHelper.Get<IEmployeesRepository>();
            var objRepo = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            var objGunsRepo = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();
            var founderRepo = InjectionKernelHelper.Get<IFoundersRepository>();
            var roomRepo = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            var weaponRepo = InjectionKernelHelper.Get<IWeaponsRepository>();
            var annotRepo = InjectionKernelHelper.Get<IAnnotationsRepository>();
            var gunNormsRepo = InjectionKernelHelper.Get<IGunNormsRepository>();
            var srvcRepo = InjectionKernelHelper.Get<IServicesRepository>();
            var adrRepo = InjectionKernelHelper.Get<IAddressesRepository>();
            var docRepo = InjectionKernelHelper.Get<IDocumentsRepository>();
            var docRekvRepo = InjectionKernelHelper.Get<IDocRekvRepository>();
            var aboutGun = InjectionKernelHelper.Get<IDdDocumentsRepository>();
            var sendWeapon = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            var reciveWeapon = InjectionKernelHelper.Get<IDgDocumentsRepository>();
            var transportationRepo = InjectionKernelHelper.Get<IDhDocumentsRepository>();
            var paymentRepo = InjectionKernelHelper.Get<IPlataDocsRepository>();
            var otherRepo = InjectionKernelHelper.Get<IPoDocumentsRepository>();
            var attestRepo = InjectionKernelHelper.Get<IResultsRepository>();
            var clientRepo = InjectionKernelHelper.Get<IClientsRepository>();
            var licorRepo = InjectionKernelHelper.Get<ILicOrRepository>();
            // Only rows still at status 0 match, so running the task again changes nothing further
            // here.
            DatabaseHelper.ExecuteScalarCommand("update mgo_doc set doc_status=1 where tipdoc=302 and doc_status=0;");
            // Moves these documents from ParentType 4 to 2 before the per-parent loops run, so
            // they are checked against mgo_ul and not mgo_kli.
            DatabaseHelper.ExecuteScalarCommand("update mgo_doc set ParentType=2 where tipdoc=302 and ParentType=4;");
            // Fills a missing date from the tm column of the same row; rows that already have a
            // date are left alone.
            DatabaseHelper.ExecuteScalarCommand("update mgo_add_history set date = tm where date is null;");
            // The IS NULL test is needed because NOT IN gives unknown for a NULL UidUl, so without
            // it such rows would never be deleted.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_update_history where UidUl IS NULL or UidUl NOT IN (SELECT UidUl FROM mgo_ul);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_add_history where UidUl IS NULL or UidUl NOT IN (SELECT UidUl FROM mgo_ul);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address where ParentUid = '00000000-0000-0000-0000-000000000000';");
            // Removes detail rows that have no value in vl.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_docrekv where vl is null;");


            //УВД
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=1 AND ParentUid NOT IN (SELECT UidUvd FROM mgo_uvd);");
            // Only rows with a null UidUvd and a non-null zvan match; rows with a UidUvd are
            // handled by the next statement.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_workers WHERE UidUvd is null AND zvan is not null;");
            // Keeps linked workers only when tip is 4 or 7; every other tip value with a UidUvd
            // set is deleted.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_workers WHERE UidUvd is not null AND tip not in (4, 7);");
            // Each of these statements removes detail rows whose uidoc has no matching mgo_doc
            // row. This also catches leftovers from an earlier run's per-document loops, which
            // delete only some detail kinds.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_dd WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_dg WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_dh WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_dk WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_po WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_docrekv WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_plata_doc WHERE uidoc NOT IN (SELECT uidoc FROM mgo_doc);");

            // Addresses are cleared with one SQL statement, while documents of the same ParentType
            // need the loop below so their dependent rows go first.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=4 AND ParentUid NOT IN (SELECT UidKli FROM mgo_kli);");

            // Builds the full key list in memory first, so that the document query can test each
            // ParentUid against it with Contains.
            List<Guid> uidsKli = context.mgo_kli.Select(s => s.UidKli).ToList();
            // The matching documents are loaded with ToList before any deletion, so the deletes
            // never change the sequence being enumerated. The inner detail queries are loaded the
            // same way.
            foreach (mgo_doc doc in context.mgo_doc.Where(w => w.ParentType == 4 && (!(uidsKli.Contains(w.ParentUid))))
                .ToList())
            {

                // Dependent rows are removed before their document. For ParentType 4, only
                // docrekv, dg and plata rows are deleted here.
                foreach (var docRekv in docRekvRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    docRekvRepo.DeleteForever(docRekv);
                }

                foreach (var dg in reciveWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    reciveWeapon.DeleteForever(dg);
                }
                foreach (var plata in paymentRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    paymentRepo.DeleteForever(plata);
                }
                // The document is deleted last, after its listed dependents are gone.
                docRepo.DeleteForever(doc);
            }

            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=6 AND ParentUid NOT IN (SELECT UidOhrobj FROM mgo_ohrobj);");

            List<Guid> uidsObj = context.mgo_ohrobj.Select(s => s.UidOhrobj).ToList();
            foreach (mgo_doc doc in context.mgo_doc.Where(w => w.ParentType == 6 && (!(uidsObj.Contains(w.ParentUid))))
                .ToList())
            {

                foreach (var docRekv in docRekvRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    docRekvRepo.DeleteForever(docRekv);
                }

                foreach (var dg in reciveWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    reciveWeapon.DeleteForever(dg);
                }

                foreach (var dk in sendWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    sendWeapon.DeleteForever(dk);
                }
                docRepo.DeleteForever(doc);
            }

            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=5 AND ParentUid NOT IN (SELECT UidKxo FROM mgo_kxo);");


            List<Guid> uidsKxo = context.mgo_kxo.Select(s => s.UidKxo).ToList();
            // Same pattern for ParentType 5, checked against the UidKxo keys loaded just above.
            foreach (mgo_doc doc in context.mgo_doc.Where(w => w.ParentType == 5 && (!(uidsKxo.Contains(w.ParentUid))))
                .ToList())
            {

                foreach (var docRekv in docRekvRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    docRekvRepo.DeleteForever(docRekv);
                }

                // Rows in this repository are matched on UidDoc rather than uidoc.
                foreach (var lic in licorRepo.Entities.Where(c => c.UidDoc == doc.uidoc).ToList())
                {
                    licorRepo.DeleteForever(lic);
                }

                foreach (var dk in sendWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    sendWeapon.DeleteForever(dk);
                }

                foreach (var plata in paymentRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    paymentRepo.DeleteForever(plata);
                }
                docRepo.DeleteForever(doc);
            }

            List<Guid> uidsUch = context.mgo_uch.Select(s => s.UidUch).ToList();
            // ParentType 3 gets only this address cleanup; no document loop follows for it.
            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=3 AND ParentUid NOT IN (SELECT UidUch FROM mgo_uch);");

            DatabaseHelper.ExecuteScalarCommand("delete from mgo_address WHERE ParentType=2 AND ParentUid NOT IN (SELECT UidUl FROM mgo_ul);");
            // The keys are read after the address delete, but that delete touches only
            // mgo_address, so the mgo_ul list is unaffected.
            List<Guid> uidsUl = context.mgo_ul.Select(s => s.UidUl).ToList();
            foreach (mgo_doc doc in context.mgo_doc.Where(w => w.ParentType == 2 && (!(uidsUl.Contains(w.ParentUid))))
                .ToList())
            {

                foreach (var docRekv in docRekvRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    docRekvRepo.DeleteForever(docRekv);
                }


                foreach (var reciv in reciveWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    reciveWeapon.DeleteForever(reciv);
                }

                foreach (var lic in licorRepo.Entities.Where(c => c.UidDoc == doc.uidoc).ToList())
                {
                    licorRepo.DeleteForever(lic);
                }

                foreach (var aGun in aboutGun.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    aboutGun.DeleteForever(aGun);
                }

                foreach (var send in sendWeapon.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    sendWeapon.DeleteForever(send);
                }
                // Transportation rows are removed only in this branch.
                foreach (var dh in transportationRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    transportationRepo.DeleteForever(dh);
                }

                foreach (var plata in paymentRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    paymentRepo.DeleteForever(plata);
                }

                // The po rows are removed only in this branch; for other parent types they are
                // left to the SQL sweep on a later run.
                foreach (var po in otherRepo.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    otherRepo.DeleteForever(po);
                }

                // Deleted only after every listed dependent of this document is gone.
                docRepo.DeleteForever(doc);
            }
        }

    }
}
