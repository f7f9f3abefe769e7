/*
 * Permanently deletes records whose status is ToDelete and whose DateStatus is earlier than the
 * moment the task starts, always removing dependent rows before the row they hang off. The first
 * pass works on mgo_ul rows: it reads ids through a BellatorContext and then removes the whole
 * tree below each one with raw SQL through DatabaseHelper. Later passes use repositories and
 * DeleteForever for kli, ohrobj, uch and kxo rows that were marked on their own, then for
 * documents with doc_status 33, and then for addresses. The last pass removes uvd rows with an
 * empty name_ao that no organization references. Every pass reads its ids into a list first and
 * re-reads each row before deleting it.
 */
using System;
using System.Data;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Runs as an IMyTask, and all of its work happens in ExecuteTask, which keeps no state between
    /// runs.
    /// </summary>
    public class CheckDeleteErrorInf : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;

        /// <summary>
        /// Stores the notification writer passed in; ExecuteTask gets its repositories and context
        /// from InjectionKernelHelper on each call.
        /// </summary>
        public CheckDeleteErrorInf(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        /// <summary>
        /// The passes run in a fixed order, and none of them is wrapped in a transaction or
        /// try/catch here. An exception from any delete stops the task at that point, so rows
        /// already handled stay deleted and the remaining ids wait for the next run.
        /// </summary>
        public void ExecuteTask()
        {
            // One cutoff is shared by every pass, so a row marked during the run is left for a
            // later run. For example, if dateDo is 10:00, a row with DateStatus 09:59 is taken,
            // but a row stamped exactly 10:00 is not, because each comparison is a strict <.
            DateTime dateDo = DateTime.Now;
            // Repositories are resolved from the container on every run rather than taken through
            // the constructor.
            IUvdRepository uvdRepository = InjectionKernelHelper.Get<IUvdRepository>();
            IDocSetRepository docSetRepository = InjectionKernelHelper.Get<IDocSetRepository>();
            IWorkersRepository workersRepository = InjectionKernelHelper.Get<IWorkersRepository>();
            IOrganizationsRepository organizationsRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();
            IEmployeesRepository employeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();
            ISecuredObjectsRepository securedObjectsRepository = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            ISecuredObjectGunsRepository securedObjectGunsRepository = InjectionKernelHelper.Get<ISecuredObjectGunsRepository>();
            IFoundersRepository foundersRepository = InjectionKernelHelper.Get<IFoundersRepository>();
            IWeaponRoomsRepository weaponRoomsRepository = InjectionKernelHelper.Get<IWeaponRoomsRepository>();
            IWeaponsRepository weaponsRepository = InjectionKernelHelper.Get<IWeaponsRepository>();
            IAnnotationsRepository annotationsRepository = InjectionKernelHelper.Get<IAnnotationsRepository>();
            IGunNormsRepository gunNormsRepository = InjectionKernelHelper.Get<IGunNormsRepository>();
            IServicesRepository servicesRepository = InjectionKernelHelper.Get<IServicesRepository>();
            IAddressesRepository addressesRepository = InjectionKernelHelper.Get<IAddressesRepository>();
            IDocumentsRepository documentsRepository = InjectionKernelHelper.Get<IDocumentsRepository>();
            IDocRekvRepository docRekvRepository = InjectionKernelHelper.Get<IDocRekvRepository>();
            IDdDocumentsRepository ddDocumentsRepository = InjectionKernelHelper.Get<IDdDocumentsRepository>();
            IDkDocumentsRepository dkDocumentsRepository = InjectionKernelHelper.Get<IDkDocumentsRepository>();
            IDgDocumentsRepository dgDocumentsRepository = InjectionKernelHelper.Get<IDgDocumentsRepository>();
            IDhDocumentsRepository dhDocumentsRepository = InjectionKernelHelper.Get<IDhDocumentsRepository>();
            IPlataDocsRepository plataDocsRepository = InjectionKernelHelper.Get<IPlataDocsRepository>();
            IPoDocumentsRepository poDocumentsRepository = InjectionKernelHelper.Get<IPoDocumentsRepository>();
            IResultsRepository resultsRepository = InjectionKernelHelper.Get<IResultsRepository>();
            IClientsRepository clientsRepository = InjectionKernelHelper.Get<IClientsRepository>();
            ILicOrRepository licOrRepository = InjectionKernelHelper.Get<ILicOrRepository>();
            IAddHistoryRepository addHistoryRepository = InjectionKernelHelper.Get<IAddHistoryRepository>();
            IUpdateHistoryRepository updateHistoryRepository = InjectionKernelHelper.Get<IUpdateHistoryRepository>();

            int countDelete = 0;
            // The context is disposed when the mgo_ul pass ends; all deletes inside it go through
            // DatabaseHelper, so the context is only used for reads.
            using (var model = InjectionKernelHelper.Get<BellatorContext>())
            {
                // AsNoTracking plus ToList gives a fixed snapshot of ids, so the raw deletes below
                // never change a sequence that is still being enumerated.
                List<Guid> gids = model.mgo_ul.AsNoTracking().Where(w => w.pr_status == (int)StatusesEnum.ToDelete && w.DateStatus < dateDo).Select(s => s.UidUl).ToList();
                var cntall = gids.Count;
                // If the snapshot is empty, the loop body never runs and the task moves straight
                // on to the repository passes.
                foreach (var uid in gids)
                {
                    // Each row is read again by id and skipped when null, which covers a row that
                    // has disappeared since the snapshot was taken.
                    var obj = model.mgo_ul.AsNoTracking().FirstOrDefault(w => w.UidUl == uid);
                    if (obj != null)
                    {
                        // Guids are put into the SQL text inside quotes, and every statement is
                        // sent as its own separate command.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_address where ParentUid = '{obj.UidUl}';", null);
                        // The detail tables are cleared through a subquery on mgo_doc by
                        // ParentUid. For that reason they must run before the mgo_doc delete: once
                        // those documents are gone, the subquery matches nothing and these detail
                        // rows would be left in place.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_docrekv where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dg where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_lic_or where UidDoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dd where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dk where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dh where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_plata_doc where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_po where uidoc in (select uidoc from mgo_doc where ParentUid = '{obj.UidUl}');", null);

                        // The documents themselves go only after all eight detail tables keyed by
                        // their uidoc have been cleared.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_doc where ParentUid = '{obj.UidUl}';", null);


                        // The kli rows for this ul are listed first so that each one's addresses
                        // and documents can be removed by its own UidKli before the kli row goes.
                        // For kli documents only the docrekv, dg and plata_doc details are
                        // cleared.
                        var listkli = model.mgo_kli.AsNoTracking().Where(w => w.UidUl == obj.UidUl).ToList();
                        foreach (var itemkli in listkli)
                        {
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_address where ParentUid = '{itemkli.UidKli}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_docrekv where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkli.UidKli}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dg where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkli.UidKli}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_plata_doc where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkli.UidKli}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_doc where ParentUid = '{itemkli.UidKli}';", null);
                            // The kli row is deleted last in its group, after everything keyed by
                            // its UidKli is gone.
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_kli where UidKli = '{itemkli.UidKli}';", null);
                        }


                        // Each ohrobj row under this ul is handled like a kli row. It also has its
                        // prim, services and ohrobj_or rows, which are keyed by UidOhrobj and are
                        // cleared before the ohrobj row itself.
                        var listobj = model.mgo_ohrobj.AsNoTracking().Where(w => w.UidUl == obj.UidUl).ToList();
                        foreach (var itemobj in listobj)
                        {
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_address where ParentUid = '{itemobj.UidOhrobj}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_docrekv where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemobj.UidOhrobj}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dg where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemobj.UidOhrobj}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dk where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemobj.UidOhrobj}');", null);

                            // As in the ul block, mgo_doc is deleted after docrekv, dg and dk,
                            // which find their rows through it.
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_doc where ParentUid = '{itemobj.UidOhrobj}';", null);

                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_prim where ParentUid = '{itemobj.UidOhrobj}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_services where UidOhrobj = '{itemobj.UidOhrobj}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_ohrobj_or where UidOhrobj = '{itemobj.UidOhrobj}';", null);
                            // The ohrobj row goes last so that nothing keyed by its UidOhrobj is
                            // removed after it.
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_ohrobj where UidOhrobj = '{itemobj.UidOhrobj}';", null);
                        }


                        // Addresses and prim rows for uch entries are found through a subquery on
                        // mgo_uch. They therefore have to run before mgo_uch is cleared, or the
                        // subquery would return nothing.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_address where ParentUid in (select UidUch from mgo_uch where UidUl = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_prim where ParentUid in (select UidUch from mgo_uch where UidUl = '{obj.UidUl}');", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_uch where UidUl = '{obj.UidUl}';", null);


                        // Each kxo row under this ul loses its addresses, its document details,
                        // its documents, its kxo_or rows and its prim rows, and only then the kxo
                        // row itself.
                        var listkxo = model.mgo_kxo.AsNoTracking().Where(w => w.UidUl == obj.UidUl).ToList();
                        foreach (var itemkxo in listkxo)
                        {
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_address where ParentUid = '{itemkxo.UidKxo}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_docrekv where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkxo.UidKxo}');", null);
                            // mgo_lic_or is matched on UidDoc, not uidoc, against the same mgo_doc
                            // subquery.
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_lic_or where UidDoc in (select uidoc from mgo_doc where ParentUid = '{itemkxo.UidKxo}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_dk where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkxo.UidKxo}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_plata_doc where uidoc in (select uidoc from mgo_doc where ParentUid = '{itemkxo.UidKxo}');", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_doc where ParentUid = '{itemkxo.UidKxo}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_kxo_or where UidKxo = '{itemkxo.UidKxo}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_prim where ParentUid = '{itemkxo.UidKxo}';", null);
                            DatabaseHelper.ExecuteScalarCommand($"delete from mgo_kxo where UidKxo = '{itemkxo.UidKxo}';", null);
                        }


                        // The rows keyed directly by the ul's own id are removed after all the
                        // child trees above.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_prim where ParentUid = '{obj.UidUl}';", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_services where UidOhrObj = '{obj.UidUl}';", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_np where UidUl = '{obj.UidUl}';", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_add_history where UidUl = '{obj.UidUl}';", null);
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_update_history where UidUl = '{obj.UidUl}';", null);
                        // The mgo_ul row is removed last, after every statement that uses its
                        // UidUl.
                        DatabaseHelper.ExecuteScalarCommand($"delete from mgo_ul where UidUl = '{obj.UidUl}';", null);
                    }
                }

            }




            // The kli rows marked on their own are found the same way, by ToDelete status and
            // DateStatus before dateDo. Any kli already deleted with its ul in the first pass no
            // longer matches.
            List<Guid> gidskli = employeesRepository.Entities.Where(u => u.pr_status == (int)StatusesEnum.ToDelete && u.DateStatus < dateDo).Select(s => s.UidKli).ToList();
            var cntallkli = gidskli.Count;
            foreach (var uid in gidskli)
            {
                // The row is fetched again by id; a null result, for example a row removed since
                // the id list was built, is skipped.
                var objkli = employeesRepository.Entities.FirstOrDefault(f => f.UidKli == uid);
                if (objkli != null)
                {
                    // Each dependent set is turned into a list with ToList before DeleteForever is
                    // called on its items, so deletes never run while that query is still being
                    // read.
                    var listobjadr = addressesRepository.Entities.Where(c => c.ParentUid == objkli.UidKli).ToList();
                    foreach (var item in listobjadr)
                        addressesRepository.DeleteForever(item);
                    //---------------------------------------------------------------------
                    var listdoc = documentsRepository.Entities.Where(c => c.ParentUid == objkli.UidKli).ToList();
                    // For each document, its docrekv, dg and plata_doc rows are removed before the
                    // document itself.
                    foreach (var itemdoc in listdoc)
                    {
                        var listr = docRekvRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listr)
                            docRekvRepository.DeleteForever(item);
                        var listg = dgDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listg)
                            dgDocumentsRepository.DeleteForever(item);
                        var listp = plataDocsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listp)
                            plataDocsRepository.DeleteForever(item);
                        documentsRepository.DeleteForever(itemdoc);
                    }
                    //---------------------------------------------------------------------
                    var listobjanno = annotationsRepository.Entities.Where(c => c.ParentUid == objkli.UidKli).ToList();
                    foreach (var item in listobjanno)
                        annotationsRepository.DeleteForever(item);
                    // The kli row is deleted only after its addresses, documents and annotations
                    // are gone.
                    employeesRepository.DeleteForever(objkli);
                }
            }



            // Ohrobj rows marked on their own are handled next, with the same cutoff and the same
            // re-read-then-delete pattern.
            List<Guid> gidsohrobj = securedObjectsRepository.Entities.Where(u => u.pr_status == (int)StatusesEnum.ToDelete && u.DateStatus < dateDo).Select(s => s.UidOhrobj).ToList();
            var cntallohrobj = gidsohrobj.Count;
            foreach (var uid in gidsohrobj)
            {
                var objohrobj = securedObjectsRepository.Entities.FirstOrDefault(f => f.UidOhrobj == uid);
                if (objohrobj != null)
                {
                    var listobjadr = addressesRepository.Entities.Where(c => c.ParentUid == objohrobj.UidOhrobj).ToList();
                    foreach (var item in listobjadr)
                        addressesRepository.DeleteForever(item);
                    //---------------------------------------------------------------------
                    var listdoc = documentsRepository.Entities.Where(c => c.ParentUid == objohrobj.UidOhrobj).ToList();
                    // Ohrobj documents clear docrekv, dg and dk details. Unlike kli documents,
                    // they do not clear plata_doc.
                    foreach (var itemdoc in listdoc)
                    {
                        var listr = docRekvRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listr)
                            docRekvRepository.DeleteForever(item);
                        var listg = dgDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listg)
                            dgDocumentsRepository.DeleteForever(item);
                        var listk = dkDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listk)
                            dkDocumentsRepository.DeleteForever(item);
                        documentsRepository.DeleteForever(itemdoc);
                    }
                    //---------------------------------------------------------------------
                    var listservices = servicesRepository.Entities.Where(c => c.UidOhrObj == objohrobj.UidOhrobj).ToList();
                    foreach (var item in listservices)
                        servicesRepository.DeleteForever(item);
                    var listoo = securedObjectGunsRepository.Entities.Where(c => c.UidOhrobj == objohrobj.UidOhrobj).ToList();
                    foreach (var item in listoo)
                        securedObjectGunsRepository.DeleteForever(item);
                    var listobjanno = annotationsRepository.Entities.Where(c => c.ParentUid == objohrobj.UidOhrobj).ToList();
                    foreach (var item in listobjanno)
                        annotationsRepository.DeleteForever(item);
                    //---------------------------------------------------------------------
                    securedObjectsRepository.DeleteForever(objohrobj);
                }
            }
            //----------------------

            List<Guid> gidsuch = foundersRepository.Entities.Where(u => u.pr_status == (int)StatusesEnum.ToDelete && u.DateStatus < dateDo).Select(s => s.UidUch).ToList();
            var cntalluch = gidsuch.Count;
            // A uch row marked on its own only has addresses and annotations removed before the
            // row itself; no documents are looked up for it.
            foreach (var uid in gidsuch)
            {
                var objuch = foundersRepository.Entities.FirstOrDefault(f => f.UidUch == uid);
                if (objuch != null)
                {
                    var listobjadr = addressesRepository.Entities.Where(c => c.ParentUid == objuch.UidUch).ToList();
                    foreach (var item in listobjadr)
                        addressesRepository.DeleteForever(item);
                    var listobjanno = annotationsRepository.Entities.Where(c => c.ParentUid == objuch.UidUch).ToList();
                    foreach (var item in listobjanno)
                        annotationsRepository.DeleteForever(item);
                    // The uch row is deleted after its addresses and annotations.
                    foundersRepository.DeleteForever(objuch);
                }
            }
            //----------------------

            List<Guid> gidskxo = weaponRoomsRepository.Entities.Where(u => u.pr_status == (int)StatusesEnum.ToDelete && u.DateStatus < dateDo).Select(s => s.UidKxo).ToList();
            var cntallkxo = gidskxo.Count;
            // Kxo rows follow the same pattern, with the extra steps for lic_or details and
            // weapons.
            foreach (var uid in gidskxo)
            {
                var objkxo = weaponRoomsRepository.Entities.FirstOrDefault(f => f.UidKxo == uid);
                if (objkxo != null)
                {
                    var listobjadr = addressesRepository.Entities.Where(c => c.ParentUid == objkxo.UidKxo).ToList();
                    foreach (var item in listobjadr)
                        addressesRepository.DeleteForever(item);
                    //---------------------------------------------------------------------
                    var listdoc = documentsRepository.Entities.Where(c => c.ParentUid == objkxo.UidKxo).ToList();
                    foreach (var itemdoc in listdoc)
                    {
                        var listr = docRekvRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listr)
                            docRekvRepository.DeleteForever(item);
                        // lic_or rows are matched on UidDoc against the document's uidoc.
                        var listl = licOrRepository.Entities.Where(c => c.UidDoc == itemdoc.uidoc).ToList();
                        foreach (var item in listl)
                            licOrRepository.DeleteForever(item);
                        var listk = dkDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listk)
                            dkDocumentsRepository.DeleteForever(item);
                        var listo = plataDocsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                        foreach (var item in listo)
                            plataDocsRepository.DeleteForever(item);
                        documentsRepository.DeleteForever(itemdoc);
                    }
                    //---------------------------------------------------------------------
                    var listweapons = weaponsRepository.Entities.Where(c => c.UidKxo == objkxo.UidKxo).ToList();
                    foreach (var item in listweapons)
                        weaponsRepository.DeleteForever(item);
                    var listobjanno = annotationsRepository.Entities.Where(c => c.ParentUid == objkxo.UidKxo).ToList();
                    foreach (var item in listobjanno)
                        annotationsRepository.DeleteForever(item);
                    // The kxo row is deleted only after its documents, weapons and annotations are
                    // gone.
                    weaponRoomsRepository.DeleteForever(objkxo);
                }
            }


            //----------------------
            List<mgo_doc> docs = documentsRepository.Entities.Where(w => w.doc_status == 33 && w.dt_status < dateDo).ToList();
            var cntalldoc = docs.Count;
            foreach (var itemdoc in docs)
            {
                // This pass clears the widest set of details per document: docrekv, dg, lic_or,
                // dd, dk, dh, plata_doc, po and results.
                var listr = docRekvRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listr)
                    docRekvRepository.DeleteForever(item);
                var listg = dgDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listg)
                    dgDocumentsRepository.DeleteForever(item);
                var listl = licOrRepository.Entities.Where(c => c.UidDoc == itemdoc.uidoc).ToList();
                foreach (var item in listl)
                    licOrRepository.DeleteForever(item);
                var listd = ddDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listd)
                    ddDocumentsRepository.DeleteForever(item);
                var listk = dkDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listk)
                    dkDocumentsRepository.DeleteForever(item);
                var listh = dhDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listh)
                    dhDocumentsRepository.DeleteForever(item);
                var listp = plataDocsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listp)
                    plataDocsRepository.DeleteForever(item);
                var listo = poDocumentsRepository.Entities.Where(c => c.uidoc == itemdoc.uidoc).ToList();
                foreach (var item in listo)
                    poDocumentsRepository.DeleteForever(item);
                // Results are tied to the document through protocol_id rather than uidoc.
                var listres = resultsRepository.Entities.Where(c => c.protocol_id == itemdoc.uidoc).ToList();
                foreach (var item in listres)
                    resultsRepository.DeleteForever(item);
                // The document row is removed only after all nine detail queries have been emptied
                // for it.
                documentsRepository.DeleteForever(itemdoc);
            }
            //-----------------------------------
            //delete addresses
            var ads = addressesRepository.Entities.Where(w => w.pr_status == (int)StatusesEnum.ToDelete && w.DateStatus < dateDo).ToList();
            // Addresses marked ToDelete are removed last among the status-based passes. By then,
            // addresses whose parent was deleted above are already gone, so this pass only finds
            // addresses that were marked on their own.
            foreach (var item in ads)
            {
                addressesRepository.DeleteForever(item);
            }



            // Uvd rows are chosen by a null or empty name_ao, not by status, so this pass does not
            // depend on dateDo.
            List<Guid> gidsuvd = uvdRepository.Entities.Where(w => w.name_ao == null || w.name_ao == "").Select(s => s.UidUvd).ToList();
            foreach (var uid in gidsuvd)
            {
                var objuvd = uvdRepository.Entities.FirstOrDefault(f => f.UidUvd == uid);
                if (objuvd != null)
                {
                    // A uvd row that any organization still references through UidUvd is kept,
                    // whatever its name_ao.
                    if (!organizationsRepository.Entities.Any(a => a.UidUvd == objuvd.UidUvd))
                    {
                        var listobjadr = addressesRepository.Entities.Where(c => c.ParentUid == objuvd.UidUvd).ToList();
                        foreach (var item in listobjadr)
                            addressesRepository.DeleteForever(item);
                        //---------
                        var listobjdocset = docSetRepository.Entities.Where(c => c.UidUvd == objuvd.UidUvd).ToList();
                        // Doc sets and workers keyed by UidUvd are removed after the addresses and
                        // before the uvd row.
                        foreach (var item in listobjdocset)
                            docSetRepository.DeleteForever(item);
                        var listobjwork = workersRepository.Entities.Where(c => c.UidUvd == objuvd.UidUvd).ToList();
                        foreach (var item in listobjwork)
                            workersRepository.DeleteForever(item);
                        // The uvd row is deleted last, after its addresses, doc sets and workers.
                        uvdRepository.DeleteForever(objuvd);
                    }
                }
            }
        }
    }
}
