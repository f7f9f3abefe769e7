/*
 * Builds the fields of a printed summary for the chosen units over a date range. It first gathers
 * the owners linked to those units: their mgo_ul records plus the mgo_kli and mgo_kxo records
 * under them. It then runs four blocks that each count documents in two groups and price one count
 * with a tariff from mgo_set_tarif. Each block writes its row under keys "2.x" to "5.x" of
 * CommonData and adds into running totals, which go under "1.x" at the end. A zero or missing
 * value is written as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T65DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T65DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var r = new PrintDataWithTables();
            // Both dates are read before the empty-unit check, so a null dateBegin or dateEnd
            // throws InvalidOperationException even when no units are given.
            DateTime datebegin = dateBegin.Value;
            DateTime dateend = dateEnd.Value;

            // With no units the result has no CommonData keys at all.
            if (!uvds.Any()) return r;

            List<Guid?> lUvds = uvds.Select(a => (Guid?) a.UidUvd).ToList();

            r.CommonData["period"] = "с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();
            r.CommonData["uvd"] = uvds.Select(a => a.name_uvd).FirstOrDefault();
            // One unit prints its name; several print the region label instead.
            if (lUvds.Count > 1) r.CommonData["uvd"] = "РЕГИОН";

            //владельцы документов подразделений: организации, их сотрудники и КХО
            var uls = _context.mgo_ul.AsNoTracking().Where(w => lUvds.Contains(w.UidUvd)).Select(s => s.UidUl);
            // owners stays an unexecuted query and is embedded as a subquery in every count below.
            // Concat keeps duplicates, but that does not change the Contains checks.
            var owners = uls.Concat(_context.mgo_kli.AsNoTracking().Where(w => uls.Contains(w.UidUl)).Select(s => s.UidKli)).Concat(_context.mgo_kxo.AsNoTracking().Where(w => uls.Contains(w.UidUl)).Select(s => s.UidKxo));

            int ncnt = 0; //Всего Заявлений
            int nc_af27 = 0; //Всего без ошибок
            int nc_nc = 0; //Всего отказано
            decimal i4sum = 0; //Итого выдано

            //2.1
            int ncount = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 18 && k.doc_status == 14 && k.pr_task == 2 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            int n_af27 = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 18 && k.doc_status == 20 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            
            // Row total is the sum of both groups; for example, counts of 3 and 2 give "2.1" = 5,
            // "2.2" = 3 and "2.3" = 2.
            int nc = ncount + n_af27;

            nc_af27 += ncount;
            nc_nc += n_af27;
            ncnt += nc;

            //акт
            var stax = _context.mgo_set_tarif.AsNoTracking().FirstOrDefault(s => s.tipdoc == 18 && s.pr_task == 2);
            // The matching document ids are loaded into memory so the next query can filter kxo_or
            // rows by them.
            var lpr = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 18 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(a => a.uidoc).ToList();
            // Only rows with code_gun above 23 add their kolp to the quantity that is priced.
            var kol = _context.mgo_kxo_or.AsNoTracking().Where(k => lpr.Contains((Guid)k.uidoc) && k.code_gun > 23).Sum(k => k.kolp);
            decimal? a41 = kol;

            decimal? b41 = stax?.r_sum;
            // n41 is null when no tariff row exists or its r_sum is null. Then "2.4" is blank and
            // nothing is added to i4sum. For example, kol 4 and r_sum 100 give 400.
            var n41 = a41 * b41;

            if (n41.HasValue)
                i4sum += n41.Value;

            //2.1
            r.CommonData["2.1"] = nc > 0 ? nc.ToString() : "";
            r.CommonData["2.2"] = ncount > 0 ? ncount.ToString() : "";
            r.CommonData["2.3"] = n_af27 > 0 ? n_af27.ToString() : "";
            // A null n41 compares as false here, so it prints an empty string.
            r.CommonData["2.4"] = n41 > 0 ? n41.ToString() : "";

            //2.2
            ncount = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 19 && k.doc_status == 14 && k.pr_task == 2 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            n_af27 = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 19 && k.doc_status == 20 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            nc = ncount + n_af27;
            nc_af27 += ncount;
            nc_nc += n_af27;
            ncnt += nc;

            stax = _context.mgo_set_tarif.AsNoTracking().FirstOrDefault(s => s.tipdoc == 19 && s.pr_task == 2);

            // From this block on, the priced quantity is the count of the first group rather than
            // a kolp sum.
            a41 = ncount;
            b41 = stax?.r_sum;
            n41 = a41 * b41;

            if (n41.HasValue)
                i4sum += n41.Value;

            r.CommonData["3.1"] = nc > 0 ? nc.ToString() : "";
            r.CommonData["3.2"] = ncount > 0 ? ncount.ToString() : "";
            r.CommonData["3.3"] = n_af27 > 0 ? n_af27.ToString() : "";
            r.CommonData["3.4"] = n41 > 0 ? n41.ToString() : "";

            ncount = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 117 && k.doc_status == 14 && k.pr_task == 2 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            n_af27 = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 47 && k.osn_tipdoc == 117 && k.doc_status == 20 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            nc = ncount + n_af27;
            nc_af27 += ncount;
            nc_nc += n_af27;
            ncnt += nc;

            stax = _context.mgo_set_tarif.AsNoTracking().FirstOrDefault(s => s.tipdoc == 117 && s.pr_task == 2);

            a41 = ncount;
            b41 = stax?.r_sum;
            n41 = a41 * b41;

            if (n41.HasValue)
                i4sum += n41.Value;

            r.CommonData["4.1"] = nc > 0 ? nc.ToString() : "";
            r.CommonData["4.2"] = ncount > 0 ? ncount.ToString() : "";
            r.CommonData["4.3"] = n_af27 > 0 ? n_af27.ToString() : "";
            r.CommonData["4.4"] = n41 > 0 ? n41.ToString() : "";

            // This block uses other sources. Its first count takes type-16 documents whose status
            // is not 17. Its second count takes mgo_dk rows attached to type-66 documents in the
            // period.
            ncount = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 16 && k.doc_status != 17 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).Count();
            var zakOtkaz = _context.mgo_doc.AsNoTracking().Where(k => k.tipdoc == 66 && k.datedoc.Value >= datebegin && k.datedoc.Value <= dateend && owners.Contains(k.ParentUid)).Select(k => k.uidoc).ToList();
            // zakOtkaz is loaded into memory first, and each mgo_dk row whose uidoc is in it
            // counts once.
            n_af27 = _context.mgo_dk.AsNoTracking().Where(d => zakOtkaz.Contains((Guid)d.uidoc)).Select(d=>d.uid).Count();

            nc = ncount + n_af27;
            nc_af27 += ncount;
            nc_nc += n_af27;
            ncnt += nc;

            stax = _context.mgo_set_tarif.AsNoTracking().FirstOrDefault(s => s.tipdoc == 16 && s.pr_task == 2);

            a41 = ncount;
            b41 = stax?.r_sum;
            n41 = a41 * b41;

            if (n41.HasValue)
                i4sum += n41.Value;

            r.CommonData["5.1"] = nc > 0 ? nc.ToString() : "";
            r.CommonData["5.2"] = ncount > 0 ? ncount.ToString() : "";
            r.CommonData["5.3"] = n_af27 > 0 ? n_af27.ToString() : "";
            r.CommonData["5.4"] = n41 > 0 ? n41.ToString() : "";

            // The totals rows are written last because they gather values from all four blocks
            // above.
            r.CommonData["1.1"] = ncnt > 0 ? ncnt.ToString() : "";
            r.CommonData["1.2"] = nc_af27 > 0 ? nc_af27.ToString() : "";
            r.CommonData["1.3"] = nc_nc > 0 ? nc_nc.ToString() : "";
            // i4sum includes only the blocks whose amount was non-null.
            r.CommonData["1.4"] = i4sum > 0 ? i4sum.ToString() : "";

            // The signature line joins the current user's name from GetIOFam with the local time
            // at which the data is built.
            r.CommonData["insp"] = ProgramContext.CurrentUser.GetIOFam() + ", " + DateTime.Now.ToString();

            return r;
        }

    }
}
