/*
 * Builds the print values for a document from several sources. These are its organisation, the
 * organisation's newest active address, the newest tipdoc 8 record under the organisation, and two
 * uvd records (the organisation's UidUvd and UidUvdlicens). On top of the usual name and date
 * fields, it composes three things. The first is a numbered list of tip 18 workers from the
 * licensing uvd. The second is the inclusive day count between dateot and datedo, spelled out with
 * a matching noun form. The third is a list of services read from dictionary 7050, one entry for
 * each chodservice flag set on the tipdoc 8 record. UslugiNameWithNumber supplies each service
 * line. A missing document returns an empty PrintDataWithTables.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T133DataSource : ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T133DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return data;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // The newest address by dateot among active (pr_status 1) rows of tip 1 or 3 belonging
            // to the organisation.
            var ulAddresses = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl && s.pr_status == 1);

            var uvdlicens = ul == null ? null : _context.mgo_uvd.AsNoTracking()
                .FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);

            // This filters by ul.UidUl rather than doc.ParentUid. Since ul was found with UidUl ==
            // ParentUid, the two agree whenever ul exists. Without ul, ahu stays null and the
            // unfiltered retry below is skipped by its ul != null guard.
            var ahu = ul == null ? null : _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            if (ahu == null && ul != null)
            {
                ahu = _context.mgo_doc.AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
            }

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);


            // An empty list when uvd is missing, so the worker searches that follow return null
            // rather than throwing.
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();

            // "начальник 'Имя Фамилия'"
            var nachBELLATOR = workers.FirstOrDefault(s => s.tip == 19 & s.arc != true);

            // начальник филиала "Имя Фамилия"
            var nachFBellator = workers.FirstOrDefault(s => s.tip == 20 & s.arc != true);

            #region Данные к печати

            string act1 = "ДЕЙСТВИЕ1";
            if (ahu != null && ahu.pr_task != null)
            {
                switch (ahu.pr_task ?? 0)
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
                        act1 = "выдаче дубликата";// мы занимаемся выдачей дубликата
                        break;
                }
            }
            data.CommonData["act1"] = act1;

            data.CommonData["docdate"] = doc.datedoc.GetValueOrDefault().GetDateNoDayMonthWordsYear();
            // Null ogrn or inn values concatenate as empty text, so the brackets and labels are
            // still printed.
            data.CommonData["namefull"] = ul != null ? ul.namefull + " (ОГРИП " + ul.ogrn + " ИНН " + ul.inn + ")" : "ПРЕДПРИЯТИЕ";// полное наименование с ОГРН и ИНН
            if (ulAddresses != null)
            {
                data.CommonData["uladres"] = ulAddresses.addr_full + ", тел. " + ulAddresses.telefon;
            }
            else
            {
                data.CommonData["uladres"] = "АДРЕС";
            }

            // When uvdlicens exists, the message assigned first is replaced at the end by the
            // built list. If no tip 18 workers match, kom ends up as an empty string.
            StringBuilder kom = new StringBuilder();
            if (uvdlicens != null)
            {
                data.CommonData["kom"] = "Необходимо внести сотрудников в список пользователей";
                // Ordering by npp fixes the numbering, and i starts at 1. With two workers the
                // result is "1. <zvan> <FamIO>, <dolg> <name>" and "2. …". Each entry is on its
                // own line, and the last line also ends with a newline.
                var questionWorkers = _context.mgo_workers.AsNoTracking().OrderBy(o => o.npp).Where(s =>
                    s.tip == 18 && s.UidUvd == uvdlicens.UidUvd && s.arc != true).ToList();
                int i = 1;
                foreach (var questionWorker in questionWorkers)
                {
                    kom.AppendLine(i + ". " + questionWorker.zvan + " " + questionWorker.GetFamIO() + ", " +
                                   questionWorker.dolg + " " + uvdlicens.name_bellator);
                    i++;
                }

                data.CommonData["kom"] = kom.ToString();
            }
            else
            {
                data.CommonData["kom"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            }

            data.CommonData["ishod"] = doc.GetAnulDocND();

            // The count is inclusive of both ends. For dateot of 1 March and datedo of 15 March,
            // the difference is 14 days plus 1, giving 15. If both dates are null, both become
            // MinValue and days is 1. .Days drops any partial day.
            var days = (doc.datedo.GetValueOrDefault() - doc.dateot.GetValueOrDefault()).Days + 1;
            data.CommonData["days"] = days.ToString();
            var datespr = RusNumbers.RusSpelledOut(days, true); // дней прописью
            string daysword = "дней";
            // Picks the noun form for counts 1 to 31. 1, 21 and 31 take "день". 2–4 and 22–24 take
            // "дня". The other listed values take "дней". Any count outside the cases, such as 0,
            // 40 or 45, keeps the default "дней".
            switch (days)
            {
                case 1:
                case 21:
                case 31:
                    daysword = "день";
                    break;

                case 2:
                case 3:
                case 4:
                case 22:
                case 23:
                case 24:
                    daysword = "дня";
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
                    daysword = "дней";
                    break;
            }

            // For 15 days this gives "(" + the spelled-out 15 + ") дней".
            data.CommonData["daysprop"] = "(" + datespr + ") " + daysword; // 15 дней прописью и словом
            data.CommonData["dateot"] =
                doc.dateot.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear(); //то пишем дату без кавычек и подставляем
            data.CommonData["datedo"] =
                doc.datedo.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();

            // список из номенклатуры
            StringBuilder uslugi = new StringBuilder();

            // Each flag set adds one dictionary entry. A newline is inserted before an entry only
            // if the builder already has text, so there is no leading blank line. For flags 2 and
            // 5, the result is entry 2, a newline, then entry 5. If an entry's lookup returns "",
            // nothing is added and the next entry gets no separator.
            if (ahu != null && ahu.chodservice1 == true)
            {
                uslugi.Append(UslugiNameWithNumber(1));
            }

            if (ahu != null && ahu.chodservice2 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(2));
            }

            if (ahu != null && ahu.chodservice3 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(3));
            }

            if (ahu != null && ahu.chodservice4 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(4));
            }

            if (ahu != null && ahu.chodservice5 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(5));
            }

            if (ahu != null && ahu.chodservice6 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(6));
            }

            if (ahu != null && ahu.chodservice7 == true)
            {
                if (!string.IsNullOrEmpty(uslugi.ToString()))
                {
                    uslugi.AppendLine();
                }
                uslugi.Append(UslugiNameWithNumber(7));
            }

            data.CommonData["uslugi"] = uslugi.ToString();

            // namelrr comes from the licensing uvd, while nameclrr and the lrr* head fields come
            // from the organisation's own uvd and its tip 19 worker.
            data.CommonData["namelrr"] = uvdlicens != null ? uvdlicens.name_bellator : "";
            data.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";
            data.CommonData["lrrdolg"] = nachBELLATOR != null ? nachBELLATOR.dolg_dp : "";
            data.CommonData["lrrzvan"] = nachBELLATOR != null ? nachBELLATOR.zvan : "";
            data.CommonData["lrrfio"] = nachBELLATOR != null ? nachBELLATOR.GetIOFam() : "";

            data.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            #endregion
            return data;
        }

        /// <summary>
        /// Looks up the dictionary row with nomsl 7050 and the given valsl. It returns the number,
        /// a ")" and rdescf without its first character. For valsl 3 and rdescf "Xabc", the result
        /// is "3)abc". If no row matches, it returns "".
        /// </summary>
        private string UslugiNameWithNumber(int valsl)
        {
            var text = "";
            mgo_slov slov = _context.mgo_slov.AsNoTracking().FirstOrDefault(r => r.nomsl == 7050 && r.valsl == valsl);
            if (slov != null)
            {
                text = slov.valsl + ")" + slov.rdescf.Remove(0, 1);
            }

            return text;
        }
    }
}
