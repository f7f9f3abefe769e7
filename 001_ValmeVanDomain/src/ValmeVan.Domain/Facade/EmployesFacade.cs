/*
 * Keeps employee records (mgo_kli) consistent with their documents, organizations (mgo_ul) and
 * mgo_uvd records, through injected repositories and a shared BellatorContext. The generic
 * recalculation methods branch on typeof(T). A list of employees is processed directly. A list of
 * organizations expands to each organization's employees. A list of mgo_uvd expands first to
 * organizations and then to employees. Periodic-check and gun-flag work is handed to services
 * resolved from InjectionKernelHelper, while the invitation and prescription flags are computed
 * here by joining documents with dk documents. The remaining methods create card documents, copy
 * an employee, touch audit fields and return validation messages in which an empty string means no
 * objection; writes go only through AddOrUpdateEntity and nothing here commits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System.Data.Entity.Migrations;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.DataSets;
using DocStatus = ValmeVan.Domain.DataSets.DocStatus;
using System.Linq.Expressions;

namespace ValmeVan.Domain.Facade
{
    public class EmployesFacade
    {
        BellatorContext _context;
        IEmployeesRepository _kliRepos;
        IDocumentsRepository _docRepos;
        /// <summary>
        /// A second documents repository; CreateCards writes the pending output document through it
        /// and the current card through _docRepos.
        /// </summary>
        IDocumentsRepository _docRepos1;
        IOrganizationsRepository _orgRepos;
        IAddressesRepository _addrRepos;
        IUvdRepository _uvdRepos;
        IDkDocumentsRepository _dkRepos;
        /// <summary>
        /// Passed to DocumentsFacade.CalcTermByDate in CreateCards to compute the output document's
        /// due date.
        /// </summary>
        public IDocSrokRepository _docSrocRepos;
        IUnitOfWork _unitOfWork;
        IClientCopyService _clientCopyService;

        public EmployesFacade(BellatorContext context, IEmployeesRepository kliRepos, IDocumentsRepository docRepos,
            IOrganizationsRepository orgRepos, IAddressesRepository addrRepos, IUvdRepository uvdRepos,
            IDkDocumentsRepository dkRepos, IDocumentsRepository docRepos1, IDocSrokRepository docSrocRepos,
            IUnitOfWork unitOfWork, IClientCopyService clientCopyService)
        {
            _clientCopyService = clientCopyService;
            _context = context;
            _kliRepos = kliRepos;
            _docRepos = docRepos;
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _uvdRepos = uvdRepos;
            _dkRepos = dkRepos;
            _docRepos1 = docRepos1;
            _docSrocRepos = docSrocRepos;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Looks up the stored counterpart of each client with GetEntityByEntity, clears its
        /// downloaded flag and writes it back. Clients with no stored match are skipped silently,
        /// and an empty list does nothing.
        /// </summary>
        public void ClearDownloadedFlag(List<mgo_kli> clients)
        {
            foreach (var client in clients)
            {
                var kli = _kliRepos.GetEntityByEntity(client);
                if (kli != null)
                {
                    kli.downloaded = false;
                    _kliRepos.AddOrUpdateEntity(kli);
                }
            }
        }

        /// <summary>
        /// Runs as a single Any query over the documents repository, so no rows are loaded. It is
        /// true when some document parented to the client has tipdoc 16 and doc_status 1 or 36.
        /// </summary>
        public bool HaveActiveRsla(mgo_kli client)
        {
            var result = _docRepos.Entities.Any(d => d.ParentUid == client.UidKli && d.tipdoc == 16 &&
                (d.doc_status == 1 || d.doc_status == 36));
            return result;
        }

        /// <summary>
        /// Any T other than mgo_kli, mgo_ul or mgo_uvd falls through every branch and does nothing.
        /// Only the mgo_kli branch also recomputes the invitation and prescription flags. The
        /// mgo_uvd branch additionally stamps each uvd with its program version once all its
        /// organizations are done. Progress goes to logAction as a percentage string when one is
        /// given.
        /// </summary>
        public void RecalcPeriodicCheckTerm<T>(List<T> items, Action<string> logAction = null)
        {
            // Collects the distinct organization types other than 2 into a local list; only the
            // mgo_uvd branch uses it, to restrict which organizations are recalculated.
            List<short?> listTipOrgForPp = new List<short?>();
            foreach (var value in _context.mgo_tiporg.Where(w => w.tiporg != 2).Select(s => s.tiporg).Distinct())
            {
                listTipOrgForPp.Add(value);
            }
            mgo_ul org = null;

            if (typeof(T) == typeof(mgo_kli))
            {
                var clients = items as List<mgo_kli>;
                if (clients != null)
                {
                    //Нужен для того, что организация точно была по любому клиенту.
                    mgo_kli clRef = clients.FirstOrDefault();
                    // The organization comes from the first client alone, so every client in the
                    // list is recalculated against that one organization; an empty list leaves org
                    // null for the service.
                    if (clRef != null)
                        org = _orgRepos.GetEntityByKey(clRef.UidUl);
                }
                RecalcPeriodicCheckTermForClients(org, clients, logAction); ///ПП
                RecalcWithPriglFlagForClients(clients); ///-приглашения
                RecalcWithPredpFlagForClients(clients); ///-предписания
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                double current_percent = 0;
                double onePercent = 0;
                logAction?.Invoke(current_percent.ToString("F2") + "%");
                List<mgo_ul> orgs = items as List<mgo_ul>;
                // Progress is split evenly over the input list. With 4 organizations each step
                // adds 25, giving 0.00%, 25.00%, 50.00%, 75.00%, 100.00% and then the final
                // "100%".
                onePercent = 100d / items.Count();
                if (orgs != null)
                {
                    foreach (var ul in orgs)
                    {
                        org = ul;
                        var orgRef = org;
                        // Only employees with pr_status 1, 2 or 12 are recalculated. An
                        // organization with none of them is skipped but still advances the
                        // progress.
                        var query = _kliRepos.Entities.Where(k => k.UidUl == orgRef.UidUl && (k.pr_status == 1 || k.pr_status == 2 || k.pr_status == 12)).ToList();
                        if (query.Any())
                            RecalcPeriodicCheckTermForClients(org, query, logAction); ///ПП

                        current_percent += onePercent;
                        logAction?.Invoke(current_percent.ToString("F2") + "%");
                    }
                }
                logAction?.Invoke("100%");
            }
            if (typeof(T) == typeof(mgo_uvd))
            {
                double current_percent = 0;
                double onePercent = 0;
                logAction?.Invoke(current_percent.ToString("F2") + "%");
                List<mgo_uvd> uvds = items as List<mgo_uvd>;
                if (uvds != null)
                {
                    foreach (var uvd in uvds)
                    {
                        // Both the type list and the explicit tiporg test exclude type 2; the list
                        // also limits organizations to types present in mgo_tiporg. Only pr_status
                        // 1 or 2 organizations qualify.
                        var orgsNotOur = _orgRepos.Entities.Where(u => u.UidUvd == uvd.UidUvd && listTipOrgForPp.Contains(u.tiporg) && u.tiporg != 2 && (u.pr_status == 1 || u.pr_status == 2)).ToList();
                        // Progress restarts for each uvd, so percentages are per uvd: 3
                        // organizations report 33.33%, 66.67% and 100.00%.
                        current_percent = 0;
                        onePercent = 100d / orgsNotOur.Count();
                        foreach (var ul in orgsNotOur)
                        {
                            org = ul;
                            var orgRef = org;
                            var query = _kliRepos.Entities.Where(k => k.UidUl == orgRef.UidUl && (k.pr_status == 1 || k.pr_status == 2 || k.pr_status == 12)).ToList();
                            if (query.Any())
                                RecalcPeriodicCheckTermForClients(org, query.ToList(), logAction); ///ПП

                            current_percent += onePercent;
                            logAction?.Invoke(current_percent.ToString("F2") + "%");
                        }
                        // Recording prog_ver into recalc_pp_ver only after every organization of
                        // this uvd has been processed marks the uvd as recalculated for that
                        // version.
                        uvd.recalc_pp_ver = uvd.prog_ver;
                        _uvdRepos.AddOrUpdateEntity(uvd);
                    }
                }
                logAction?.Invoke("100%");
            }
        }

        /// <summary>
        /// The service is resolved from the kernel on each call rather than held in a field.
        /// </summary>
        private void RecalcPeriodicCheckTermForClients(mgo_ul ul, List<mgo_kli> clients, Action<string> logAction)
        {
            InjectionKernelHelper.Get<ValmeVan.Domain.Services.IRecalcPeriodicCheckTermForClientsService>().RecalcPeriodicCheckTermForClients(ul, clients, logAction);
        }

        /// <summary>
        /// Dispatches on typeof(T) like RecalcPeriodicCheckTerm, with the same employee filter and
        /// " СОТР." appended to every progress message. Unlike it, the uvd branch filters
        /// organizations only by tiporg != 2 and pr_status 1 or 2, leaves the uvd untouched, and
        /// the employee branch recalculates nothing but the gun flag.
        /// </summary>
        public void RecalcWithGunFlag<T>(List<T> items, Action<string> logAction = null)
        {
            mgo_ul org = null;
            if (typeof(T) == typeof(mgo_kli))
            {
                var clients = items as List<mgo_kli>;
                if (clients != null)
                {
                    //Нужен для того, что организация точно была по любому клиенту.
                    mgo_kli clRef = clients.FirstOrDefault();
                    if (clRef != null)
                        org = _orgRepos.GetEntityByKey(clRef.UidUl);
                }
                // As in RecalcPeriodicCheckTerm, org is the first client's organization, or null
                // for an empty list.
                RecalcWithGunFlagForClients(org, clients);
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                double current_percent = 0;
                double onePercent = 0;
                logAction?.Invoke(current_percent.ToString("F2") + "% СОТР.");
                List<mgo_ul> orgs = items as List<mgo_ul>;
                onePercent = 100d / items.Count();
                if (orgs != null)
                {
                    foreach (var ul in orgs)
                    {
                        org = ul;
                        var orgRef = org;
                        var query = _kliRepos.Entities.Where(k => k.UidUl == orgRef.UidUl && (k.pr_status == 1 || k.pr_status == 2 || k.pr_status == 12)).ToList();
                        if (query.Any())
                            RecalcWithGunFlagForClients(org, query); ///-оружие

                        current_percent += onePercent;
                        logAction?.Invoke(current_percent.ToString("F2") + "% СОТР.");
                    }
                }
                logAction?.Invoke("100% СОТР.");
            }
            if (typeof(T) == typeof(mgo_uvd))
            {
                double current_percent = 0;
                double onePercent = 0;
                logAction?.Invoke(current_percent.ToString("F2") + "% СОТР.");
                List<mgo_uvd> uvds = items as List<mgo_uvd>;
                if (uvds != null)
                {
                    foreach (var uvd in uvds)
                    {
                        // No check against the mgo_tiporg list here, so any organization type
                        // except 2 is included.
                        var orgsNotOur = _orgRepos.Entities.Where(u => u.UidUvd == uvd.UidUvd && u.tiporg != 2 && (u.pr_status == 1 || u.pr_status == 2)).ToList();
                        current_percent = 0;
                        onePercent = 100d / orgsNotOur.Count();
                        foreach (var ul in orgsNotOur)
                        {
                            org = ul;
                            var orgRef = org;
                            var query = _kliRepos.Entities.Where(k => k.UidUl == orgRef.UidUl && (k.pr_status == 1 || k.pr_status == 2 || k.pr_status == 12)).ToList();
                            if (query.Any())
                                RecalcWithGunFlagForClients(org, query); ///-оружие

                            current_percent += onePercent;
                            logAction?.Invoke(current_percent.ToString("F2") + "% СОТР.");
                        }
                    }
                }
                logAction?.Invoke("100% СОТР.");
            }
            return;
        }

        /// <summary>
        /// Narrower than the periodic recalculation: for organizations and uvds only pr_status 1 is
        /// taken at both levels, no organization is passed down and no progress is reported.
        /// </summary>
        public void RecalcWithPriglFlag<T>(List<T> items)
        {
            List<mgo_kli> clients;
            if (typeof(T) == typeof(mgo_kli))
            {
                clients = items as List<mgo_kli>;
                RecalcWithPriglFlagForClients(clients);
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                List<mgo_ul> orgs = items as List<mgo_ul>;
                foreach (var org in orgs)
                {
                    // ToList runs the query at once, so each organization's employees are loaded
                    // before their flags are recomputed.
                    var query = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1);
                    RecalcWithPriglFlagForClients(query.ToList());
                }
            }
            if (typeof(T) == typeof(mgo_uvd))
            {
                List<mgo_uvd> uvds = items as List<mgo_uvd>;
                foreach (var uvd in uvds)
                {
                    // Only organizations with pr_status 1 in this uvd are expanded.
                    var orgs = _orgRepos.Entities.Where(u => u.UidUvd == uvd.UidUvd && u.pr_status == 1).ToList();
                    foreach (var org in orgs)
                    {
                        var query = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1);
                        RecalcWithPriglFlagForClients(query.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors RecalcWithPriglFlag step for step but sets the prescription flag, with the same
        /// pr_status 1 filters.
        /// </summary>
        public void RecalcWithPredpFlag<T>(List<T> items)
        {
            List<mgo_kli> clients;
            if (typeof(T) == typeof(mgo_kli))
            {
                clients = items as List<mgo_kli>;
                RecalcWithPredpFlagForClients(clients);
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                List<mgo_ul> orgs = items as List<mgo_ul>;
                foreach (var org in orgs)
                {
                    var query = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1);
                    RecalcWithPredpFlagForClients(query.ToList());
                }
            }
            if (typeof(T) == typeof(mgo_uvd))
            {
                List<mgo_uvd> uvds = items as List<mgo_uvd>;
                foreach (var uvd in uvds)
                {
                    var orgs = _orgRepos.Entities.Where(u => u.UidUvd == uvd.UidUvd && u.pr_status == 1).ToList();
                    foreach (var org in orgs)
                    {
                        var query = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1);
                        RecalcWithPredpFlagForClients(query.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Resolved from the kernel per call, like the periodic-check service.
        /// </summary>
        private void RecalcWithGunFlagForClients(mgo_ul ul, List<mgo_kli> clients)
        {
            InjectionKernelHelper.Get<ValmeVan.Domain.Services.IRecalcWithGunFlagForClientsService>().RecalcWithGunFlagForClients(ul, clients);
        }
        #region RecalcWithPriglFlag

        /// <summary>
        /// Issues one query per client and writes every client back, whether or not the flag
        /// changed.
        /// </summary>
        private void RecalcWithPriglFlagForClients(List<mgo_kli> clients)
        {
            foreach (var kli in clients)
            {
                // Both sides of the join must come from one context, because LINQ to Entities
                // cannot join queries from different contexts. The assignment stays in place after
                // the method returns, so later _docRepos queries in this facade use the dk
                // repository's context.
                _docRepos.Context = _dkRepos.Context;
                // A dk row matches when it belongs to this client, sits on a type 1 or 7 document
                // and has the same datepp. The explicit both-null clause lets a client without
                // datepp match rows without datepp. For example, a null kli.datepp against a dated
                // dk row does not match.
                var dkDoc = (from d in _docRepos.Entities join dk in _dkRepos.Entities on d.uidoc equals dk.uidoc
                          where (d.tipdoc == 1 || d.tipdoc == 7) // Приглашение на периодическую проверку
                              && dk.UidKli == kli.UidKli
                              && (dk.datepp == kli.datepp || (dk.datepp == null && kli.datepp == null))
                          select dk
                         ).FirstOrDefault();
                // The flag is true only for a match on the client's current datepp, so a document
                // from an earlier check date leaves it false.
                kli.pr_prigl = dkDoc != null ? true : false;
                _kliRepos.AddOrUpdateEntity(kli);
            }
        }

        #endregion RecalcWithPriglFlag

        #region RecalcWithPredpFlag

        private void RecalcWithPredpFlagForClients(List<mgo_kli> clients)
        {
            foreach (var kli in clients)
            {
                // Needed for the same reason as in the invitation pass, with the same lasting
                // effect on _docRepos.
                _docRepos.Context = _dkRepos.Context;
                // Uses the same datepp matching as the invitation query; only the document types 5
                // or 6 differ.
                var dkDoc = (from d in _docRepos.Entities
                          join dk in _dkRepos.Entities on d.uidoc equals dk.uidoc
                          where (d.tipdoc == 5 || d.tipdoc == 6) // Предписание
                              && dk.UidKli == kli.UidKli
                              && (dk.datepp == kli.datepp || (dk.datepp == null && kli.datepp == null))
                          select dk
                         ).FirstOrDefault();
                // True when any prescription matches the current datepp, false otherwise.
                kli.pr_predpisanie = dkDoc != null ? true : false;
                _kliRepos.AddOrUpdateEntity(kli);
            }
        }

        #endregion RecalcWithPredpFlag
        /// <summary>
        /// Copies in two steps: the employee is packaged by UploadClientsFromChopToBellatorGet,
        /// then the first packaged record is placed into the target organization with the given
        /// hire date and order number. First throws if the service returns nothing.
        /// </summary>
        public void CopyEmployee(mgo_kli employee, Guid newUidUl, DateTime priemDate,
            string priemOrderNumber)
        {
            var data = _clientCopyService.UploadClientsFromChopToBellatorGet(new List<mgo_kli> { employee }).First();
            _clientCopyService.DownloadClientToOrganization(data, newUidUl, priemDate, priemOrderNumber);
        }

        /// <summary>
        /// Creates two documents for each eligible client: a current Lko card and a pending
        /// LkoOutput request. Only the Lko cards are returned. A client is skipped silently if it
        /// already has an active tipdoc 14 document, or lacks either an active tipdoc 8 document on
        /// its organization or an active tipdoc 17 document of its own.
        /// </summary>
        public List<mgo_doc> CreateCards(ObservableCollection<mgo_kli> clients, DateTime date)
        {
            List<mgo_doc> result = new List<mgo_doc>();
            // The series comes from the region record matching the current uvd's region and is
            // read once for every card in the call.
            var seria = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == ValmeVan.Domain.Services.ProgramContext.CurrentUvd.region).kodokato;
            foreach (var kli in clients)
            {
                if (_docRepos.Entities.Where(k => k.ParentUid == kli.UidKli && k.tipdoc == 14 && k.doc_status == 1).Select(k => k.uidoc).Any())
                    continue;
                string nomdocstr = "";
                // OrderByDescending before FirstOrDefault picks the latest qualifying document by
                // datedoc.
                var org = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == kli.UidUl);
                var klPhoto = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 17 && s.ParentUid == kli.UidKli && s.doc_status == 1);
                if (org != null && klPhoto != null)
                {
                    nomdocstr += org.LicNumErul;
                    // The number is LicNumErul, then the photo document's series or "-" when that
                    // series is empty, then its number. For example, "123", "", "45" gives
                    // "123-45", and series "AB" gives "123AB45". A null series is not equal to "",
                    // so it takes the else branch and concatenates as nothing: "12345".
                    if (klPhoto.seria == "")
                        nomdocstr += "-";
                    else
                        nomdocstr += klPhoto.seria;
                    nomdocstr += klPhoto.nomdocstr;
                    // DateAdd takes the current time, while datedoc keeps only the date part of
                    // the requested date.
                    mgo_doc newDoc = new mgo_doc()
                    {
                        DateAdd = System.DateTime.Now,
                        ProgType = (short)ProgramContext.ProgramType,
                        inspector = ProgramContext.CurrentUser.login,
                        ParentUid = kli.UidKli,
                        ParentType = (byte)ParentTypes.Person,
                        tipdoc = (short)DocType.Lko,
                        datedoc = date.Date,
                        seria = seria,
                        nomdocstr = nomdocstr,
                        vidana = ProgramContext.CurrentUvd.name_bellator,
                        doc_status = (short)DocStatus.Current,
                        pr_task = (short)TaskType.NotNeed,
                    };
                    _docRepos.AddOrUpdateEntity(newDoc);
                    result.Add(newDoc);
                    // The output request shares the card's number, points back to Lko through
                    // osn_tipdoc and gets its due date from CalcTermByDate for the LkoOutput type.
                    mgo_doc newDoc2 = new mgo_doc()
                    {
                        DateAdd = System.DateTime.Now,
                        ProgType = (short)ProgramContext.ProgramType,
                        inspector = ProgramContext.CurrentUser.login,
                        ParentUid = kli.UidKli,
                        ParentType = (byte)ParentTypes.Person,
                        tipdoc = (short)DocType.LkoOutput,
                        datedoc = date.Date,
                        datedo = InjectionKernelHelper.Get<DocumentsFacade>().CalcTermByDate(date.Date, (short)DocType.LkoOutput, 0, _docSrocRepos),
                        nomdocstr = nomdocstr,
                        vidana = "ПРОШУ ВАС ВЫДАТЬ ЛКО",
                        doc_status = (short)DocStatus.Pending,
                        pr_task = (short)TaskType.Needs,
                        osn_tipdoc = (short)DocType.Lko
                    };
                    // This document goes through the second repository and is not added to result,
                    // so callers see only the Lko cards.
                    _docRepos1.AddOrUpdateEntity(newDoc2);
                }
            }
            return result;
        }

        /// <summary>
        /// Stamps each stored counterpart with the current time in both DateAdd and DateEdit, marks
        /// it as coming from Chop and records the current user's login. Entries with no stored
        /// match are skipped.
        /// </summary>
        public void CheckDataFromChop(List<mgo_kli> klis)
        {
            foreach (mgo_kli obj in klis)
            {
                mgo_kli objForChange = _kliRepos.GetEntityByEntity(obj);
                if (objForChange != null)
                {
                    objForChange.DateAdd = DateTime.Now;
                    objForChange.DateEdit = DateTime.Now;
                    objForChange.ProgType = (short)ProgTypes.Chop;
                    objForChange.inspector = ProgramContext.CurrentUser.login;
                    _kliRepos.AddOrUpdateEntity(objForChange);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the employee is not found or nothing is missing. Otherwise
        /// it returns a header followed by one line per unmet condition.
        /// </summary>
        public string CheckForRsla(Guid uidKli)
        {
            StringBuilder sb = new StringBuilder();
            mgo_kli kli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == uidKli);
            if (kli != null)
            {
                mgo_ul ul = _context.mgo_ul.FirstOrDefault(w => w.UidUl == kli.UidUl);

                // Category codes outside both arrays add no category message, and the act check
                // does not apply to them.
                short?[] woGunKategories = new short?[] { 0, 1, 2, 4, 6, 8, 51 };
                short?[] gunKategories = new short?[] { 3, 5, 7, 9, 10, 52, 53 };

                if (woGunKategories.Contains(kli.kodkat))
                {
                    sb.AppendLine("- категория сотрудника 'без оружия';");
                }
                if (gunKategories.Contains(kli.kodkat))
                {
                    // Takes the latest active act of type 35 or 24 with result 1 whose own
                    // category is also in the gun set.
                    var akt_pp = _context.mgo_doc.OrderByDescending(d => d.datedoc)
                        .FirstOrDefault(s => s.ParentUid == kli.UidKli && (s.tipdoc == 35 || s.tipdoc == 24) && s.doc_status == 1 && s.result == 1 && gunKategories.Contains(s.kodkat));
                    // The act must be at most 365 days old: 365 days passes, while 400 days, or no
                    // act at all, adds the message.
                    if (akt_pp == null || (DateTime.Today - akt_pp.datedoc.Value).Days > 365)
                    {
                        sb.AppendLine("- нет действующего Акта об успешном прохождении ПП по категории 'с оружием';");
                    }
                }
                // This certificate is demanded only in organizations of type 107 or 3. The other
                // two are always demanded, and a null flag counts as missing because of the !=
                // true test.
                if (kli.pr_med2_chou != true && (ul.tiporg == 107 || ul.tiporg == 3))
                {
                    sb.AppendLine("- нет медсправки формы 002-ЧО/у;");
                }
                if (kli.pr_med != true)
                {
                    sb.AppendLine("- нет медсправки формы 002-О/у;");
                }
                if (kli.pr_med3 != true)
                {
                    sb.AppendLine("- нет медсправки формы 003-О/у;");
                }
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    // The header is inserted only once at least one line exists. It ends with
                    // "\n", while the AppendLine calls use Environment.NewLine.
                    sb.Insert(0, "Сотрудник не имеет права получить РСЛа:\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a single message when the employee exists and pr_med2_chou is false or null. An
        /// unknown employee gives an empty string.
        /// </summary>
        public string CheckForUdlo(Guid uidKli)
        {
            string result = "";
            mgo_kli kli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == uidKli);
            if (kli != null)
            {
                if (kli.pr_med2_chou != true)
                {
                    result = "Сотрудник не имеет права получить УДЧО без медсправки формы 002-ЧО/у.";
                }
            }
            return result;
        }

        /// <summary>
        /// Runs two independent checks, each line prefixed with the employee's FamIo, so both can
        /// appear together. An unknown employee gives an empty string.
        /// </summary>
        public string CheckForLko(Guid uidKli)
        {
            StringBuilder sbRes = new StringBuilder();
            mgo_kli kli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == uidKli);
            if (kli != null)
            {
                // Blocks when a current Lko card already exists for this employee.
                if (_context.mgo_doc.Where(w => w.ParentUid == kli.UidKli && w.tipdoc == (short)DocType.Lko &&
                    w.doc_status == (short)DocStatus.Current).Select(s => s.uidoc).Any())
                {
                    sbRes.AppendLine(kli.FamIo + ": Уже есть действующая ЛКО. Если необходимо создать новую, переведите старую в статус Архив.");
                }
                // Requires a current Udchou document; only its existence matters, not its
                // contents.
                var fullLkoData =
                    _context.mgo_doc.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.ParentUid == kli.UidKli &&
                    s.tipdoc == (short)DocType.Udchou && s.doc_status == (short)DocStatus.Current);
                if (fullLkoData == null)
                {
                    sbRes.AppendLine(kli.FamIo + ": Для создания ЛКО необходимо наличие Действующего удостоверения охранника (УДЧО).");
                }
            }
            return sbRes.ToString();
        }

        /// <summary>
        /// Objects only when the act's category is in the without-gun set and the employee's
        /// pr_oruzh is true. A null kodkatAktPp is not in the array, so it never objects.
        /// </summary>
        public string CheckForAddAktPp(Guid uidKli, short? kodkatAktPp)
        {
            string result = "";
            mgo_kli kli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == uidKli);
            if (kli != null)
            {
                short?[] woGunKategories = new short?[] { 0, 1, 2, 4, 6, 8, 51 };
                if (woGunKategories.Contains(kodkatAktPp))
                {
                    if (kli.pr_oruzh == true)
                    {
                        result = "Сотруднику, имеющему РСЛа, нельзя добавить Акт ПП с категорией 'без оружия'.";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The two checks apply to different document types, so at most one message is returned.
        /// </summary>
        public string CheckForPriemUvolen(Guid uidKli, short tipdoc)
        {
            string result = "";
            mgo_kli kli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == uidKli);
            if (kli != null)
            {
                // The 1 January 1900 threshold separates dismissal dates that count from
                // placeholder values at or before it.
                DateTime minDate = new DateTime(1900, 1, 1);
                // A hiring order is refused when pr_status differs from the Archive value and
                // dateot lies after the threshold; either condition failing allows it.
                if (tipdoc == (short)DocType.Prik && kli.pr_status != (int)DocStatus.Archive && kli.dateot > minDate)
                {
                    result = "Добавление Приказа о приеме на работу допустимо только для сотрудника в статусе 'Архив'.";
                }
                // A dismissal order is refused while pr_oruzh is true, regardless of the
                // employee's status.
                if (tipdoc == (short)DocType.Uvolen && kli.pr_oruzh == true)
                {
                    result = "Добавление Приказа об увольнении невозможно, т.к. у сотрудника есть действующие РСЛа.";
                }
            }
            return result;
        }
    }
}
