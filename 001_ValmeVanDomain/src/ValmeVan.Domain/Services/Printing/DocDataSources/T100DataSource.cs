/*
 * Builds the field set for a print template from one document record. It loads the document by
 * uidoc, then follows its parent legal entity to that entity's address, its licensing and regular
 * units, its newest tipdoc 8 document, its kxo record and the unit staff. Each result is written
 * as formatted text into data.CommonData under fixed keys. Every lookup is read-only
 * (AsNoTracking), and a missing link in the chain yields placeholder or empty text rather than
 * stopping the build. UslugiNameWithNumber turns the service flags of the chosen tipdoc 8 document
 * into numbered lines taken from dictionary 7050.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T100DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Shared by GetTempladeData and UslugiNameWithNumber; every query through it uses
        /// AsNoTracking, so loaded rows are not tracked for saving.
        /// </summary>
        readonly BellatorContext _context;

        public T100DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var mgo_doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // With no matching document the result is returned empty, and none of the keys below
            // are set.
            if (mgo_doc == null) return data;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == mgo_doc.ParentUid);

            // Newest active (pr_status 1) address of the entity with tip 1 or 3, chosen by latest
            // dateot.
            var mgo_address = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip ==3)  && s.ParentUid == ul.UidUl && s.pr_status == 1);
            var uvdlicens = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);

            // Prefers the newest tipdoc 8 document with doc_status 1; the block below falls back
            // to the newest tipdoc 8 document of any status.
            var dh = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            if (dh == null)
            {
                dh = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
            }
            var ems = dh;

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            var allworkers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();

            // arc != true keeps workers whose arc is false or null; the first tip 19 worker
            // supplies the lrrdolg, lrrzvan and lrrfio fields.
            var bellator = allworkers.FirstOrDefault(s => s.tip == 19 && s.arc != true);

            mgo_address adrkxo = null;
            // Only an active kxo record is used; its newest active address fills kxoadres,
            // otherwise the text "нет" is used.
            var kxo = ul == null ? null : _context.mgo_kxo.AsNoTracking().FirstOrDefault(w => w.UidUl == ul.UidUl && w.pr_status == 1);
            if (kxo != null)
            {
                adrkxo = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(w => w.ParentUid == kxo.UidKxo && w.pr_status == 1);
            }

            // This placeholder stays when ems is null or when pr_task is not 2, 3, 4 or 8.
            var act1 = "ДЕЙСТВИЕ1";
            if (ems != null)
            {
                switch (ems.pr_task)
                {
                    case 2:
                        act1 = "предоставлении";
                        break;
                    case 3:
                        act1 = "продлении";
                        break;
                    case 4:
                        act1 = "переоформлении";
                        break;
                    case 8:
                        act1 = "выдаче дубликата";
                        break;

                }
            }
            data.CommonData["act1"] = act1;
            // A null datedoc is formatted as DateTime.MinValue.
            data.CommonData["docdate"] = mgo_doc.datedoc.GetValueOrDefault().GetDateNoDayMonthWordsYear();
            data.CommonData["namefull"] = ul != null ? ul.namefull + " (ОГРН: " + ul.ogrn + ", ИНН: " + ul.inn + ")" : "ПРЕДПРИЯТИЕ";
            data.CommonData["uladres"] = mgo_address != null ?mgo_address.addr_full + ", тел. " + mgo_address.telefon : "АДРЕС ПРЕДПРИЯТИЯ";
            data.CommonData["kxoadres"] = adrkxo != null ? adrkxo.addr_full : "нет";
            var kom = new StringBuilder();
            if (uvdlicens != null)
            {
                
                data.CommonData["kom"] = "Необходимо внести сотрудников в список пользователей";
                // Non-archived tip 18 workers of the licensing unit, ordered by npp and numbered
                // from 1, one per line, each followed by the unit's name_bellator; with no such
                // workers kom ends up as an empty string.
                var users = _context.mgo_workers.AsNoTracking().OrderBy(o => o.npp).Where(s => s.tip == 18 && s.UidUvd == uvdlicens.UidUvd && s.arc != true).ToList();
                var npp = 1;
                foreach (var user in users)
                {
                    kom.AppendLine(npp + ". " + user.zvan + " " + user.GetFamIO() + ", " + user.dolg + " " + uvdlicens.name_bellator);
                    npp++;
                }

                data.CommonData["kom"] = kom.ToString();
            }
            else
            {
                data.CommonData["kom"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            }
            
            data.CommonData["ishod"] = mgo_doc.GetAnulDocND();
            
            // Inclusive day count: dateot on the 1st and datedo on the 10th give 9 + 1 = 10. Null
            // dates count as DateTime.MinValue.
            var days = (mgo_doc.datedo.GetValueOrDefault() - mgo_doc.dateot.GetValueOrDefault()).Days + 1;
            data.CommonData["days"] = days.ToString();
            var daysWstr = RusNumbers.RusSpelledOut(days, true);
            var units = "дней";
            // Picks the Russian noun form for 1 to 31 days, for example 21 gives "день" and 23
            // gives "дня". Any value outside the listed cases, such as 0 or 45, keeps the initial
            // "дней".
            switch (days)
            {
                case 1:
                case 21:
                case 31:
                    units = "день";
                    break;
                case 2:
                case 3:
                case 4:
                case 22:
                case 23:
                case 24:
                    units = "дня";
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
                    units = "дней";
                    break;
            }
            data.CommonData["daysprop"] = "(" + daysWstr + ") " + units;
            data.CommonData["dateot"] = mgo_doc.dateot.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();
            data.CommonData["datedo"] = mgo_doc.datedo.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();
            var sb = new StringBuilder();
            // Each set service flag of ems, checked from 1 to 7 in order, appends its numbered
            // name. A line break is added only when sb already holds text, so the list never
            // starts with a blank line.
            if (ems != null && (ems.chodservice1 == true))
            {
                sb.Append(UslugiNameWithNumber(1));
            }
            if (ems != null && (ems.chodservice2 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(2));
            }
            if (ems != null && (ems.chodservice3 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(3));
            }
            if (ems != null && (ems.chodservice4 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(4));
            }
            if (ems != null && (ems.chodservice5 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(5));
            }
            if (ems != null && (ems.chodservice6 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(6));
            }
            if (ems != null && (ems.chodservice7 == true))
            {
                if (!string.IsNullOrEmpty(sb.ToString())) sb.AppendLine();
                sb.Append(UslugiNameWithNumber(7));
            }
            


            data.CommonData["uslugi"] = sb.ToString();

            // Licensing unit name and e-mail, then the regular unit name; each is empty when its
            // unit was not found.
            data.CommonData["namelrr"] = uvdlicens != null ? uvdlicens.name_bellator : "";
            data.CommonData["email_uvd"] = uvdlicens != null ? uvdlicens.email_uvd : "";
            data.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";

            data.CommonData["lrrdolg"] = bellator != null ? bellator.dolg_dp : "";
            data.CommonData["lrrzvan"] = bellator != null ? bellator.zvan : "";
            data.CommonData["lrrfio"] = bellator != null ? bellator.GetIOFam() : "";

            // Executor name and phone come from ProgramContext.CurrentUser, not from the document.
            data.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["itel"] = ProgramContext.CurrentUser.telefon;

            // Today's date in the current culture's short date format.
            data.CommonData["date"] = DateTime.Today.ToShortDateString();

            return data;
        }

        /// <summary>
        /// Finds the dictionary 7050 entry whose valsl equals the argument and returns that number,
        /// ")" and rdescf without its first character. For example, valsl 3 with rdescf "Xname"
        /// gives "3)name". Returns an empty string when there is no entry.
        /// </summary>
        private string UslugiNameWithNumber(int valsl)
        {
            string usluga = "";
            var slov = _context.mgo_slov.AsNoTracking().FirstOrDefault(r => r.nomsl == 7050 && r.valsl == valsl);
            if (slov != null)
            {
                usluga = slov.valsl + ")" + slov.rdescf.Remove(0, 1);
            }
            
            return usluga;
        }
    }
}
