/*
 * Permanently removes records that belong to one unit, chosen by unit ID, a status value and a
 * cut-off date, and works through each record's dependents before the record itself. Each pass
 * first collects the IDs of the matching parent rows. For each ID it reloads the row and deletes
 * its addresses, its documents (each document's detail rows first), its owned child rows and
 * finally the row itself through the repositories' DeleteForever. The caller's logAction gets a
 * two-decimal percentage after each parent starts and a completion message at the end of each
 * pass. DeleteErrorInf chains four such passes, while TruncateTableForReginDb empties whole tables
 * with one raw SQL batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.ExtentionClasses;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// The class keeps no state besides the injected repositories, so one instance can run any of
    /// the passes one after another. Each pass queries Entities again instead of reusing rows from
    /// an earlier pass.
    /// </summary>
    public class DeleteUnnecessaryInformation
    {
        private IMainDictionary _dicRepos;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;
        /// <summary>
        /// mgo_uch rows are tied to an organization by UidUl and own addresses through their
        /// UidUch. The organization cascade removes only those addresses and the row.
        /// DeleteErrorInf's last pass also counts UidUch among document owners.
        /// </summary>
        private IFoundersRepository _uchRepos;
        private IOrganizationsRepository _orgRepos;
        /// <summary>
        /// Employee rows are linked to an organization by UidUl and keyed by UidKli. UidKli is also
        /// the ParentUid of the employee's addresses and documents.
        /// </summary>
        private IEmployeesRepository _kliRepos;
        /// <summary>
        /// Secured-object rows are keyed by UidOhrobj. The same key links them to their
        /// mgo_ohrobj_or rows in _ohrorRepos and to their addresses and documents through
        /// ParentUid.
        /// </summary>
        private ISecuredObjectsRepository _ohrRepos;
        /// <summary>
        /// mgo_kxo rows are keyed by UidKxo. The mgo_kxo_or rows in _orRepos reference them by that
        /// key and are removed before the mgo_kxo row.
        /// </summary>
        private IWeaponRoomsRepository _kxoRepos;
        private IWeaponsRepository _orRepos;
        private IServicesRepository _servRepos;
        /// <summary>
        /// This repository and the dk, dg, dh, po, plata_doc and docrekv repositories hold detail
        /// rows that point to a document by uidoc. Every cascade removes them before the mgo_doc
        /// row they point to.
        /// </summary>
        private IDdDocumentsRepository _ddRepos;
        private IDkDocumentsRepository _dkRepos;
        private IDgDocumentsRepository _dgRepos;
        private IDhDocumentsRepository _dhRepos;
        private IPoDocumentsRepository _poRepos;
        private IPlataDocsRepository _payRepos;
        private IDocRekvRepository _rekvRepos;
        private ISecuredObjectGunsRepository _ohrorRepos;
        private IGunNormsRepository _npRepos;
        private IAnnotationsRepository _primRepos;
        private IDeleteHistoryRepository _deleteHistoryRepository;

        /// <summary>
        /// Stores each repository exactly as given. Nothing is checked for null, so a missing
        /// repository fails only when a pass first reaches it.
        /// </summary>
        public DeleteUnnecessaryInformation(
            IMainDictionary dicRepos, 
            IAddressesRepository addrRepos, 
            IFoundersRepository uchRepos, 
            IOrganizationsRepository orgRepos, 
            IEmployeesRepository kliRepos, 
            ISecuredObjectsRepository ohrRepos,
            IWeaponRoomsRepository kxoRepos, 
            IWeaponsRepository orRepos,
            IServicesRepository servRepos, 
            IDdDocumentsRepository ddRepos, 
            IDkDocumentsRepository dkRepos, 
            IDgDocumentsRepository dgRepos, 
            IDhDocumentsRepository dhRepos, 
            IPoDocumentsRepository poRepos, 
            IPlataDocsRepository payRepos, 
            IDocRekvRepository rekvRepos, 
            IDocumentsRepository docRepos, 
            ISecuredObjectGunsRepository ohrorRepos, 
            IGunNormsRepository npRepos, 
            IAnnotationsRepository primRepos, 
            IDeleteHistoryRepository deleteHistoryRepository)
        {
            _dicRepos = dicRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _uchRepos = uchRepos;
            _orgRepos = orgRepos;
            _kliRepos = kliRepos;
            _ohrRepos = ohrRepos;
            _kxoRepos = kxoRepos;
            _orRepos = orRepos;
            _servRepos = servRepos;
            _ddRepos = ddRepos;
            _dkRepos = dkRepos;
            _dgRepos = dgRepos;
            _dhRepos = dhRepos;
            _poRepos = poRepos;
            _payRepos = payRepos;
            _rekvRepos = rekvRepos;
            _ohrorRepos = ohrorRepos;
            _npRepos = npRepos;
            _primRepos = primRepos;
            _deleteHistoryRepository = deleteHistoryRepository;
        }

        /// <summary>
        /// Removes each organization of unit uidUvd that has pr_status 3 and a datedo strictly
        /// before dateDo, together with everything that hangs off it. The IDs are copied into a
        /// list first, so the deletes inside the loop never run against the query that selected
        /// them.
        /// </summary>
        public void DeleteArcUl(Guid uidUvd, DateTime dateDo, Action<string> logAction)
        {
            // prog is the running percentage and uprog is the share of one organization. With 8
            // matches, uprog is 12.5 and the log reads 0.00%, 12.50%, 25.00% … 100.00%.
            Double prog = 0;
            Double uprog = 0;
            // Logged before the query runs, so the caller sees 0.00% even when nothing matches.
            logAction(prog.ToString("F2") + "%");
            List<Guid> orgs = _orgRepos.Entities.Where(u => u.UidUvd == uidUvd && u.pr_status == 3 && u.datedo < dateDo).Select(s => s.UidUl).ToList();
            // With no matches this is a double division by zero, which yields Infinity, not an
            // exception. The loop then never runs, so the value is never logged.
            uprog = 100.00 / orgs.Count();
            foreach (Guid uid in orgs)
            {
                // Progress advances before this organization's work, so 100.00% appears when the
                // last organization starts, not when it finishes.
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "%");
                // Reloads the row by ID. If it is no longer found, the organization is skipped
                // without any message.
                mgo_ul org = _orgRepos.Entities.FirstOrDefault(f => f.UidUl == uid);
                if (org != null)//если в базе есть организация с таким уидом
                {
                    // Each query is turned into a list with ToList before deleting, so the loop
                    // walks a fixed snapshot instead of a live query over rows that are being
                    // removed.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    // For documents owned directly by the organization, all seven kinds of detail
                    // rows are removed, each looked up by uidoc, and only then the document
                    // itself.
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        foreach (mgo_dd dd in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _ddRepos.DeleteForever(dd);
                        }
                        foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dkRepos.DeleteForever(dk);
                        }
                        foreach (mgo_dh dh in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dhRepos.DeleteForever(dh);
                        }
                        foreach (mgo_plata_doc pay in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _payRepos.DeleteForever(pay);
                        }
                        foreach (mgo_po po in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _poRepos.DeleteForever(po);
                        }
                        // The document goes last, so none of its detail rows is left pointing to a
                        // document that is gone.
                        _docRepos.DeleteForever(doc);
                    }
                    // For each employee of the organization: addresses first, then documents, then
                    // the employee row. For employee documents, only docrekv and dg detail rows
                    // are removed before the document.
                    foreach (mgo_kli kli in _kliRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        _kliRepos.DeleteForever(kli);
                    }
                    // For each secured object: addresses, then its mgo_ohrobj_or rows matched by
                    // UidOhrobj, then documents with their docrekv, dg and dk rows, and finally
                    // the object.
                    foreach (mgo_ohrobj obj in _ohrRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_ohrobj_or or in _ohrorRepos.Entities.Where(c => c.UidOhrobj == obj.UidOhrobj).ToList())
                        {
                            _ohrorRepos.DeleteForever(or);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dkRepos.DeleteForever(dk);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        _ohrRepos.DeleteForever(obj);
                    }
                    // For mgo_uch rows, only addresses are removed. The Count check merely skips
                    // the address query when there are none, and the mgo_uch row is deleted either
                    // way.
                    foreach (mgo_uch uch in _uchRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        if (_addrRepos.Entities.Count(c => c.ParentUid == uch.UidUch) > 0)
                        {
                            foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == uch.UidUch).ToList())
                            {
                                _addrRepos.DeleteForever(addr);
                            }
                        }
                        _uchRepos.DeleteForever(uch);
                    }
                    // For each kxo: addresses, then documents with their docrekv, dg and dk rows,
                    // then the mgo_kxo_or rows that reference it by UidKxo, and finally the kxo
                    // row.
                    foreach (mgo_kxo kxo in _kxoRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dkRepos.DeleteForever(dk);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        foreach (mgo_kxo_or or in _orRepos.Entities.Where(c => c.UidKxo == kxo.UidKxo).ToList())
                        {
                            _orRepos.DeleteForever(or);
                        }
                        _kxoRepos.DeleteForever(kxo);
                    }
                    // Annotation rows are matched to the organization through ParentUid, like
                    // addresses and documents.
                    foreach (mgo_prim primechanie in _primRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        _primRepos.DeleteForever(primechanie);
                    }
                    // Service rows are selected when their UidOhrObj equals the organization's
                    // UidUl.
                    foreach (mgo_services serv in _servRepos.Entities.Where(c => c.UidOhrObj == org.UidUl).ToList())
                    {
                        _servRepos.DeleteForever(serv);
                    }
                    // mgo_np rows are matched to the organization by UidUl.
                    foreach (mgo_np np in _npRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        _npRepos.DeleteForever(np);
                    }
                    // The organization row goes last, after every row that refers to it by
                    // ParentUid, UidUl or UidOhrObj.
                    _orgRepos.DeleteForever(org);
                }

            }
            // Logged after the loop, also when nothing matched. If any delete throws, the
            // exception propagates to the caller and this message is not logged.
            logAction("Удаление завершено.");
        }

        /// <summary>
        /// Removes employees with pr_status 3 and a datedo strictly before dateDo. Only employees
        /// whose UidUl is one of unit uidUvd's organizations are considered.
        /// </summary>
        public void DeleteArcEmpl(Guid uidUvd, DateTime dateDo, Action<string> logAction)
        {
            Double prog = 0;
            Double uprog = 0;
            logAction(prog.ToString("F2") + "%");
            // The unit's organization IDs, used below to keep the employee query inside this unit.
            // An employee whose UidUl matches none of them is never selected.
            List<Guid?> uvdUls = _orgRepos.Entities.Where(o => o.UidUvd == uidUvd).Select(s => (Guid?)s.UidUl).ToList();
            List<Guid> emls = _kliRepos.Entities.Where(u => uvdUls.Contains(u.UidUl) && u.pr_status == 3 && u.datedo < dateDo).Select(s => s.UidKli).ToList();
            // Progress counts employees. With no matches, the Infinity from dividing by zero is
            // never logged because the loop does not run.
            uprog = 100.00 / emls.Count();
            foreach (Guid uid in emls)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "%");
                mgo_kli kli = _kliRepos.Entities.FirstOrDefault(f => f.UidKli == uid);
                if (kli != null)
                {
                    // Same cascade as for employees inside an organization: addresses, then
                    // documents with their docrekv and dg rows, then the employee.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        _docRepos.DeleteForever(doc);
                    }
                    _kliRepos.DeleteForever(kli);
                }

            }
            logAction("Удаление завершено.");
        }

        /// <summary>
        /// Removes secured objects with pr_status 3 and a datedo before dateDo whose UidUl belongs
        /// to one of unit uidUvd's organizations. The organizations themselves are left in place.
        /// </summary>
        public void DeleteArcOhrObj(Guid uidUvd, DateTime dateDo, Action<string> logAction)
        {
            Double prog = 0;
            Double uprog = 0;
            logAction(prog.ToString("F2") + "%");
            List<Guid?> uvdUls = _orgRepos.Entities.Where(o => o.UidUvd == uidUvd).Select(s => (Guid?)s.UidUl).ToList();
            List<Guid> ohrobjs = _ohrRepos.Entities.Where(u => uvdUls.Contains(u.UidUl) && u.pr_status == 3 && u.datedo < dateDo).Select(s => s.UidOhrobj).ToList();
            // With 5 matching objects, each step adds 20, so the log goes 20.00% … 100.00%.
            uprog = 100.00 / ohrobjs.Count();
            foreach (Guid uid in ohrobjs)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "%");
                mgo_ohrobj obj = _ohrRepos.Entities.FirstOrDefault(f => f.UidOhrobj == uid);
                if (obj != null)
                {
                    // Same cascade as for secured objects inside DeleteArcUl: addresses, ohrobj_or
                    // links, documents with docrekv, dg and dk rows, then the object.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    foreach (mgo_ohrobj_or or in _ohrorRepos.Entities.Where(c => c.UidOhrobj == obj.UidOhrobj).ToList())
                    {
                        _ohrorRepos.DeleteForever(or);
                    }
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dkRepos.DeleteForever(dk);
                        }
                        _docRepos.DeleteForever(doc);
                    }
                    _ohrRepos.DeleteForever(obj);
                }

            }
            logAction("Удаление завершено.");
        }

        /// <summary>
        /// For every organization of uidUvd, whatever its status, deletes the documents it owns
        /// directly that have one of the three DocType values in tips and a datedoc before dateDo.
        /// Each document loses all seven kinds of detail rows first.
        /// </summary>
        public void DeleteOldDocPrigl(Guid uidUvd, DateTime dateDo, Action<string> logAction)
        {
            Double prog = 0;
            Double uprog = 0;
            logAction(prog.ToString("F2") + "%");
            // Only documents whose tipdoc equals one of these three values are deleted. Any other
            // type is kept regardless of age.
            short?[] tips = { (short)DocType.Приглашение, (short)DocType.Заявка, (short)DocType.Новая_Заявка };
            List<Guid> orgsems = _orgRepos.Entities.Where(u => u.UidUvd == uidUvd).Select(s => s.UidUl).ToList();
            // Progress here counts organizations, not documents. With 4 organizations each step
            // adds 25, however many documents each one has.
            uprog = 100.00 / orgsems.Count();
            foreach (Guid uid in orgsems)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "%");
                // Only documents whose ParentUid is the organization itself are considered.
                // Documents owned by its employees, objects or other child rows are outside this
                // query.
                foreach (mgo_doc doc in _docRepos.Entities.Where(w => w.ParentUid == uid && tips.Contains(w.tipdoc) && w.datedoc < dateDo).ToList())
                {
                    foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _rekvRepos.DeleteForever(rekv);
                    }
                    foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _dgRepos.DeleteForever(dg);
                    }
                    foreach (mgo_dd dd in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _ddRepos.DeleteForever(dd);
                    }
                    foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _dkRepos.DeleteForever(dk);
                    }
                    foreach (mgo_dh dh in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _dhRepos.DeleteForever(dh);
                    }
                    foreach (mgo_plata_doc pay in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _payRepos.DeleteForever(pay);
                    }
                    foreach (mgo_po po in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                    {
                        _poRepos.DeleteForever(po);
                    }
                    _docRepos.DeleteForever(doc);
                }
            }
            logAction("Удаление завершено.");
        }

        /// <summary>
        /// Runs four passes in a fixed order for unit uidUvd, each with its own progress label:
        /// organizations with pr_status 8, then employees, then secured objects, then documents
        /// with doc_status 33. Rows are selected by DateStatus or dt_status before dateDo, not by
        /// datedo.
        /// </summary>
        public void DeleteErrorInf(Guid uidUvd, DateTime dateDo, Action<string> logAction)
        {
            Double prog = 0;
            Double uprog = 0;
            logAction(prog.ToString("F2") + "% ЮЛ");
            List<Guid> orgs = _orgRepos.Entities.Where(u => u.UidUvd == uidUvd && u.pr_status == 8 && u.DateStatus < dateDo).Select(s => s.UidUl).ToList();
            // Same progress scheme as DeleteArcUl. With no matching organizations, the first pass
            // logs 0.00% and the completion message, then moves on.
            uprog = 100.00 / orgs.Count();
            foreach (Guid uid in orgs)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "% ЮЛ");
                mgo_ul org = _orgRepos.Entities.FirstOrDefault(f => f.UidUl == uid);
                if (org != null)//если в базе есть организация с таким уидом
                {
                    // The same full organization cascade as in DeleteArcUl: addresses, documents
                    // with all seven kinds of detail rows, employees, secured objects, mgo_uch,
                    // kxo, annotations, services, np, then the organization.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        foreach (mgo_dd dd in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _ddRepos.DeleteForever(dd);
                        }
                        foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dkRepos.DeleteForever(dk);
                        }
                        foreach (mgo_dh dh in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dhRepos.DeleteForever(dh);
                        }
                        foreach (mgo_plata_doc pay in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _payRepos.DeleteForever(pay);
                        }
                        foreach (mgo_po po in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _poRepos.DeleteForever(po);
                        }
                        _docRepos.DeleteForever(doc);
                    }
                    foreach (mgo_kli kli in _kliRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        _kliRepos.DeleteForever(kli);
                    }
                    foreach (mgo_ohrobj obj in _ohrRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_ohrobj_or or in _ohrorRepos.Entities.Where(c => c.UidOhrobj == obj.UidOhrobj).ToList())
                        {
                            _ohrorRepos.DeleteForever(or);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dkRepos.DeleteForever(dk);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        _ohrRepos.DeleteForever(obj);
                    }
                    foreach (mgo_uch uch in _uchRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        if (_addrRepos.Entities.Count(c => c.ParentUid == uch.UidUch) > 0)
                        {
                            foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == uch.UidUch).ToList())
                            {
                                _addrRepos.DeleteForever(addr);
                            }
                        }
                        _uchRepos.DeleteForever(uch);
                    }
                    foreach (mgo_kxo kxo in _kxoRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            _addrRepos.DeleteForever(addr);
                        }
                        foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
                        {
                            foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _rekvRepos.DeleteForever(rekv);
                            }
                            foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dgRepos.DeleteForever(dg);
                            }
                            foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                            {
                                _dkRepos.DeleteForever(dk);
                            }
                            _docRepos.DeleteForever(doc);
                        }
                        foreach (mgo_kxo_or or in _orRepos.Entities.Where(c => c.UidKxo == kxo.UidKxo).ToList())
                        {
                            _orRepos.DeleteForever(or);
                        }
                        _kxoRepos.DeleteForever(kxo);
                    }
                    foreach (mgo_prim primechanie in _primRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
                    {
                        _primRepos.DeleteForever(primechanie);
                    }
                    foreach (mgo_services serv in _servRepos.Entities.Where(c => c.UidOhrObj == org.UidUl).ToList())
                    {
                        _servRepos.DeleteForever(serv);
                    }
                    foreach (mgo_np np in _npRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
                    {
                        _npRepos.DeleteForever(np);
                    }
                    _orgRepos.DeleteForever(org);
                }

            }
            logAction("Удаление завершено.");

            // Progress is reset here, so each pass reports its own 0.00% to 100.00% instead of
            // continuing from the previous one.
            prog = 0;
            uprog = 0;
            logAction(prog.ToString("F2") + "% Сотрудники");
            // Computed after the organization pass, so organizations removed there are missing
            // from the list. Their employees were already deleted in that cascade, so this pass
            // only finds employees of remaining organizations.
            List<Guid?> uvdUls = _orgRepos.Entities.Where(o => o.UidUvd == uidUvd).Select(s => (Guid?)s.UidUl).ToList();
            List<Guid> emls = _kliRepos.Entities.Where(u => uvdUls.Contains(u.UidUl) && u.pr_status == 8 && u.DateStatus < dateDo).Select(s => s.UidKli).ToList();
            uprog = 100.00 / emls.Count();
            foreach (Guid uid in emls)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "% Сотрудники");
                // Reloaded by ID and skipped if the row is no longer found, as in the earlier
                // passes.
                mgo_kli kli = _kliRepos.Entities.FirstOrDefault(f => f.UidKli == uid);
                if (kli != null)
                {
                    // Employee cascade: addresses, then documents with their docrekv and dg rows,
                    // then the employee.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kli.UidKli).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        _docRepos.DeleteForever(doc);
                    }
                    _kliRepos.DeleteForever(kli);
                }

            }
            logAction("Удаление завершено.");

            prog = 0;
            uprog = 0;
            logAction(prog.ToString("F2") + "% Охр. объекты");
            // Reuses uvdUls from the employee pass. That pass deletes no organizations, so the
            // list still matches the organizations that exist.
            List<Guid> ohrobjs = _ohrRepos.Entities.Where(u => uvdUls.Contains(u.UidUl) && u.pr_status == 8 && u.DateStatus < dateDo).Select(s => s.UidOhrobj).ToList();
            uprog = 100.00 / ohrobjs.Count();
            foreach (Guid uid in ohrobjs)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "% Охр. объекты");
                mgo_ohrobj obj = _ohrRepos.Entities.FirstOrDefault(f => f.UidOhrobj == uid);
                if (obj != null)
                {
                    // Secured-object cascade: addresses, ohrobj_or links, documents with docrekv,
                    // dg and dk rows, then the object.
                    foreach (mgo_address addr in _addrRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                    {
                        _addrRepos.DeleteForever(addr);
                    }
                    foreach (mgo_ohrobj_or or in _ohrorRepos.Entities.Where(c => c.UidOhrobj == obj.UidOhrobj).ToList())
                    {
                        _ohrorRepos.DeleteForever(or);
                    }
                    foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == obj.UidOhrobj).ToList())
                    {
                        foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _rekvRepos.DeleteForever(rekv);
                        }
                        foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dgRepos.DeleteForever(dg);
                        }
                        foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                        {
                            _dkRepos.DeleteForever(dk);
                        }
                        _docRepos.DeleteForever(doc);
                    }
                    _ohrRepos.DeleteForever(obj);
                }

            }
            logAction("Удаление завершено.");

            prog = 0;
            uprog = 0;
            logAction(prog.ToString("F2") + "% Документы");
            // Builds the set of document owners: the remaining organizations, the unit ID itself,
            // and the mgo_uch, employee, secured-object and kxo rows of those organizations.
            // Employee and secured-object IDs are read after their own passes, so rows deleted
            // there no longer add owners.
            List<Guid?> docParents = new List<Guid?>(uvdUls);
            // Adding the unit ID includes documents whose ParentUid is the unit itself, not just
            // one of its organizations.
            docParents.Add(uidUvd);
            docParents.AddRange(_uchRepos.Entities.Where(u => uvdUls.Contains(u.UidUl)).Select(s => (Guid?)s.UidUch).ToList());
            docParents.AddRange(_kliRepos.Entities.Where(u => uvdUls.Contains(u.UidUl)).Select(s => (Guid?)s.UidKli).ToList());
            docParents.AddRange(_ohrRepos.Entities.Where(u => uvdUls.Contains(u.UidUl)).Select(s => (Guid?)s.UidOhrobj).ToList());
            docParents.AddRange(_kxoRepos.Entities.Where(u => uvdUls.Contains(u.UidUl)).Select(s => (Guid?)s.UidKxo).ToList());
            // Documents are loaded as whole rows, not as IDs, and are not reloaded before deletion
            // as the earlier passes do.
            List<mgo_doc> docs = _docRepos.Entities.Where(w => docParents.Contains(w.ParentUid) && w.doc_status == 33 && w.dt_status < dateDo).ToList();
            // With 3 documents, the steps log 33.33%, 66.67% and 100.00%.
            uprog = 100.00 / docs.Count();
            foreach (mgo_doc doc in docs)
            {
                prog = prog + uprog;
                logAction(prog.ToString("F2") + "% Документы");
                // Each selected document loses all seven kinds of detail rows, each matched by
                // uidoc, before the document row is deleted.
                foreach (mgo_docrekv rekv in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _rekvRepos.DeleteForever(rekv);
                }
                foreach (mgo_dg dg in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _dgRepos.DeleteForever(dg);
                }
                foreach (mgo_dd dd in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _ddRepos.DeleteForever(dd);
                }
                foreach (mgo_dk dk in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _dkRepos.DeleteForever(dk);
                }
                foreach (mgo_dh dh in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _dhRepos.DeleteForever(dh);
                }
                foreach (mgo_plata_doc pay in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _payRepos.DeleteForever(pay);
                }
                foreach (mgo_po po in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
                {
                    _poRepos.DeleteForever(po);
                }
                _docRepos.DeleteForever(doc);
            }
            logAction("Удаление завершено.");
        }

        /// <summary>
        /// Empties the listed tables outright in one SQL batch instead of going through the
        /// repositories. Of mgo_workers, it keeps only rows whose login is 'admin'.
        /// </summary>
        public void TruncateTableForReginDb(Action<string> logAction)
        {
            logAction("Удаление информации...");
            try
            {
                // The SET lines change MySQL session settings: XA support, unique checks and
                // foreign key checks are switched off, so the TRUNCATE order need not respect
                // references between tables. sql_log_bin=0 keeps these statements out of the
                // binary log for this session. mgo_workers uses DELETE with a condition instead of
                // TRUNCATE, so the admin row survives.
                string strComm = " SET innodb_support_xa = 0;" +
                                " SET unique_checks=0;" +
                                " SET FOREIGN_KEY_CHECKS = 0;" +
                                " SET sql_log_bin=0;" +

                                " TRUNCATE TABLE mgo_notifications;" +
                                " TRUNCATE TABLE mgo_results;" +
                                " TRUNCATE TABLE mgo_clients;" +
                                " TRUNCATE TABLE mgo_np;" +
                                " TRUNCATE TABLE mgo_prim;" +
                                " TRUNCATE TABLE mgo_services;" +
                                " TRUNCATE TABLE mgo_plata_doc;" +
                                " TRUNCATE TABLE mgo_docrekv;" +
                                " TRUNCATE TABLE mgo_po;" +
                                " TRUNCATE TABLE mgo_dk;" +
                                " TRUNCATE TABLE mgo_dh;" +
                                " TRUNCATE TABLE mgo_dg;" +
                                " TRUNCATE TABLE mgo_dd;" +
                                " TRUNCATE TABLE mgo_address;" +
                                " TRUNCATE TABLE mgo_doc;" +
                                " TRUNCATE TABLE mgo_ohrobj_or;" +
                                " TRUNCATE TABLE mgo_kxo_or;" +
                                " TRUNCATE TABLE mgo_uch;" +
                                " TRUNCATE TABLE mgo_ohrobj;" +
                                " TRUNCATE TABLE mgo_kxo;" +
                                " TRUNCATE TABLE mgo_kli;" +
                                " TRUNCATE TABLE mgo_ul;" +
                                " delete from mgo_workers where login <> 'admin';" +
                                " TRUNCATE TABLE mgo_docset;" +
                                " TRUNCATE TABLE mgo_uvd;";
                // The whole batch goes into one ExecuteScalarCommand call, with null as the second
                // argument. The session settings are therefore part of the same command as the
                // truncations.
                DatabaseHelper.ExecuteScalarCommand(strComm, null);
            }
            catch (Exception)
            {
                throw;
            }
            // Reached only when the command returns without throwing. On failure, the exception
            // reaches the caller and no completion message is logged.
            logAction("Удаление завершено.");
        }

    }
}
