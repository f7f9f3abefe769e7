/*
 * Gathers the template values for printing one document, keyed by field name in CommonData. It
 * loads the document by id and the organisation whose UidUl equals the document's ParentUid. It
 * then loads the newest tipdoc 8 record under the same parent, the uvd record linked from the
 * organisation, and that uvd's workers. Records that are not found give placeholder text or empty
 * strings instead of stopping the build. A missing document returns an empty PrintDataWithTables,
 * and the current user's name, phone and today's date are always added otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T101DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every query below uses AsNoTracking, so the loaded entities are read-only snapshots and
        /// are not tracked for saving.
        /// </summary>
        readonly BellatorContext _context;

        public T101DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Precondition: ProgramContext.CurrentUser must be set, because it is dereferenced near
        /// the end without a null check.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return data;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // Takes the newest tipdoc 8 record with doc_status 1 first. Only if there is none does
            // the retry below drop the status filter. ahu stays null only when the parent has no
            // tipdoc 8 record at all.
            var ahu = _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
               .FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == doc.ParentUid);
            if (ahu == null)
            {
               ahu = _context.mgo_doc.AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == doc.ParentUid);
            }
            // The uvd lookup is skipped when the organisation is missing. In that case workers
            // becomes an empty list, so the FirstOrDefault searches below return null instead of
            // throwing.
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);


            var workers = uvd == null
                ? _context.mgo_workers.AsNoTracking().Take(0).ToList()
                : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();

            // "начальник 'Имя Фамилия'"
            var nachBELLATOR = workers.FirstOrDefault(s => s.tip == 19 & s.arc != true);

            // начальник филиала "Имя Фамилия"
            var nachFBellator = workers.FirstOrDefault(s => s.tip == 20 & s.arc != true);

            #region Данные к печати

            // act1 keeps the placeholder unless pr_task is 2, 3, 4 or 8. Any other value, for
            // example 5, falls through the switch without a match. The null case is excluded by
            // the if, so the ?? 0 never applies.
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
                        act1 = "выдаче дубликата"; // мы занимаемся выдачей дубликата
                        break;
                }
            }
            data.CommonData["act1"] = act1;

            // GetValueOrDefault turns a null date into DateTime.MinValue, so a missing date still
            // produces formatted text rather than an exception.
            data.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().GetDateNoDayMonthDigitYear();
            data.CommonData["ishnum"] = doc.anul_nomdocstr;
            data.CommonData["docdate"] = doc.datedoc.GetValueOrDefault().GetDateNoDayMonthWordsYear();
            data.CommonData["docnum"] = doc.nomdocstr;
            data.CommonData["dateot"] =
                doc.dateot.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear(); //то пишем дату без кавычек и подставляем
            data.CommonData["datedo"] =
                doc.datedo.GetValueOrDefault().GetDateNoQuoteDayMonthWordsYear();

            // Without an organisation, the short name gets a visible placeholder while the INN
            // becomes an empty string.
            data.CommonData["ulnamekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            data.CommonData["ulinn"] = ul != null ? ul.inn : "";

            data.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";
            // All three head-of-unit fields come from the first non-archived worker with tip 19.
            // If there is none, each field is empty.
            data.CommonData["NachDolg"] = nachBELLATOR != null ? nachBELLATOR.dolg_dp : "";
            data.CommonData["NachZvan"] = nachBELLATOR != null ? nachBELLATOR.zvan : "";
            data.CommonData["NachFio"] = nachBELLATOR != null ? nachBELLATOR.GetIOFam() : "";

            data.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            // ToShortDateString follows the current culture's short date pattern.
            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            #endregion

            return data;
        }
    }
}
