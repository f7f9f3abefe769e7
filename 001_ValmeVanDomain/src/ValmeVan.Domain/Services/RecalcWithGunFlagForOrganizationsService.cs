/*
 * Recomputes derived flags and summary fields on organization records, and creates or updates act
 * documents for their clients from test results. RecalcWithGunFlagForOrganizations walks each
 * non-liquidated organization and clears its computed fields. It then rebuilds them from the
 * latest address, weapons, storage rooms, documents and founders, marks past-due documents along
 * the way, and saves each organization through the unit of work.
 * CheckAktPpInProtocolsForOrganizations picks the active clients of active organizations and
 * passes each one to CheckAktPpInProtocols. That method matches a client to the newest test result
 * and writes an act when the result is not older than the client's current act.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValmeVan.Domain.Services
{
    public class RecalcWithGunFlagForOrganizationsService : IRecalcWithGunFlagForOrganizationsService
    {
        /// <summary>
        /// Reads go through both the repositories and the raw context, while every write in this
        /// class goes through the repositories, including documents first loaded from the context.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly BellatorContext _context;

        public RecalcWithGunFlagForOrganizationsService(IUnitOfWork unitOfWork, BellatorContext context)
        {
            _unitOfWork = unitOfWork;
            _context = context;
        }
        /// <summary>
        /// Organizations are processed one at a time and each is saved before the next starts.
        /// Computed fields are reset before being rebuilt, so values from an earlier run do not
        /// survive when their source data is gone.
        /// </summary>
        public void RecalcWithGunFlagForOrganizations(List<mgo_ul> listUl, Action<string> logAction = null)
        {
            // Addresses with this region code, with "00", or with a blank code keep their
            // KodRegion but never change the organization's UidUvd.
            var kodregionZeroRf = "77";

            // When the current program is not Chop, the document queries below drop documents
            // tagged with the Chop program type; when it is Chop, no program filter applies.
            var isChopProg = ProgramContext.ProgramType == Models.Enums.ProgramTypes.Chop;
            short? chopProg = (short)Models.Enums.ProgramTypes.Chop;
            var today = DateTime.Today;
            var todayMinus5year = DateTime.Today.AddYears(-5);

            // Loaded once and reused for every storage room of every organization when the
            // district string is built.
            var okrugOfRegions = _context.mgo_slovkodolrr.Where(w => w.UidUvd != null && w.UidUvd != Guid.Empty).ToList();

            var sumprogress = 0.0;
            var progressStep = 0.0;

            // Progress is only computed when a callback is given. With an empty list the step
            // would be infinite, but the loop never runs, so only the 0% and 100% messages are
            // sent.
            if (logAction != null) 
            {
                logAction.Invoke($"{sumprogress.ToString("F2")}% ЮЛ");
                // With 4 organizations the step is 25, so the messages read 25.00, 50.00 and so
                // on. A liquidated organization is skipped without advancing progress, so with one
                // of them the last per-item message is 75.00 before the final 100%.
                progressStep = 100.0 / listUl.Count();
            }

            foreach (var u in listUl)
            {
                if (u.pr_status != (short)Models.Enums.OrgStatusesTypes.Liquidated)
                {
                    var org = _unitOfWork.OrgsRepos.Entities.Where(w => w.UidUl == u.UidUl).FirstOrDefault();

                    // The region code is cleared first, so an organization without a qualifying
                    // address ends with an empty code.
                    org.KodRegion = "";

                    // Only active addresses of type 1 or 3 are considered, and the one with the
                    // newest dateot wins.
                    var addr = _context.mgo_address.AsNoTracking().Where(w => w.ParentUid == org.UidUl && w.pr_status == 1 && (w.tip == 3 || w.tip == 1)).OrderByDescending(o => o.dateot).FirstOrDefault();
                    if (addr != null)
                    {
                        org.KodRegion = addr.KodRegion;
                        if (!string.IsNullOrWhiteSpace(addr.KodRegion) && addr.KodRegion != "00" && addr.KodRegion != kodregionZeroRf)
                        {
                            // Code "47" is looked up as "78". The unit is found by region plus
                            // "01", so region "50" searches for OlrrCode "5001". If no unit
                            // matches, the old UidUvd stays.
                            var kodregion = addr.KodRegion == "47" ? "78" : addr.KodRegion;
                            var olrrCode = kodregion + "01";
                            var uvdord = _context.mgo_uvd.Where(w => w.region == kodregion && w.OlrrCode == olrrCode).FirstOrDefault();
                            if (uvdord != null && org.UidUvd != uvdord.UidUvd)
                            {
                                org.UidUvd = uvdord.UidUvd;
                            }
                        }
                    }

                    // PrSpecSr is true if any weapon in this organization's storage with sostor 0
                    // has code_gun from 3 through 6.
                    var flag = _unitOfWork.WeaponsRepos.Entities.Where(k => k.mgo_kxo.UidUl == org.UidUl && k.sostor == 0 && k.code_gun > 2 && k.code_gun < 7).FirstOrDefault();
                    if (flag != null)
                        org.PrSpecSr = true;
                    else
                        org.PrSpecSr = false;

                    // proruzh is true for such weapons with code_gun 2 or 24 and above. A valid
                    // Wr14 document found later can also set it to true.
                    var flag41rs = _unitOfWork.WeaponsRepos.Entities.Where(k => k.mgo_kxo.UidUl == org.UidUl && k.sostor == 0 && (k.code_gun == 2 || k.code_gun > 23)).FirstOrDefault();
                    if (flag41rs != null)
                        org.proruzh = true;
                    else
                        org.proruzh = false;

                    org.pr_rxi = false;
                    org.RxiDateSrok = null;

                    org.PrNoBaseKxo = false;

                    org.OkrugRegionKxo = null;

                    // Active storage rooms flagged pr_kxo = 1 feed the no-base flag, the permit
                    // dates and the district string. Without any, those fields keep the reset
                    // values set just above.
                    var listActkxo = _unitOfWork.WeapRoomsRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_kxo == 1 && k.pr_status == (short)Models.Enums.AktZaprStatusesTypes.Deist).ToList();
                    if (listActkxo.Any())
                    {
                        // Проверяем есть ли среди кхо объеты без базы
                        if (listActkxo.FirstOrDefault(w => w.UidUvd == null || w.UidUvd != org.UidUvd) != null)
                        {
                            org.PrNoBaseKxo = true;
                        }
                        else
                        {
                            org.PrNoBaseKxo = false;
                        }

                        // Проверяем есть ли просроченые храны
                        foreach (var kxo in listActkxo)
                        {
                            // Permit documents are read unordered, so when several valid Wr14
                            // documents exist, the one enumerated last supplies RxiDateSrok.
                            var wr14Dt = _unitOfWork.DocsRepos.Entities.Where(k => k.ParentUid == kxo.UidKxo && (k.tipdoc == (short)Models.Enums.DocTypes.Wr14 || k.tipdoc == (short)Models.Enums.DocTypes.Wr25) && (k.doc_status == (short)Models.Enums.DocStatusesTypes.Deist || k.doc_status == (short)Models.Enums.DocStatusesTypes.LostForce) && (isChopProg || k.ProgType != chopProg)).ToList();

                            foreach (var d in wr14Dt)
                            {
                                // A missing end date reads as DateTime.MinValue, so an undated
                                // document is always treated as expired and gets re-marked.
                                if (d.datedo.GetValueOrDefault() < today)
                                {
                                    d.doc_status = (short)Models.Enums.DocStatusesTypes.SpecDatedo;
                                    d.dt_status = today;

                                    // An expired document only clears the permit fields if no
                                    // valid Wr14 has set them yet. A valid one seen earlier in the
                                    // loop stays in effect.
                                    if (org.pr_rxi != true)
                                    {
                                        org.pr_rxi = false;
                                        org.RxiDateSrok = null;
                                    }

                                    _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                                }
                                else
                                {
                                    // Only a valid Wr14 sets the permit fields. A valid Wr25 is
                                    // left unchanged and changes nothing on the organization.
                                    if (d.tipdoc == (short)Models.Enums.DocTypes.Wr14)
                                    {
                                        org.pr_rxi = true;
                                        org.RxiDateSrok = d.datedo;

                                        org.proruzh = true;
                                    }
                                }
                            }
                        }

                        // Формируем строку округов (регионов) действующих КХО ЮЛа
                        StringBuilder strKodOkrugs = new StringBuilder();
                        foreach (var kxo in listActkxo)
                        {
                            // A room with a unit contributes that unit's district, or nothing if
                            // the unit is not in the lookup. A room without a unit contributes its
                            // own region code instead. Duplicates are kept.
                            if (kxo.UidUvd != null && kxo.UidUvd != Guid.Empty)
                            {

                                var okrug = okrugOfRegions.FirstOrDefault(w => w.UidUvd == kxo.UidUvd)?.okrug;
                                if (okrug != null)
                                {
                                    strKodOkrugs.Append($"{okrug}, ");
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(kxo.KodRegion))
                                {
                                    strKodOkrugs.Append($"{kxo.KodRegion}, ");
                                }
                            }

                        }
                        // Entries are joined as "X, " and the trailing separator is trimmed, so
                        // districts 3 and 5 give "3, 5".
                        org.OkrugRegionKxo = strKodOkrugs.ToString().TrimEnd(new char[] { ',', ' ' });
                    }

                    // Licence documents are sorted by issue date ascending, so a later document
                    // overrides the fields set by an earlier one in the loop below.
                    var licDts = _unitOfWork.DocsRepos.Entities.Where(k => k.ParentUid == org.UidUl && (k.tipdoc == (short)Models.Enums.DocTypes.W401
                                                                                                    || k.tipdoc == (short)Models.Enums.DocTypes.W501
                                                                                                    || k.tipdoc == (short)Models.Enums.DocTypes.W601
                                                                                            || k.tipdoc == (short)Models.Enums.DocTypes.W604
                                                                                            || k.tipdoc == (short)Models.Enums.DocTypes.W605
                                                                                            || k.tipdoc == (short)Models.Enums.DocTypes.W606
                                                                                            || k.tipdoc == (short)Models.Enums.DocTypes.W612)
                                                                                            && (k.doc_status == (short)Models.Enums.DocStatusesTypes.Deist || k.doc_status == (short)Models.Enums.DocStatusesTypes.LostForce)
                                                                                            && (isChopProg || k.ProgType != chopProg)).OrderBy(k => k.datedoc).ToList();
                    org.pr_lic = false;
                    org.LicNum = null;
                    org.LicDateSrok = null;

                    foreach (mgo_doc dt in licDts)
                    {
                        // An expired licence clears pr_lic and LicDateSrok but not LicNum. A newer
                        // expired licence therefore leaves the flag false even after an older
                        // valid one, while keeping the old number.
                        if (dt.datedo.GetValueOrDefault() < today)
                        {
                            dt.doc_status = (short)Models.Enums.DocStatusesTypes.SpecDatedo;
                            dt.dt_status = today;

                            org.pr_lic = false;
                            org.LicDateSrok = null;

                            _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(dt);
                        }
                        else
                        {
                            // Of the queried types, only W501 is skipped here when still valid. It
                            // is still marked expired in the branch above when past due.
                            if (dt.tipdoc != (short)Models.Enums.DocTypes.W401
                                && dt.tipdoc != (short)Models.Enums.DocTypes.W601
                                && dt.tipdoc != (short)Models.Enums.DocTypes.W604
                                && dt.tipdoc != (short)Models.Enums.DocTypes.W605
                                && dt.tipdoc != (short)Models.Enums.DocTypes.W606
                                && dt.tipdoc != (short)Models.Enums.DocTypes.W612)
                            {
                                continue;
                            }

                            org.pr_lic = true;
                            org.LicNum = dt.nomdocstr;
                            org.LicDateSrok = dt.datedo;
                        }

                    }

                    // prov_dt is the issue date of the newest W007 document, or null when there is
                    // none.
                    var pr = _unitOfWork.DocsRepos.Entities.Where(w => w.ParentUid == org.UidUl && w.tipdoc == (short)Models.Enums.DocTypes.W007 && (isChopProg || w.ProgType != chopProg)).OrderByDescending(o => o.datedoc).FirstOrDefault();
                    org.prov_dt = pr?.datedoc;
                    // Founders count only in the two active statuses. ur_status "2" sets IsUchFl
                    // and "1" sets IsUchUl.
                    org.IsUchFl = _unitOfWork.FoundersRepos.Entities.Any(k => k.UidUl == org.UidUl && k.ur_status == "2" && (k.pr_status == (short)Models.Enums.FounderStatusesTypes.Deist || k.pr_status == (short)Models.Enums.FounderStatusesTypes.DeistNoManager));
                    org.IsUchUl = _unitOfWork.FoundersRepos.Entities.Any(k => k.UidUl == org.UidUl && k.ur_status == "1" && (k.pr_status == (short)Models.Enums.FounderStatusesTypes.Deist || k.pr_status == (short)Models.Enums.FounderStatusesTypes.DeistNoManager));

                    // The check uses the document holder NachUidKli, not the organization. The
                    // document must be an active W101 issued within the last five years whose
                    // osn_vidana contains either of the two fixed phrases. The newest matching one
                    // wins.
                    var pk = _unitOfWork.DocsRepos.Entities.OrderByDescending(o => o.datedoc).FirstOrDefault(a => a.ParentUid == org.NachUidKli && a.tipdoc == (short)Models.Enums.DocTypes.W101 &&
                a.doc_status == (short)Models.Enums.DocStatusesTypes.Deist &&
                a.datedoc > todayMinus5year &&
                (a.osn_vidana.Contains("ПОДГОТОВКА РУКОВОДИТЕЛЕЙ ЧОО") || a.osn_vidana.Contains("ПОВЫШЕНИЕ КВАЛИФИКАЦИИ РУКОВОДИТЕЛЕЙ ЧОО")));
                    org.IsRukPk = pk != null;
                    // The term is five years from issue, so a document issued three years ago
                    // expires two years from now. With no match both fields become false and null.
                    org.PkrDateSrok = pk?.datedoc?.AddYears(5);

                    _unitOfWork.OrgsRepos.AddOrUpdateEntityNoHistory(org);

                    if (logAction != null)
                    {
                        sumprogress += progressStep;
                        logAction($"{sumprogress.ToString("F2")}% ЮЛ");
                    }
                }
            }
            // Sent even when liquidated organizations kept the running total below 100.
            if (logAction != null)
            {
                logAction($"100% ЮЛ");
            }                                           
        }


        // Добавление отвутсвий записей об актах ПП для граждан зарегистрированных в ОР (необходима проверка на их наличие в протоколах)
        public void CheckAktPpInProtocolsForOrganizations(List<mgo_ul> listUl, Action<string> logAction)
        {
            foreach (var u in listUl)
            {
                if (u.tiporg != (short)Models.Enums.KodKategosType.WithGun && u.pr_status == (short)Models.Enums.OrgStatusesTypes.Deist)
                {
                    // Only clients in the active or DeistSvPov status are checked, each
                    // independently.
                    var klies = _context.mgo_kli.Where(w => w.UidUl == u.UidUl && (w.pr_status == (short)Models.Enums.ClientStatusesTypes.Deist || w.pr_status == (short)Models.Enums.ClientStatusesTypes.DeistSvPov)).ToList();
                    foreach (var kli in klies)
                    {
                        CheckAktPpInProtocols(kli);
                    }
                }
            }
        }

        // Добавление отвутсвий записей об актах ПП для граждан (необходима проверка на их наличие в протоколах)
        private void CheckAktPpInProtocols(mgo_kli kli)
        {
            // The client is matched by exact surname, name, patronymic and birthday, then paired
            // with its test results. Only the result with the newest TestDate is used.
            var client = _context.mgo_clients.Where(c => c.f == kli.f && c.i == kli.i && c.o == kli.o && c.birthday == kli.birthday)
                                          .Join(_context.mgo_results, c => c.UidClient, r => r.UidClient, (c, r) => new { cli = c, res = r })
                                          .OrderByDescending(o => o.res.TestDate)
                                          .FirstOrDefault();

            if (client != null)
            {
                // 51 is the default, so an "r" rank other than r4, r5 or r6 still maps to 51.
                short categ = 51;
                var rank = client.res.RankResult.ToLower();
                if (rank.Contains("газпром"))
                {
                    // The rank is lower-cased and a fixed word is removed before matching, so
                    // ranks with and without that word map the same way.
                    rank = rank.Replace("газпром", "");
                }

                if (rank.Contains("r"))
                {
                    switch (rank)
                    {
                        case "r4":
                            categ = 51;
                            break;
                        case "r5":
                            categ = 52;
                            break;
                        case "r6":
                            categ = 53;
                            break;
                    }
                }
                else if (rank.Contains("k"))
                {
                    // A "k" rank carries the category as digits, so "k12" gives 12. short.Parse
                    // throws if what remains is not a whole number, which ends the call.
                    categ = short.Parse(rank.Replace("k", ""));
                }

                var org = _context.mgo_ul.FirstOrDefault(o => o.UidUl == kli.UidUl);
                // The category must be one of those allowed for the organization's type. If the
                // organization is not found, the list is empty and nothing is written.
                if ((org != null ? _context.mgo_tiporg.Where(t => t.tiporg == org.tiporg).Select(t => t.kodkategorii).ToList() : new List<short>()).Contains(categ))
                {
                    short typeLic = (short)Models.Enums.DocTypes.W024;
                    var dtprot = client.res.TestDate;
                    var key = client.res.NouCodeResult;
                    // The first three characters of the result code are dropped, so code "ABC123"
                    // with test number 7 gives "123/7". A code shorter than three characters makes
                    // Substring throw.
                    var nomdocstr = key.Substring(3) + "/" + client.res.TestNumber;

                    // The newest act of type W024 or W035 in the active or SpecDatedo status is
                    // the one compared with the test date.
                    var actpp = _context.mgo_doc.Where(w => w.ParentUid == kli.UidKli && (w.tipdoc == (short)Models.Enums.DocTypes.W024 || w.tipdoc == (short)Models.Enums.DocTypes.W035)
                                                    && (w.doc_status == (short)Models.Enums.DocStatusesTypes.Deist || w.doc_status == (short)Models.Enums.DocStatusesTypes.SpecDatedo))
                                                .OrderByDescending(o => o.datedoc)
                                                .FirstOrDefault();

                    // Nothing is done when the current act is newer than the test. Otherwise the
                    // protocol must exist for anything to be written.
                    if (actpp == null || actpp.datedoc <= dtprot)
                    {
                        var prot = _context.mgo_doc.FirstOrDefault(d => d.uidoc == client.res.protocol_id);
                        if (prot != null)
                        {
                            var ttp = _context.mgo_slov.FirstOrDefault(s => s.nomsl == (short)Models.Enums.SlovTypes.KodTipDocPp && s.valsl == prot.tipdoc)?.rdesc;
                            string prim = ttp + ": " + prot.seria + " № " + prot.nomdocstr + " от " + prot.datedoc.GetValueOrDefault().ToShortDateString() + " (" + prot.vidana_code + ")";
                            // A missing totalResult is treated as false and stored as 2.
                            short result = client.cli.totalResult.GetValueOrDefault() ? (short)1 : (short)2;
                            short? pr_hand = (short)1;
                            EmployesFacade empLicFacade = InjectionKernelHelper.Get<EmployesFacade>();
                            // A non-empty message from the facade switches the status to 21 and
                            // appends the note about the category. Otherwise the status is 1.
                            var err = empLicFacade.CheckForAddAktPp(kli.UidKli, categ);
                            if (!string.IsNullOrEmpty(err))
                            {
                                pr_hand = (short)21;
                                prim = prim + ". Акт с категорией 'без оружия'. Для перевода в статус 'Действующий' необходимо изъять РСЛа";
                            }

                            // Reached with an act whose date equals the test date. It is rewritten
                            // only when it is a W024 with pr_hand "1"; any other act on that date
                            // is left as is.
                            if (actpp != null && !(actpp.datedoc < dtprot))
                            {
                                if (actpp.tipdoc == (short)Models.Enums.DocTypes.W024 && actpp.datedoc == dtprot && actpp.pr_hand == "1")
                                {
                                    // pr_hand is cleared and doc_status takes the computed status,
                                    // so the act is not rewritten again on a later run.
                                    actpp.pr_hand = null;
                                    actpp.DateEdit = DateTime.Now;
                                    actpp.ProgType = (short)ProgramContext.ProgramType;
                                    actpp.inspector = ProgramContext.CurrentUser.login;
                                    actpp.doc_status = pr_hand;
                                    actpp.pr_task = 0;
                                    actpp.vidpp = (short?)client.res.VidPpResult;
                                    actpp.kodkat = categ;
                                    actpp.result = result;
                                    actpp.vidana = prot.vidana;
                                    actpp.vidana_code = prot.vidana_code;
                                    actpp.osn_uidoc = prot.uidoc;
                                    actpp.keyso = key;
                                    actpp.anul_seria = prot.seria;
                                    actpp.anul_nomdocstr = prot.nomdocstr;
                                    actpp.anul_datedoc = prot.datedoc;
                                    actpp.prim = prim;
                                    actpp.nomdocstr = nomdocstr;
                                    _unitOfWork.DocsRepos.AddOrUpdateEntity(actpp);
                                }                            
                            }
                            else
                            {
                                // Created when no act exists or the newest one is strictly older
                                // than the test. It takes its number, date and protocol details
                                // from the matched result.
                                mgo_doc creatingActpp = new mgo_doc
                                {
                                    ParentUid = kli.UidKli,
                                    ParentType = (int)Models.Enums.ParentTypes.Kli,                                
                                    DateAdd = DateTime.Now,
                                    ProgType = (short)ProgramContext.ProgramType,
                                    inspector = ProgramContext.CurrentUser.login,
                                    doc_status = pr_hand,
                                    pr_task = (short)0,
                                    tipdoc = typeLic,
                                    nomdocstr = nomdocstr,
                                    datedoc = dtprot,
                                    vidpp = (short?)client.res.VidPpResult,
                                    kodkat = categ,
                                    result = result,
                                    vidana = prot.vidana,
                                    vidana_code = prot.vidana_code,
                                    osn_uidoc = (Guid?)prot.uidoc,
                                    keyso = key,
                                    anul_seria = prot.seria,
                                    anul_nomdocstr = prot.nomdocstr,
                                    anul_datedoc = prot.datedoc,
                                    prim = prim
                                };                            
                                _unitOfWork.DocsRepos.AddOrUpdateEntity(creatingActpp);
                            }

                            // The periodic-check term is recalculated for the client whenever the
                            // protocol was found, whether an act was created, rewritten or left
                            // unchanged.
                            List<mgo_kli> kliList = new List<mgo_kli> { kli };
                            empLicFacade.RecalcPeriodicCheckTerm(kliList);
                        }
                    }
                }
            }
        }
    }
}
