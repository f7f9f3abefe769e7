/*
 * Recomputes the cached flags and fields on each client record of one organisation from that
 * client's address and document records, and retires documents that have run out along the way.
 * For each client who is not dismissed, it loads the addresses, the documents and the Dk rows
 * once, then filters those lists in memory. Expired documents are first given the
 * removed-from-register status, and only then are the same in-memory objects searched, so a
 * document retired earlier in the loop no longer counts in a later search. The results set the
 * employment status from the newest hire and dismissal documents, and move the client to Дополнить
 * when the required flags are all set. Each changed document and each processed client is passed
 * to the unit of work through AddOrUpdateEntityNoHistory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Static;
using TipOrg = ValmeVan.Domain.Models.Static.TipOrg;
using PrStatus = ValmeVan.Domain.Models.Static.PrStatus;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services
{
    public class RecalcWithGunFlagForClientsService : IRecalcWithGunFlagForClientsService
    {
        /// <summary>
        /// Supplies every repository this service reads and writes; all staged changes go through
        /// it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public RecalcWithGunFlagForClientsService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public void RecalcWithGunFlagForClients(mgo_ul ul, List<mgo_kli> clients)
        {
            // Outside the Chop program, address and document rows tagged with the Chop program
            // type are filtered out of every query below; inside it, nothing is filtered by
            // program type.
            var isChopProg = ProgramContext.ProgramType == ProgramTypes.Chop;
            // Held as short? so that it compares directly with the nullable ProgType column in the
            // query predicates.
            short? chopProg = (short)ProgramTypes.Chop;

            // Работаем с датами по дням (без времени)
            var tekDate = DateTime.Today;

            // Every client is handled on its own, and nothing carries over between iterations
            // except tekDate and the program flags.
            foreach (var kli in clients)
            {
                // Не обрабатываем уволенных
                if (kli.pr_status == (short)StatusWorkEnum.Уволен) continue;

                // Loaded once per client; both address flags below are then found in memory from
                // this list.
                var listAdr = _unitOfWork.AddrRepos.Entities
                    .Where(s => s.ParentUid == kli.UidKli &&
                                (isChopProg || s.ProgType != chopProg))
                    .ToList();


                #region Регистрация / Проживание

                // Регистрация
                mgo_address adr = listAdr.FirstOrDefault(s => s.tip == (short)TypeAdrEnum.ДляРегистрации && s.pr_status == (short)PrStatus.Действ);
                // True only when at least one registration address has the active status; a
                // missing or inactive address clears the flag.
                kli.pr_areg = adr != null;


                // Проживание
                adr = listAdr.FirstOrDefault(s => s.tip == (short)TypeAdrEnum.Проживание && s.pr_status == (short)PrStatus.Действ);
                kli.pr_arojd = adr != null;

                #endregion Регистрация / Проживание

                #region Оружие

                // Получим списки документов
                var listDocs = _unitOfWork.DocsRepos.Entities
                    .Where(d => (d.ParentUid == kli.UidKli || d.ParentUid == kli.UidUl && (d.tipdoc == (short)Docs.Letter082 || d.tipdoc == (short)Docs.Letter082Chop || d.tipdoc == (short)Docs.Letter122 || d.tipdoc == (short)Docs.Letter122Chop || d.tipdoc == (short)Docs.LetterOsvid)) &&
                                (isChopProg || d.ProgType != chopProg))
                    .OrderByDescending(d => d.datedoc)
                    .ToList();


                // Dk rows for this client, used below only through joins on uidoc with the
                // document list.
                var listDk = _unitOfWork.DkRepos.Entities
                    .Where(s => s.UidKli == kli.UidKli)
                    .ToList();

                // listDocs holds the client's own documents plus the organisation's 082, 122 and
                // Osvid letters, ordered by datedoc with the newest first, so each FirstOrDefault
                // on it below returns the latest match.
                List<mgo_doc> listEtapOruj = listDocs
                    .Where(s => s.tipdoc == (short)Docs.EtapVipOruj && s.doc_status == (short)StatusDoc.Действ)
                    .ToList();

                // Reset first, so the flag stays true only when some active stage document is
                // still in date after the loop.
                kli.pr_oruzh = false;


                foreach (var d in listEtapOruj)
                {
                    // A null datedo reads as DateTime.MinValue, so such a document counts as
                    // expired; a datedo equal to today still counts as valid.
                    if (d.datedo.GetValueOrDefault() < tekDate)
                    {
                        d.doc_status = (short)StatusDoc.СнятСУчета;
                        d.dt_status = tekDate;
                        // The object changed here is the same one held in listDocs, so the later
                        // searches see its new status.
                        _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                    }
                    else
                    {
                        kli.pr_oruzh = true;
                    }
                }

                // СНЯТИЕ 
                List<mgo_doc> listSnatie = listDocs.Where(s =>
                    s.tipdoc == (short)Docs.Udlo && (s.doc_status == (short)StatusDoc.Действ || s.doc_status == (short)StatusDoc.Проект)).ToList();
                // Retires УДЛО documents that are active or in project status once their end date
                // is before today, so the search for a valid УДЛО below cannot pick them.
                foreach (var d in listSnatie)
                {
                    if (d.datedo.GetValueOrDefault() < tekDate)
                    {
                        d.doc_status = (short)StatusDoc.СнятСУчета;
                        d.dt_status = tekDate;
                        _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                    }
                }


                #endregion Оружие

                #region УДЛО

                // All УДЛО fields are cleared before the search, so a client without a valid УДЛО
                // keeps no values from an earlier run.
                kli.pr_udlo = false;
                kli.pr_udlo_task = 0;
                kli.UdloSeria = null;
                kli.UdloNumber = null;
                kli.UdloDate = null;
                kli.UdloDateFirst = null;
                kli.UdloDateSrok = null;

                // поиск действующего УДЛО
                mgo_doc docUdlo = listDocs.FirstOrDefault(s =>
                    s.tipdoc == (short)Docs.Udlo && s.doc_status == (short)StatusDoc.Действ &&
                    s.datedo >= tekDate);

                // Only an active УДЛО whose datedo is today or later is found; a null datedo fails
                // that comparison, so it is never selected.
                if (docUdlo != null)
                {
                    // установили
                    kli.pr_udlo = true;
                    kli.pr_udlo_task = docUdlo.pr_task;
                    kli.UdloSeria = docUdlo.seria;
                    kli.UdloNumber = docUdlo.nomdocstr;
                    kli.UdloDate = docUdlo.datedoc;
                    kli.UdloDateFirst = docUdlo.dateot;
                    kli.UdloDateSrok = docUdlo.datedo;
                }

                // The variable is reused for the newest Svid document that is either active or
                // already removed from register.
                docUdlo = listDocs.FirstOrDefault(s =>
                    s.tipdoc == (short)Docs.Svid &&
                    (s.doc_status == (short)StatusDoc.Действ || s.doc_status == (short)StatusDoc.СнятСУчета));

                // Only the newest Svid is checked; if its kodkat is not 51, 52 or 53, pr_svid
                // becomes false even when an older Svid has one of those codes.
                if (docUdlo != null && (docUdlo.kodkat == 51 || docUdlo.kodkat == 52 || docUdlo.kodkat == 53))
                {
                    // установили
                    kli.pr_svid = true;
                    // kodkat on the client is copied or zeroed only for the Госсектор, НЕкоммерц
                    // and Чоп organisation types; for other types it is left as it is.
                    if ((ul.tiporg == TipOrg.Госсектор) || (ul.tiporg == TipOrg.НЕкоммерц) || (ul.tiporg == TipOrg.Чоп))
                    {
                        kli.kodkat = docUdlo.kodkat;
                    }
                }
                else
                {
                    kli.pr_svid = false;
                    if ((ul.tiporg == TipOrg.Госсектор) || (ul.tiporg == TipOrg.НЕкоммерц) || (ul.tiporg == TipOrg.Чоп))
                    {
                        kli.kodkat = 0;
                    }
                }
                #endregion УДЛО

                #region Паспорт

                // ПАСПОРТА
                List<mgo_doc> listPasp = listDocs.Where(s =>
                    s.tipdoc == (short)Docs.PaspOsnoy).ToList();

                // A missing birthday reads as DateTime.MinValue, which puts every threshold below
                // far in the past.
                var birthday = kli.birthday.GetValueOrDefault();
                // Two windows follow, at ages 20 and 45, each with a three-month grace period
                // after the birthday.
                var kliDateDiap1 = birthday.AddYears(20);
                var kliDateDiap2 = birthday.AddYears(20).AddMonths(3);

                var kliDateDiap3 = birthday.AddYears(45);
                var kliDateDiap4 = birthday.AddYears(45).AddMonths(3);

                foreach (var d in listPasp)
                {
                    if (d.doc_status == (short)StatusDoc.Действ)
                    {
                        // A passport is retired when the grace period after age 20 has passed and
                        // it was issued before the 20th birthday, or the same holds for age 45;
                        // for example, a passport issued at 19 stays active until three months
                        // after the 20th birthday.
                        if (tekDate > kliDateDiap2 && d.datedoc.GetValueOrDefault() < kliDateDiap1 ||
                            tekDate > kliDateDiap4 && d.datedoc.GetValueOrDefault() < kliDateDiap3)
                        {
                            d.doc_status = (short)StatusDoc.СнятСУчета;
                            d.dt_status = tekDate;
                            _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                        }
                    }
                }


                // паспорт
                kli.pr_pasp = false;
                // The passport fields are cleared first, so they end up filled only from an active
                // passport found below.
                kli.PaspSeria = null;
                kli.PaspNumber = null;
                kli.PaspDate = null;
                kli.PaspCode = null;

                // поиск
                docUdlo = _unitOfWork.DocsRepos.Entities.FirstOrDefault(s =>
                    s.ParentUid == kli.UidKli && s.tipdoc == (short)Docs.PaspOsnoy &&
                    s.doc_status == (short)StatusDoc.Действ);

                // This lookup reads the repository directly rather than listDocs, so no
                // newest-first order is applied when several active passports exist.
                if (docUdlo != null)
                {
                    // установили
                    kli.pr_pasp = true;
                    kli.PaspSeria = docUdlo.seria;
                    kli.PaspNumber = docUdlo.nomdocstr;
                    kli.PaspDate = docUdlo.datedoc;
                    kli.PaspCode = docUdlo.vidana_code;
                }

                #endregion Паспорт

                #region Дипломы


                // поиск
                kli.pr_diplom = listDocs.Any(s =>
                    s.tipdoc == (short)Docs.DiplomCh && s.doc_status == (short)StatusDoc.Действ);

                #endregion Дипломы

                #region ЛКО

                // поиск
                kli.pr_lko = listDocs.Any(s =>
                    s.tipdoc == (short)Docs.LkoCh && s.doc_status == (short)StatusDoc.Действ);


                #endregion ЛКО

                #region Приглашение на прием 082

                // The 082 letters, whether the client's own or the organisation's, count only when
                // a Dk row of this client links to them by uidoc and has the same datepp as the
                // client.
                var prigl = listDocs
                    .Join(listDk, d => (Guid?)d.uidoc, dk => dk.uidoc, (d, dk) => new { d, dk })
                    .Where(a => (a.d.tipdoc == (short)Docs.Letter082 || a.d.tipdoc == (short)Docs.Letter082Chop) && a.dk.UidKli == kli.UidKli && a.dk.datepp == kli.datepp)
                    .Select(a => a.dk).FirstOrDefault();

                kli.pr_prigl = prigl != null;

                #endregion Приглашение на прием 082

                #region Предписание прошел 122

                var predpisanie = listDocs
                    .Join(listDk, d => (Guid?)d.uidoc, dk => dk.uidoc, (d, dk) => new { d, dk })
                    .Where(a => (a.d.tipdoc == (short)Docs.Letter122 || a.d.tipdoc == (short)Docs.Letter122Chop || a.d.tipdoc == (short)Docs.LetterOsvid) && a.dk.UidKli == kli.UidKli && a.dk.datepp == kli.datepp)
                    .Select(a => a.dk).FirstOrDefault();

                // Built the same way as the 082 check, but over the 122, 122 Chop and Osvid
                // letters.
                kli.pr_predpisanie = predpisanie != null;


                #endregion Предписание прошел 122

                #region Справки


                // 086

                // СНЯТИЕ 086, если срок прошел
                List<mgo_doc> listSnatie086 = listDocs.Where(s =>
                    s.tipdoc == (short)Docs.Spravka086u && (s.doc_status == (short)StatusDoc.Действ || s.doc_status == (short)StatusDoc.СнятСУчета)).ToList();
                foreach (var d in listSnatie086)
                {
                    // The expiry depends on MedForma: STANDART lasts five years and ALL one year
                    // from datedoc; _701 lasts through the year after issue, so one issued in year
                    // Y is retired once the current year is Y+2.
                    if (d.doc_status == (short)StatusDoc.Действ &&
                        (d.MedForma == (short)MedForma.STANDART && d.datedoc.GetValueOrDefault().AddYears(5) < tekDate ||
                         d.MedForma == (short)MedForma.ALL && d.datedoc.GetValueOrDefault().AddYears(1) < tekDate ||
                         d.MedForma == (short)MedForma._701 && d.datedoc.GetValueOrDefault().Year + 1 < tekDate.Year))
                    {
                        d.doc_status = (short)StatusDoc.СнятСУчета;
                        d.dt_status = tekDate;
                        _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                    }
                }


                // All medical flags and dates are cleared first, so each is set again only when a
                // matching certificate is found below.
                kli.pr_med = false;
                kli.pr_med3 = false;
                kli.pr_med2_chou = false;
                kli.MedDate2 = null;
                kli.MedDate3 = null;
                kli.MedDate2Chou = null;
                kli.MedDateSrok = null;
                kli.MedDateSrok3 = null;
                kli.MedDateSrok2Chou = null;


                // поиск действующей 086
                var docMed086 = listDocs.Where(s =>
                        s.tipdoc == (short)Docs.Spravka086u && (s.doc_status == (short)StatusDoc.Действ || s.doc_status == (short)StatusDoc.СнятСУчета) &&
                        s.datedoc.GetValueOrDefault().AddYears(5) >= tekDate && s.MedForma == (short)MedForma.STANDART)
                    .FirstOrDefault();

                // The STANDART search also accepts certificates already removed from register, as
                // long as they are within five years of datedoc.
                if (docMed086 != null)
                {
                    // установили
                    kli.pr_med = true;
                    // A null datedoc turns into MinValue plus five years in the filter, which
                    // fails against today, so a found document always has a datedoc and Value
                    // cannot throw here.
                    kli.MedDate2 = docMed086.datedoc.Value;
                    kli.MedDateSrok = docMed086.datedoc.GetValueOrDefault().AddYears(5);
                }

                // поиск действующей 086_3
                var docMed086_3 = listDocs.Where(s =>
                        s.tipdoc == (short)Docs.Spravka086u && s.doc_status == (short)StatusDoc.Действ &&
                        s.datedoc.GetValueOrDefault().AddYears(1) >= tekDate && s.MedForma == (short)MedForma.ALL)
                    .FirstOrDefault();

                // The ALL form counts only while active and within one year of datedoc.
                if (docMed086_3 != null)
                {
                    // установили
                    kli.pr_med3 = true;
                    kli.MedDate3 = docMed086_3.datedoc.Value;
                    kli.MedDateSrok3 = docMed086_3.datedoc.GetValueOrDefault().AddYears(1);
                }

                // поиск действующей 701
                var docMed701 = listDocs.Where(s =>
                        s.tipdoc == (short)Docs.Spravka086u && s.doc_status == (short)StatusDoc.Действ &&
                        s.datedoc.GetValueOrDefault().Year + 1 >= tekDate.Year && s.MedForma == (short)MedForma._701)
                    .FirstOrDefault();

                if (docMed701 != null)
                {
                    // установили
                    kli.pr_med2_chou = true;
                    kli.MedDate2Chou = docMed701.datedoc.Value;
                    // The valid-until date for the 701 form is December 31 of the year after its
                    // datedoc, which matches the year-based expiry rule above.
                    kli.MedDateSrok2Chou = new DateTime(docMed701.datedoc.GetValueOrDefault().Year + 1, 12, 31);
                }

                #endregion Справки

                #region Трудоустроен

                // поиск приема и увольнения
                var docParf = listDocs.FirstOrDefault(s => s.tipdoc == (short)Docs.Priem && s.doc_status == (short)StatusDoc.Действ);

                // Newest active dismissal document, paired with the newest active hire document
                // found on the line above.
                var datePlus = listDocs.FirstOrDefault(s => s.tipdoc == (short)Docs.Uvolnenie && s.doc_status == (short)StatusDoc.Действ);

                DateTime? dtParfum = null;

                // When both exist, the later of the two decides; a hire dated on the same day as
                // the dismissal counts as employed.
                if (docParf != null && datePlus != null)
                {
                    dtParfum = docParf.datedoc.GetValueOrDefault();
                    var parf = datePlus.datedoc.GetValueOrDefault();

                    if (dtParfum >= parf)
                    {
                        kli.dateot = docParf.datedoc;
                        kli.dateot_doc = docParf.nomdocstr;

                        kli.datedo = null;
                        kli.datedo_doc = null;
                        kli.stop_cd = null;

                        // Only the биВБазе status is turned back into Работает; any other status
                        // is kept as it is.
                        if (kli.pr_status == (short)StatusWorkEnum.биВБазе)
                            kli.pr_status = (short)StatusWorkEnum.Работает;

                        // The status stamp is set even when the status itself did not change.
                        kli.DateStatus = DateTime.Now;
                        // If the current user cannot be read, the status login is stored as null
                        // and the recalculation goes on.
                        try
                        {
                            kli.LoginStatus = ProgramContext.CurrentUser?.login;
                        }
                        catch (Exception)
                        {
                            kli.LoginStatus = null;
                        }
                    }
                    else if (kli.pr_status != (short)StatusWorkEnum.биВБазе)
                    {
                        // The dismissal is applied only when the client is not already биВБазе, so
                        // the stored dismissal data and the status stamp are not rewritten on
                        // every run.
                        kli.datedo = datePlus.datedoc;
                        kli.datedo_doc = datePlus.nomdocstr;

                        kli.pr_status = (short)StatusWorkEnum.биВБазе;
                        kli.DateStatus = DateTime.Now;
                        try
                        {
                            kli.LoginStatus = ProgramContext.CurrentUser?.login;
                        }
                        catch (Exception)
                        {
                            kli.LoginStatus = null;
                        }
                    }
                }
                else
                {
                    // With only one of the two documents present, each is applied on its own; with
                    // neither, the employment fields stay untouched.
                    if (docParf != null)
                    {
                        kli.dateot = docParf.datedoc;
                        kli.dateot_doc = docParf.nomdocstr;

                        kli.datedo = null;
                        kli.datedo_doc = null;
                        kli.stop_cd = null;

                        if (kli.pr_status == (short)StatusWorkEnum.биВБазе)
                            kli.pr_status = (short)StatusWorkEnum.Работает;

                        kli.DateStatus = DateTime.Now;
                        try
                        {
                            kli.LoginStatus = ProgramContext.CurrentUser?.login;
                        }
                        catch (Exception)
                        {
                            kli.LoginStatus = null;
                        }
                    }

                    if (datePlus != null)
                    {
                        if (kli.pr_status != (short)StatusWorkEnum.биВБазе)
                        {

                            kli.datedo = datePlus.datedoc;
                            kli.datedo_doc = datePlus.nomdocstr;

                            kli.pr_status = (short)StatusWorkEnum.биВБазе;
                            kli.DateStatus = DateTime.Now;
                            try
                            {
                                kli.LoginStatus = ProgramContext.CurrentUser?.login;
                            }
                            catch (Exception)
                            {
                                kli.LoginStatus = null;
                            }
                        }
                    }
                }


                // снимаем с учета документы со сроком больше года

                foreach (var d in listDocs.Where(s =>
                    (s.tipdoc == (short)Docs.Parfum || s.tipdoc == (short)Docs.ParfumSmall) && s.doc_status == (short)StatusDoc.Действ).ToList())
                {
                    // Counts whole days from datedoc; a document 366 days old is retired, and one
                    // exactly 365 days old stays active.
                    if ((tekDate - d.datedoc.GetValueOrDefault()).Days > 365)
                    {
                        d.doc_status = (short)StatusDoc.СнятСУчета;
                        d.dt_status = tekDate;
                        _unitOfWork.DocsRepos.AddOrUpdateEntityNoHistory(d);
                    }
                }

                #endregion Трудоустроен

                #region dolg

                // A working client moves to Дополнить when all the required flags are true;
                // Перевозка organisations never make this move.
                if (kli.pr_status == (short)StatusWorkEnum.Работает)
                {
                    if (ul.tiporg == TipOrg.Госсектор || ul.tiporg == TipOrg.НЕкоммерц || ul.tiporg == TipOrg.Чоп)
                    {
                        // Every flag read with Value was assigned earlier in this iteration, so
                        // none of them is null here.
                        if (kli.pr_areg.Value &&
                            kli.pr_arojd.Value &&
                            kli.pr_pasp.Value &&
                            kli.pr_diplom.Value &&
                            kli.pr_udlo.Value &&
                            kli.pr_svid.Value)
                        {
                            kli.pr_status = (short)StatusWorkEnum.Дополнить;
                        }
                    }
                    else if ((ul.tiporg != TipOrg.Перевозка))
                    {
                        // Organisation types other than the three listed above need only
                        // registration, residence and passport.
                        if (kli.pr_areg.Value && kli.pr_arojd.Value && kli.pr_pasp.Value)
                        {
                            kli.pr_status = (short)StatusWorkEnum.Дополнить;
                        }
                    }
                }

                // Also applies to clients who already had the Дополнить status before this run.
                if (kli.pr_status == (short)StatusWorkEnum.Дополнить)
                {
                    kli.datedo = null;
                    kli.datedo_doc = null;
                    kli.stop_cd = null;
                }


                // по условиям оплаты
                // 1 - УВОЛЕН
                // 2 - КОНТР
                // 3 - КОНТР
                // 4 - КОНТР
                // 7 - кредит
                // 8 - код 1
                // 9 - код 2
                // иначе долг устанавливаем после начислений

                if (kli.dolg == (short)TypeDebt.Кредит ||
                    kli.dolg == (short)TypeDebt.Code1 ||
                    kli.dolg == (short)TypeDebt.Code2)
                {
                    // Only Кредит, Code1 and Code2 are folded into Контр here; every other debt
                    // value is left for the accrual step.
                    kli.dolg = (short)TypeDebt.Контр;
                }

                #endregion dolg

                // Stages the recalculated client record, whether or not any field actually
                // changed.
                _unitOfWork.EmplRepos.AddOrUpdateEntityNoHistory(kli);
            }
        }
    }
}
