/*
 * Collects the fields for one printed document, starting from the mgo_doc record with the given
 * uidoc; if none exists, an empty PrintDataWithTables is returned. The record's ParentUid leads to
 * an mgo_ul record, and that record leads to its latest address, two mgo_uvd records (through
 * UidUvdlicens and UidUvd), its latest tipdoc 8 document and the workers of the UidUvd record.
 * When ul is missing, all of these stay null and placeholder text is printed. The tipdoc 8
 * document supplies the action word and the service list, the licensing mgo_uvd supplies the
 * worker list in "kom", and the record's own date range gives the day count. Only CommonData is
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T140DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T140DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var printData = new PrintDataWithTables();
            var doc = _context.mgo_doc
                .AsNoTracking()
                .FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return printData;

            var ul = _context.mgo_ul
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // Each of these lookups checks for a null ul first because its query reads ul.UidUl.
            // Among addresses with tip 1 or 3 and pr_status 1, the one with the newest dateot
            // wins.
            var ulAddress = ul == null ? null : _context.mgo_address
                .AsNoTracking()
                .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl && s.pr_status == 1);

            var uvdlicens = ul == null ? null : _context.mgo_uvd
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);

            var dgCommon = ul == null ? null : _context.mgo_doc
                .AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            // Falls back to the newest tipdoc 8 document of any status when none has doc_status 1.
            if (dgCommon == null && ul != null)
                dgCommon = _context.mgo_doc
                .AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
            var dg = dgCommon;
            var uvd = ul == null ? null : _context.mgo_uvd
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // All workers of the uvd record are loaded into memory. ifam is the first of them with
            // tip 19 whose arc is not true, so a null arc counts as not archived.
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers
                .AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd).ToList();

            var ifam = workers
                .FirstOrDefault(s => s.tip == 19 && s.arc != true);

            // The placeholder word stays when dgCommon is missing or its pr_task is not 2, 3, 4 or
            // 8.
            var act = $"ДЕЙСТВИЕ1";
            switch (dgCommon?.pr_task)
            {
                case 2:
                    act = $"предоставлении";
                    break;
                case 3:
                    act = $"продлении";
                    break;
                case 4:
                    act = $"переоформлении";
                    break;
                case 8:
                    act = $"выдаче дубликата";
                    break;
                default:
                    break;
            }
            printData.CommonData["act1"] = act;
            printData.CommonData["docdate"] = doc.datedoc.GetValueOrDefault().GetDateNoDayMonthWordsYear();
            printData.CommonData["namefull"] = ul != null ? ul.namefull + " (ОГРН: " + ul.ogrn + ", ИНН: " + ul.inn + ")" : "ПРЕДПРИЯТИЕ";
            printData.CommonData["uladres"] = ulAddress != null ? ulAddress.addr_full + ", тел. " + ulAddress.telefon : "АДРЕС";

            var builder = new StringBuilder();
            if (uvdlicens != null)
            {
                printData.CommonData["kom"] = "Необходимо внести сотрудников в список пользователей";

                // Selects tip 18 workers under the licensing uvd that are not archived, ordered by
                // npp. Each becomes a numbered line ending in a newline.
                var workersList = _context.mgo_workers
                    .AsNoTracking()
                    .OrderBy(o => o.npp)
                    .Where(s => s.tip == 18 && s.UidUvd == uvdlicens.UidUvd && s.arc != true)
                    .ToList();
                var numW = 1;
                foreach (var worker in workersList)
                {
                    builder.AppendLine($"{numW}. {worker.zvan} {worker.GetFamIO()}, {worker.dolg} {uvdlicens.name_bellator}");
                    numW++;
                }
                // Replaces the text set above, so an empty worker list leaves "kom" empty.
                printData.CommonData["kom"] = builder.ToString();
            }
            else
            {
                printData.CommonData["kom"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            }

            printData.CommonData["ishod"] = doc.GetAnulDocND();

            // The day count is inclusive: dateot 1 March and datedo 10 March give 9 + 1 = 10. If
            // both dates are null, both become DateTime.MinValue and h is 1.
            int h = (doc.datedo.GetValueOrDefault() - doc.dateot.GetValueOrDefault()).Days + 1;
            printData.CommonData["days"] = h.ToString();
            string str = RusNumbers.RusSpelledOut(h, true);
            var sh = "дней";

            // Picks the noun form that agrees with h. 1, 21 and 31 take one form; 2–4 and 22–24
            // take a second; the rest of 5–30 take a third. Any h outside 1–31, including zero or
            // negative values, keeps the initial value.
            switch (h)
            {
                case 1:
                case 21:
                case 31:
                    sh = "день";
                    break;
                case 2:
                case 3:
                case 4:
                case 22:
                case 23:
                case 24:
                    sh = "дня";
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
                    sh = "дней";
                    break;
                default:
                    break;
            }

            printData.CommonData["daysprop"] = "(" + str + ") " + sh;
            printData.CommonData["dateot"] = doc.dateot.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();
            printData.CommonData["datedo"] = doc.datedo.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();

            var builder1 = new StringBuilder();
            // Each chodservice flag from 1 to 7 that is true adds its numbered service name. A
            // line break is inserted only when builder1 already holds text, so the list never
            // starts with a blank line. A service with no dictionary row adds nothing, not even a
            // break.
            if (dg != null && dg.chodservice1 == true)
                builder1.Append(this.UslugiNameWithNumber(1));
            if (dg != null && dg.chodservice2 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(2));
            }
            if (dg != null && dg.chodservice3 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(3));
            }
            if (dg != null && dg.chodservice4 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(4));
            }
            if (dg != null && dg.chodservice5 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(5));
            }
            if (dg != null && dg.chodservice6 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(6));
            }
            if (dg != null && dg.chodservice7 == true)
            {
                if (!string.IsNullOrEmpty(builder1.ToString()))
                    builder1.AppendLine();
                builder1.Append(this.UslugiNameWithNumber(7));
            }
            printData.CommonData["uslugi"] = builder1.ToString();
            printData.CommonData["namelrr"] = uvdlicens != null ? uvdlicens.name_bellator : "";
            printData.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";
            printData.CommonData["lrrdolg"] = ifam != null ? ifam.dolg_dp : "";
            printData.CommonData["lrrzvan"] = ifam != null ? ifam.zvan : "";
            printData.CommonData["lrrfio"] = ifam != null ? ifam.GetIOFam() : "";
            // Reads the name and phone from ProgramContext.CurrentUser, so a current user must be
            // set before this runs.
            printData.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            printData.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            printData.CommonData["date"] = DateTime.Today.ToShortDateString();

            return printData;
        }

        /// <summary>
        /// Finds the mgo_slov row with nomsl 7050 and the given valsl. It returns the number, a
        /// closing parenthesis and rdescf without its first character: valsl 3 with rdescf "Xabc"
        /// gives "3)abc". A missing row gives an empty string.
        /// </summary>
        private string UslugiNameWithNumber(int valsl)
        {
            var usl = _context.mgo_slov.AsNoTracking().FirstOrDefault(r => r.nomsl == 7050 && r.valsl == valsl);
            string str = "";
            if (usl != null)
                str = (usl.valsl + ")" + usl.rdescf.Remove(0, 1));
            return str;
        }
    }
}
