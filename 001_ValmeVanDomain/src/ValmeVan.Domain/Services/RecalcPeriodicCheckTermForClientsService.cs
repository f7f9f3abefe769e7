/*
 * Recalculates check-term fields on each given client record for one branch `ul`. Every client
 * first has its check fields cleared. Then, depending on `ul.tiporg` and the client's `dolg`, it
 * is either saved as cleared or matched to its newest qualifying document. A document whose result
 * is `IpPrd` gives a term of one year after its date, and any other result gives 14 days. The
 * document with the later term supplies the client's category, dates, numbers and commission data,
 * and a notification check may update that document. Reads go through `_context`, and every client
 * is passed to `EmplRepos.AddOrUpdateEntityNoHistory`.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;
using DocStatus = ValmeVan.Domain.Models.Enums.DocStatus;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Сервис пересчёта сроков проверки клиентов
    /// </summary>
    public class RecalcPeriodicCheckTermForClientsService : IRecalcPeriodicCheckTermForClientsService
    {
        /// <summary>
        /// Used to read documents through `DocsRepos` and to hand changed clients and documents to
        /// the repositories.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used for lookup queries, most of them `AsNoTracking`.
        /// </summary>
        private BellatorContext _context;

        public RecalcPeriodicCheckTermForClientsService(BellatorContext context, IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            _context = context;
        }

        /// <summary>
        /// Пересчитать сроки проверки клиентов
        /// </summary>
        /// <param name="ul">Филиал</param>
        /// <param name="clients">Список клиентов</param>
        /// <param name="logAction">Лог</param>
        public void RecalcPeriodicCheckTermForClients(mgo_ul ul, List<mgo_kli> clients, Action<string> logAction = null)
        {
            // Cutoff date: only documents dated on or after it can set `kli.IsUvedomPp` to true in
            // the notification block.
            var date2022 = new DateTime(2022, 10, 20);

            // May be null, in which case the notification block below is skipped for every client.
            var ulUvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(w => w.UidUvd == ul.UidUvd);

            // In the Chop program the document query accepts any `ProgType`; otherwise it accepts
            // only `bellatorProg` or null.
            bool isChopProg = ProgramContext.ProgramType == ProgramTypes.Chop;
            short? bellatorProg = (short)ProgTypes.Bellator;

            // Loaded once and searched in memory for each client's commission name.
            var slovReg = _context.mgo_slovkodregion.ToList();

            // Distinct `tiporg` values other than `BranchRegist`. A branch whose `tiporg` is not
            // in this list gets cleared client fields and nothing more.
            List<short?> Org = new List<short?>();
            foreach (var s in _context.mgo_tiporg.AsNoTracking()
                .Where(w => w.tiporg != (int)BellatorMembers.BranchRegist)
                .Select(s => s.tiporg).Distinct())
                Org.Add(s);

            foreach (var kli in clients)
            {
                // For `BranchRegist`, `Rspn` and `BranchTsul2` branches the existing `kodkat` is
                // kept. The same three are excluded again where `kodkat` is copied from the
                // document.
                if ((int?)ul.tiporg != (int)BellatorMembers.BranchRegist && (int?)ul.tiporg != (int)BellatorMembers.Rspn && (int?)ul.tiporg != (int)BellatorMembers.BranchTsul2)
                    kli.kodkat = (short)KategorianPp.Undefined;

                // These fields are reset before any branch, so every early `continue` still saves
                // the client with cleared values.
                kli.KodkatPp = (short)KategorianPp.Undefined;
                kli.vidpp = (short)VipiskaPp.VidppOth;
                kli.datepp = null;
                kli.date_rsla = null;
                kli.vidpp_prot = 0;
                kli.TipDocPp = (short)TipDocPp.Undefined;
                kli.komissname = null;
                kli.KodRegionPp = null;
                kli.NomdocPp = null;
                kli.PrhandPp = null;
                kli.KeySo = null;
                kli.ProtCkDate = null;
                kli.ProtCkNum = null;
                kli.ProtCkUlName = null;
                kli.PpUlNameSovm = null;
                kli.IsUvedomPp = false;

                if (!Org.Contains(ul.tiporg))
                    _unitOfWork.EmplRepos.AddOrUpdateEntityNoHistory(kli);
                else
                {
                    // Clients with one of the four Chop `dolg` values are saved cleared and
                    // skipped, unless the branch is `Rspn` or `BranchTsul2`.
                    if ((int?)ul.tiporg != (int)BellatorMembers.Rspn && (int?)ul.tiporg != (int)BellatorMembers.BranchTsul2
                        && ((int?)kli.dolg == (int)TipDolgPp.Chop_501
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_502
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_501_Def
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_501_Vdpo))
                    {
                        _unitOfWork.EmplRepos.AddOrUpdateEntityNoHistory(kli);
                        continue;
                    }

                    // For an `Rspn` branch with those `dolg` values, the client is skipped only
                    // when the branch has fewer than 2 active clients and no active `ohrobj`. For
                    // example, 1 client and 0 objects skips the client, while 1 client and 1
                    // object goes on.
                    if ((int?)ul.tiporg == (int)BellatorMembers.Rspn
                        && ((int?)kli.dolg == (int)TipDolgPp.Chop_501
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_502
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_501_Def
                        || (int?)kli.dolg == (int)TipDolgPp.Chop_501_Vdpo))
                    {
                        int cntr = _context.mgo_kli.AsNoTracking().Count(w => w.UidUl == ul.UidUl
                        && w.pr_status == (short)StatusOutput.Active);

                        int cnto = _context.mgo_ohrobj.AsNoTracking().Count(w => w.UidUl == ul.UidUl
                        && w.pr_status == (short)StatusOutput.Active);

                        if (cntr < 2 && cnto == 0)
                        {
                            _unitOfWork.EmplRepos.AddOrUpdateEntityNoHistory(kli);
                            continue;
                        }
                    }

                    // Sets a default `kodkat` for the listed types; other types keep the value
                    // from the reset. A found document may overwrite it later.
                    switch (ul.tiporg)
                    {
                        case (int)BellatorMembers.Chop:
                        case (int)BellatorMembers.Oiv_25_Ore:
                        case (int)BellatorMembers.Oiv_130_Agkn:
                        case (int)BellatorMembers.Oiv_131_Agkn:
                        case (int)BellatorMembers.Oiv_132_Agkn:
                            kli.kodkat = (short)KategorianPp.KategLicenz;
                            break;

                        case (int)BellatorMembers.Oiv_120:
                        case (int)BellatorMembers.Oiv_34_Vgku:
                        case (int)BellatorMembers.Oiv_125:
                        case (int)BellatorMembers.Oiv_126:
                            kli.kodkat = (short)KategorianPp.KategZomzSro;
                            break;
                        case (int)BellatorMembers.Oiv_127_FkuIro:
                            kli.kodkat = (short)KategorianPp.KategLicenz;
                            break;
                        case (int)BellatorMembers.Oiv_128_FkuIro:
                            kli.kodkat = (short)KategorianPp.KategZomzSro;
                            break;
                    }

                    // Sorted newest `datedoc` first, with ties ordered by `pr_hand`, so
                    // `FirstOrDefault` below returns the newest document of each kind.
                    var vipiski = _unitOfWork.DocsRepos.Entities
                        .OrderByDescending(d => d.datedoc).ThenBy(r => r.pr_hand)
                        .Where(s => s.ParentUid == kli.UidKli
                        && (s.tipdoc == (int)TipDoc.VipiskaDlya_PPO
                        || s.tipdoc == (int)TipDoc.Spiski_doc_BELLATOR)
                        && (s.doc_status == (int)DocStatus.Active
                        || s.doc_status == (int)DocStatus.DocAdd)
                        && (isChopProg
                        || (int?)s.ProgType == (int?)bellatorProg
                        || s.ProgType == null)).ToList();

                    // Newest document whose result is `IpPrd`.
                    var vipiskaProgramma1 = vipiski.FirstOrDefault(s => s.result == (int)Progrez.IpPrd);

                    // Newest document with any other result.
                    var vipiskaProgramma2 = vipiski.FirstOrDefault(s => s.result != (int)Progrez.IpPrd);

                    mgo_doc vipiska1 = null;
                    DateTime? sr = null;
                    DateTime? sr1 = null;
                    DateTime? lastDate = null;

                    // When both exist, the later term wins and ties go to the `IpPrd` document.
                    // For example, an `IpPrd` document 11 months old gives `sr` one month ahead. A
                    // document from 5 days ago gives `sr1` 9 days ahead, so `vipiskaProgramma1` is
                    // chosen.
                    if (vipiskaProgramma1 != null && vipiskaProgramma2 != null)
                    {
                        sr = vipiskaProgramma1.datedoc.GetValueOrDefault().AddYears(1);
                        sr1 = vipiskaProgramma2.datedoc.GetValueOrDefault().AddDays(14);

                        lastDate = DateTime.Compare(sr.Value, sr1.Value) >= 0 ? sr : sr1;

                        if (lastDate == sr)
                            vipiska1 = vipiskaProgramma1;
                        else
                            vipiska1 = vipiskaProgramma2;
                    }
                    else if (vipiskaProgramma1 != null)
                    {
                        vipiska1 = vipiskaProgramma1;
                        lastDate = vipiskaProgramma1.datedoc.GetValueOrDefault().AddYears(1);
                    }
                    else if (vipiskaProgramma2 != null)
                    {
                        vipiska1 = vipiskaProgramma2;
                        lastDate = vipiskaProgramma2.datedoc.GetValueOrDefault().AddDays(14);
                    }

                    // With no document, `lastDate` is null and the comparison is false, so the
                    // else branch runs. A null `dateot` becomes `DateTime.MinValue`, which lets
                    // any found document pass.
                    if (vipiska1 != null && lastDate >= kli.dateot.GetValueOrDefault())
                    {
                        kli.KodkatPp = vipiska1.kodkat.GetValueOrDefault();
                        if ((int?)ul.tiporg != (int)BellatorMembers.BranchRegist && (int?)ul.tiporg != (int)BellatorMembers.Rspn && ul.tiporg != (int?)BellatorMembers.BranchTsul2)
                            kli.kodkat = vipiska1.kodkat.GetValueOrDefault();

                        kli.date_rsla = vipiska1.datedoc.GetValueOrDefault();
                        kli.vidpp_prot = vipiska1.vidpp.GetValueOrDefault();

                        kli.komissname = vipiska1.vidana;

                        if (!string.IsNullOrWhiteSpace(vipiska1.vidana))
                        {
                            // Case-insensitive match of the commission name. A matching dictionary
                            // entry replaces the document's `vidana_code`, and that replaced code
                            // is what `KodRegionPp` gets and what the notification check compares.
                            var reg = slovReg.FirstOrDefault(w => w.CommissionPp.ToLower() == vipiska1.vidana.ToLower());
                            if (reg != null && reg.kodregion != vipiska1.vidana_code)
                                vipiska1.vidana_code = reg.kodregion;
                        }

                        kli.KodRegionPp = vipiska1.vidana_code;
                        kli.TipDocPp = vipiska1.tipdoc.GetValueOrDefault();
                        kli.NomdocPp = vipiska1.nomdocstr;
                        kli.PrhandPp = vipiska1.pr_hand;
                        kli.KeySo = vipiska1.keyso;
                        kli.ProtCkDate = vipiska1.osn_datedoc.GetValueOrDefault();
                        kli.ProtCkNum = vipiska1.osn_nomdocstr;
                        kli.ProtCkUlName = vipiska1.osn_vidana;
                        kli.PpUlNameSovm = vipiska1.anul_vidana;

                        #region Уведомление

                        // Runs only when the document's region code differs from the branch's
                        // `ulUvd.region` and `StatusPp` is not "2".
                        if (ulUvd != null && vipiska1.vidana_code != ulUvd.region && vipiska1.StatusPp != "2")
                        {
                            var today = DateTime.Today;
                            var dtAkt = vipiska1.datedoc.GetValueOrDefault();
                            // The window starts one year before the document date if that date is
                            // within the last year; otherwise it starts one year before today. In
                            // that second case the start is after `dtAkt`, so the window is empty
                            // and no notification is found.
                            var dtMin = dtAkt > today.AddYears(-1) ? dtAkt.AddYears(-1) : today.AddYears(-1);

                            // Active notification documents of the client's branch for the same
                            // region code, dated inside the window and strictly before the
                            // document date.
                            var qdoc = _context.mgo_doc.AsNoTracking()
                                .Where(w => w.ParentUid == kli.UidUl
                                    && w.tipdoc == (int)TipDoc.UvedomleniePpo
                                    && w.vidana_code == vipiska1.vidana_code
                                    && w.doc_status == (int)DocStatus.Active
                                    && w.datedoc >= dtMin && w.datedoc < dtAkt);

                            var qdk = _context.mgo_dk.AsNoTracking()
                                .Where(w => w.UidKli == kli.UidKli);

                            // A notification counts only if an `mgo_dk` row links its `uidoc` to
                            // this client.
                            var esst = qdoc.Join(qdk, doc => (Guid?)doc.uidoc, dk => dk.uidoc, (doc, dk) => new { doc, dk });

                            vipiska1.IsUvedomPp = esst.Any();

                            // Set to "1" whatever the result, so the condition above is checked
                            // again on the next run.
                            vipiska1.StatusPp = "1";
                            // The client is flagged only when no linked notification exists and
                            // the document is dated on or after `date2022`.
                            kli.IsUvedomPp = !vipiska1.IsUvedomPp && vipiska1.datedoc >= date2022;

                            _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(vipiska1);
                        }

                        #endregion Уведомление

                        // A non-`IpPrd` document gives a term of 14 days. `vidpp` becomes
                        // `VidppOth_T` for the five listed values and otherwise stays `VidppOth`
                        // from the reset. An `IpPrd` document gives `Vidpp2` and a term of one
                        // year.
                        if (vipiska1.result != (int)Progrez.IpPrd)
                        {
                            switch (vipiska1.vidpp)
                            {
                                case (int)Vidpp.Vidpp1:
                                case (int)Vidpp.Vidpp2:
                                case (int)Vidpp.Vidpp4:
                                case (int)Vidpp.Vidpp5:
                                case (int)Vidpp.Vidpp6:
                                    kli.vidpp = (short)VipiskaPp.VidppOth_T;
                                    break;
                            }

                            kli.datepp = vipiska1.datedoc.GetValueOrDefault().AddDays(14);
                        }
                        else
                        {
                            kli.vidpp = (short)VipiskaPp.Vidpp2;
                            kli.datepp = vipiska1.datedoc.GetValueOrDefault().AddYears(1);
                        }

                        // Here `datepp` equals `lastDate`, which already passed the check above,
                        // so this runs only when the two dates are equal. The term is then moved
                        // to one month after `dateot`.
                        if (kli.datepp.GetValueOrDefault() <= kli.dateot.GetValueOrDefault())
                        {
                            if ((int?)ul.tiporg == (int)BellatorMembers.Rspn)
                                kli.vidpp = (short)VipiskaPp.Vidpp1;
                            else
                                kli.vidpp = (short)VipiskaPp.Vidpp1;

                            kli.datepp = kli.dateot.GetValueOrDefault().AddMonths(1);
                        }
                    }
                    else
                    {
                        // No qualifying document: the term is one month after `dateot`, for
                        // example 10 days after a `dateot` of 20 days ago.
                        if ((int?)ul.tiporg == (int)BellatorMembers.Rspn)
                            kli.vidpp = (short)VipiskaPp.Vidpp1;
                        else
                            kli.vidpp = (short)VipiskaPp.Vidpp1;

                        kli.datepp = kli.dateot.GetValueOrDefault().AddMonths(1);
                    }

                    // Reached by every client of a listed type that was not skipped earlier,
                    // whether or not a document was found.
                    _unitOfWork.EmplRepos.AddOrUpdateEntityNoHistory(kli);
                }
            }
        }
    }
}
