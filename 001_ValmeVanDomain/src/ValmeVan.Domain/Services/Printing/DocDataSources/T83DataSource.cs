/*
 * Builds the field dictionary for one print template from a document and the records reachable
 * from it. GetTempladeData loads the document by uid, then its organisation, and from that
 * organisation the latest qualifying address, the applicant, the newest related document and the
 * department. From the department it loads the department's address and one active worker. Each
 * lookup after the organisation is skipped when its parent is missing, and most keys then get a
 * capitalised placeholder word instead. Signer fields come from ProgramContext.CurrentUser, so the
 * output also depends on who is logged in.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T83DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every query through this context uses AsNoTracking, so the entities read here are not
        /// tracked for saving.
        /// </summary>
        private readonly BellatorContext _context;
        public T83DataSource(BellatorContext context)
        {
            _context = context;
        }

        #region Implementation of ITemplateDataSource

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            // Returned as is, with no keys set, when no document matches the uid.
            PrintDataWithTables result = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }
            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Newest document of tipdoc 23 under the same organisation, ordered by datedoc; it
            // only feeds the dateprov key.
            mgo_doc docOsn = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 23 && s.ParentUid == ul.UidUl);
            // Latest address by dateot among the organisation's addresses with tip 2 or 3 and
            // pr_status 1; null when none match.
            mgo_address ulV = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            mgo_kli kli = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            mgo_address bellatorV = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

            // All workers of the department are loaded first, and the tip and arc filter then runs
            // in memory. The first match in returned order wins, since nothing orders the list.
            mgo_workers bellatorWorker = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 & s.arc != true);


            result.CommonData["date"] = DateTime.Today.ToShortDateString();
            result.CommonData["naspunkt"] = bellatorV != null ? bellatorV.obl : "";



            // These capitalised values stay in the printout when pr_task is null or matches
            // neither case.
            string strAct = "ДЕЙСТВИЕ1";
            string strAct2 = "ДЕЙСТВИЕ2";
            string strPunkt = "ПУНКТ";

            if (doc.pr_task != null)
            {
                switch (doc.pr_task)
                {
                    // Both cases set taskpunkt to "65" and differ only in the two verb forms.
                    case (short)LicType.База:
                        {
                            strAct = "выдаче";
                            strAct2 = "Выдать";
                            strPunkt = "65";
                            break;
                        }
                    case 4:
                        {
                            strAct = "переоформлении";
                            strAct2 = "Переоформить";
                            strPunkt = "65";
                            break;
                        }
                }
            }

            result.CommonData["act1"] = strAct;
            result.CommonData["act2"] = strAct2;
            result.CommonData["taskpunkt"] = strPunkt;



            // A null datedoc becomes DateTime.MinValue rather than an empty field.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();

            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // Null parts concatenate as empty strings, so with no department this yields the
            // user's position followed by a trailing space.
            result.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            result.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["zfio"] = kli != null ? kli.GetFIO() : "ГРАЖДАНИН";
            result.CommonData["zadres"] = ulV != null ? ulV.addr_full + ", тел. " + ulV.telefon : "АДРЕС";
            result.CommonData["vhod1"] = doc.osn_nomdocstr;
            result.CommonData["vhod2"] = doc.GetOsnDocND();
            result.CommonData["dateprov"] = docOsn == null ? "ДАТА ПРОВЕРКИ" : docOsn.datedoc.GetValueOrDefault().ToShortDateString();
            // With no worker and no department this becomes a single space, while lrrzvan and
            // lrrfio become null.
            result.CommonData["lrrdolg"] = bellatorWorker?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrzvan"] = bellatorWorker?.zvan;
            result.CommonData["lrrfio"] = bellatorWorker?.GetIOFam();
            result.CommonData["LicNum"] = doc.GetDocSND();
            result.CommonData["rukfamio"] = kli!= null? kli.GetFamIO() : "ГРАЖДАНИН";
            return result;
        }
        #endregion
    }
}
