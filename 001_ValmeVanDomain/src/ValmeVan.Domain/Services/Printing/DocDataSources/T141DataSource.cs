/*
 * Builds the placeholder values for a print template from one document record. It loads the
 * document, its parent organisation, that organisation's newest active legal or actual address,
 * two related unit records and the newest related decision document. It then writes formatted
 * strings into the CommonData dictionary of a PrintDataWithTables. Most missing related records
 * fall back to placeholder text or empty strings. The current user's name and phone and today's
 * date are added last.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
	/// <summary>
	/// Reads through the injected context with no-tracking queries, so the loaded entities are not
	/// attached for change tracking.
	/// </summary>
	public class T141DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T141DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables when no document has the given id. Otherwise this
        /// method writes only CommonData keys.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var res = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return res;
            }
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Takes the address with the latest dateot among the organisation's active (pr_status
            // 1) legal or actual addresses.
            var adres = _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => (s.tip == (int)AdresTip.Yurid || s.tip == (int)AdresTip.Fact) && s.ParentUid == ul.UidUl && s.pr_status == 1);
            var uvdlicens = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            // Prefers the newest active (doc_status 1) decision document of the organisation. The
            // fallback below drops the status filter and takes the newest one of any status.
            var docl = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)TipDoc.Postan && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            if (docl == null)
            {
                docl = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)TipDoc.Postan && s.ParentUid == ul.UidUl);
            }
            var postan = docl;
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // With no unit, Take(0) yields an empty list, so molrl ends up null and the lrr*
            // fields below are written as empty strings.
            var workers = (uvd != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd) : _context.mgo_workers.AsNoTracking().Take(0)).ToList();
            var molrl = workers.FirstOrDefault(s => s.tip == (int)PositionUVDTip.MOLRR && s.arc != true);
            // This placeholder stays when no decision document exists or when its pr_task matches
            // no case.
            string act1 = "ДЕЙСТВИЕ1";
            if (postan != null)
            {
                switch (postan.pr_task)
                {
                    case (short)V141Task.Предоставление:
                        act1 = "предоставлении";
                        break;
                    case (short)V141Task.Продление:
                        act1 = "продлении";
                        break;
                    case (short)V141Task.Переоформление:
                        act1 = "переоформлении";
                        break;
                    case (short)V141Task.Performance:
                        act1 = "выдаче дубликата";
                        break;
                    default:
                        break;
                }
            }
            res.CommonData["act1"] = act1;
            res.CommonData["docdate"] = doc.datedoc.GetValueOrDefault().GetDateNoDayMonthWordsYear();
            res.CommonData["namefull"] = ul != null ? ul.namefull + " (ОГРИП " + ul.ogrn + " ИНН " + ul.inn +")": "ПРЕДПРИЯТИЕ";
            res.CommonData["uladres"] = adres != null ? adres.addr_full + ", тел. " + adres.telefon : "АДРЕС";
            var strb = new StringBuilder();
            if (uvdlicens != null)
            {
                res.CommonData["kom"] = "Необходимо внести сотрудников в список пользователей";
                // Active workers of the licensing unit, ordered by npp, become numbered lines
                // starting at 1. Each line holds rank, the GetFamIO name, post and unit name. An
                // empty list leaves "kom" as an empty string.
                var lm = _context.mgo_workers.AsNoTracking().OrderBy(o => o.npp).Where(s => s.tip == (int)PositionUVDTip.MOLRP && s.UidUvd == uvdlicens.UidUvd && s.arc != true).ToList();
                int num = 1;
                foreach (var k in lm)
                {
                    strb.AppendLine(num + ". " + k.zvan + " " + k.GetFamIO() + ", " + k.dolg + " " + uvdlicens.name_bellator);
                    num++;
                }
                res.CommonData["kom"] = strb.ToString();
            }
            else
            {
                res.CommonData["kom"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            }
            res.CommonData["ishod"] = doc.GetAnulDocND();

            // Counts days inclusively: dateot on the 1st and datedo on the 10th give 9 + 1 = 10. A
            // null date becomes default(DateTime).
            var days = (doc.datedo.GetValueOrDefault() - doc.dateot.GetValueOrDefault()).Days + 1;

            res.CommonData["days"] = days.ToString();
            var daysw = RusNumbers.RusSpelledOut(days, true);
            var add = "дней";
            // Picks the Russian noun form for the count: 1, 21 and 31 take "день"; 2–4 and 22–24
            // take "дня"; 5–20 and 25–30 take "дней". Any count outside 1–31 keeps the initial
            // "дней". For example, 22 produces the spelled-out number in parentheses followed by
            // "дня".
            switch (days)
            {
                case 1:
                case 21:
                case 31:
                    add = "день";
                    break;
                case 2:
                case 3:
                case 4:
                case 22:
                case 23:
                case 24:
                    add = "дня";
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                    add = "дней";
                    break;
                default:
                    break;
            }
            res.CommonData["daysprop"] = "(" + daysw + ") " + add;
            res.CommonData["dateot"] = doc.dateot.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();
            res.CommonData["datedo"] = doc.datedo.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();
            res.CommonData["namelrr"] = uvdlicens != null ? uvdlicens.name_bellator : "";
            res.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";
            res.CommonData["lrrdolg"] = molrl != null ? molrl.dolg_dp : "";
            res.CommonData["lrrzvan"] = molrl != null ? molrl.zvan : "";
            res.CommonData["lrrfio"] = molrl != null ? molrl.GetIOFam() : "";
            // ProgramContext.CurrentUser is dereferenced, so a user must be set when this runs.
            res.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            res.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            // ToShortDateString follows the current culture's short date pattern.
            res.CommonData["date"] = DateTime.Today.ToShortDateString();
            return res;
        }
    }
}
