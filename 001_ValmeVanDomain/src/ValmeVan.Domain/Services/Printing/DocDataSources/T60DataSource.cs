/*
 * Builds the data for one printed report from the database for a list of uvd records: it loads
 * active ul rows with tiporg 107 under those uvds, then their active kli and ohrobj rows, then the
 * active addresses of those ohrobj. All of these are pulled into memory once and then counted
 * again and again. The ul rows are split by their flags into five overlapping subgroups, and each
 * group fills ten numbered fields. Further database queries then add kli counts for tiporg 1, a
 * count of kli without a 51–53 kodkat, and kxo status counts. Every value is written as a string
 * into CommonData, and a zero is written as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Template data source that only reads from the database and keeps no state between calls
    /// apart from the injected context.
    /// </summary>
    public class T60DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Context used by every query in GetTempladeData; each query uses AsNoTracking, so nothing
        /// loaded here is tracked for saving.
        /// </summary>
        private readonly BellatorContext _context;

        public T60DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Fills CommonData with the report date, the uvd title and the counts. The shablons
        /// argument is not read, and uvds must not be null because Any() is called on it directly.
        /// The eight database round trips happen in a fixed order because each later filter is
        /// built from ids loaded earlier: ul gives chopAll, chopAll feeds the kli, ohrobj and kxo
        /// queries, and ohrobj gives uidsObj for the address query.
        /// </summary>
        public PrintDataWithTables GetTempladeData(List<mgo_uvd> uvds, mgo_shablons shablons)
        {
            var data = new PrintDataWithTables();
            // With no uvds there are no ids to filter by, so the caller gets an empty
            // PrintDataWithTables with no keys set at all, not even the date.
            if (!uvds.Any())
                return data; //делать выборку не по чему.

            // These uvd ids are the only link to the selection and feed the three mgo_ul queries.
            var uidsUvd = uvds.Select(a => (Guid?)a.UidUvd).ToList();

            // The timestamp uses the server's current culture and local time.
            data.CommonData["datesost"] = DateTime.Now.ToString();
            // With exactly one uvd its name becomes the title; with several it is replaced just
            // below, so the name of the first uvd only shows in a single-uvd report.
            data.CommonData["uvd"] = uvds.Select(a => a.name_uvd).FirstOrDefault();
            if (uidsUvd.Count > 1)
                data.CommonData["uvd"] = "РЕГИОН";

            /////показатели 1
            var ul = _context.mgo_ul.AsNoTracking().Where(w => uidsUvd.Contains(w.UidUvd) && w.pr_status == 1 && w.tiporg == 107)
                .Select(s => new
                {
                    s.UidUvd,
                    s.UidUl,
                    s.pr_pultohr,
                    s.PrGbr,
                    s.proruzh,
                    s.PrSpecSr
                }).ToList();
            // Ids of every selected ul; this list filters the kli, ohrobj and first kxo queries,
            // and its count is field 1.1.
            var chopAll = ul.Select(s => s.UidUl).ToList(); //УВД1.1 ЦХОП

            var kli = _context.mgo_kli.AsNoTracking().Where(w => chopAll.Contains(w.UidUl) && w.pr_status == 1)
                .Select(s => new
                {
                    s.UidKli,
                    s.UidUl,
                    s.kodkat,
                    s.pr_lko
                }).ToList();

            var ohrobj = _context.mgo_ohrobj.AsNoTracking().Where(w => chopAll.Contains(w.UidUl) && w.pr_status == 1)
                .Select(s => new
                {
                    s.UidOhrobj,
                    s.UidUl,
                    s.pr_pultohr
                }).ToList();
            var uidsObj = ohrobj.Select(s => s.UidOhrobj).ToList();
            // Only addresses whose full text does not contain "Москва" are kept. They are matched
            // to objects through ParentUid, so this set drives the x.4 fields.
            var addrObj = _context.mgo_address.AsNoTracking().Where(w => uidsObj.Contains(w.ParentUid) && w.pr_status == 1 && !w.addr_full.Contains("Москва")).Select(s => new
            {
                s.UidAddr,
                s.ParentUid
            }).ToList();

            // chopPult tests the ul's own pr_pultohr flag, whereas objPultCount below tests the
            // flag on each ohrobj, so x.2 and x.5 can disagree.
            var chopPult = ul.Where(w => w.pr_pultohr == true).Select(s => s.UidUl).ToList();
            // The subgroup lists overlap. For example, a ul with PrGbr, proruzh true and PrSpecSr
            // true appears in chopGbr (group 2), chopOrSs (group 4) and chopOrSsGbr (group 5), so
            // its objects and kli are counted in all three blocks. The *Pult lists are the same
            // filters plus pr_pultohr == true and are used only for the x.2 fields.
            var chopGbr = ul.Where(w => w.PrGbr).Select(s => s.UidUl).ToList();      // УВД 2.1 ЦХОП с ГБР
            var chopGbrPult = ul.Where(w => w.PrGbr && w.pr_pultohr == true).Select(s => s.UidUl).ToList();
            // Groups 3 and 4 split the proruzh ul by PrSpecSr. Group 6 (chopSs) takes PrSpecSr ul
            // whose proruzh is not true.
            var chopOr = ul.Where(w => w.proruzh == true && !w.PrSpecSr).Select(s => s.UidUl).ToList();  //УВД3.1 ЦХОП с ор
            var chopOrPult = ul.Where(w => w.proruzh == true && !w.PrSpecSr && w.pr_pultohr == true).Select(s => s.UidUl).ToList();
            var chopOrSs = ul.Where(w => w.proruzh == true && w.PrSpecSr).Select(s => s.UidUl).ToList();  //УВД4.1 ЦХОП с ас
            var chopOrSsPult = ul.Where(w => w.proruzh == true && w.PrSpecSr && w.pr_pultohr == true).Select(s => s.UidUl).ToList();
            var chopOrSsGbr = ul.Where(w => w.proruzh == true && w.PrSpecSr && w.PrGbr).Select(s => s.UidUl).ToList(); //УВД5.1 ЦХОП с ас гбр
            var chopOrSsGbrPult = ul.Where(w => w.proruzh == true && w.PrSpecSr && w.PrGbr && w.pr_pultohr == true).Select(s => s.UidUl).ToList();
            var chopSs = ul.Where(w => w.PrSpecSr && w.proruzh != true).Select(s => s.UidUl).ToList(); //УВД6.1 ЦХОП с ас
            var chopSsPult = ul.Where(w => w.PrSpecSr && w.proruzh != true && w.pr_pultohr == true).Select(s => s.UidUl).ToList();

            var objCount = ohrobj.Count();
            var objPultCount = ohrobj.Count(w => w.pr_pultohr == true);
            // Distinct over the object id counts each object once even if several kept addresses
            // point to it. For example, an object with two matching addresses plus an object with
            // none gives 1.
            var objAddrCount = (from o in ohrobj join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            var kliCount = kli.Count();
            var kli51 = kli.Count(w => w.kodkat == 51);
            var kli52 = kli.Count(w => w.kodkat == 52);
            var kli53 = kli.Count(w => w.kodkat == 53);
            var kliLko = kli.Count(w => w.pr_lko == true);

            // Keys "n.1" to "n.10" follow the same layout in every block: 1 ul count, 2
            // ul-with-pult count, 3 objects, 4 objects with a kept address, 5 objects with pult, 6
            // kli, 7–9 kli with kodkat 51/52/53, and 10 kli with pr_lko. A zero count is written
            // as "" so the field prints blank.
            data.CommonData["1.1"] = chopAll.Count > 0 ? chopAll.Count.ToString() : "";
            data.CommonData["1.2"] = chopPult.Count > 0 ? chopPult.Count.ToString() : "";
            data.CommonData["1.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["1.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["1.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["1.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["1.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["1.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["1.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["1.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //ЦХОП с ГБР
            objCount = ohrobj.Count(w => chopGbr.Contains(w.UidUl));
            // Each block reuses the same local variables, so a block must assign every one of them
            // before writing its keys, or values from the previous block would leak into the next.
            objPultCount = ohrobj.Count(w => chopGbr.Contains(w.UidUl) && w.pr_pultohr == true);
            objAddrCount = (from o in ohrobj.Where(w => chopGbr.Contains(w.UidUl)) join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            kliCount = kli.Count(w => chopGbr.Contains(w.UidUl));
            kli51 = kli.Count(w => chopGbr.Contains(w.UidUl) && w.kodkat == 51);
            kli52 = kli.Count(w => chopGbr.Contains(w.UidUl) && w.kodkat == 52);
            kli53 = kli.Count(w => chopGbr.Contains(w.UidUl) && w.kodkat == 53);
            kliLko = kli.Count(w => chopGbr.Contains(w.UidUl) && w.pr_lko == true);

            data.CommonData["2.1"] = chopGbr.Count > 0 ? chopGbr.Count.ToString() : "";
            data.CommonData["2.2"] = chopGbrPult.Count > 0 ? chopGbrPult.Count.ToString() : "";
            data.CommonData["2.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["2.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["2.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["2.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["2.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["2.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["2.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["2.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //ЦХОП с ор
            objCount = ohrobj.Count(w => chopOr.Contains(w.UidUl));
            // Same counts, restricted to objects and kli whose UidUl is in chopOr.
            objPultCount = ohrobj.Count(w => chopOr.Contains(w.UidUl) && w.pr_pultohr == true);
            objAddrCount = (from o in ohrobj.Where(w => chopOr.Contains(w.UidUl)) join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            kliCount = kli.Count(w => chopOr.Contains(w.UidUl));
            kli51 = kli.Count(w => chopOr.Contains(w.UidUl) && w.kodkat == 51);
            kli52 = kli.Count(w => chopOr.Contains(w.UidUl) && w.kodkat == 52);
            kli53 = kli.Count(w => chopOr.Contains(w.UidUl) && w.kodkat == 53);
            kliLko = kli.Count(w => chopOr.Contains(w.UidUl) && w.pr_lko == true);

            data.CommonData["3.1"] = chopOr.Count > 0 ? chopOr.Count.ToString() : "";
            data.CommonData["3.2"] = chopOrPult.Count > 0 ? chopOrPult.Count.ToString() : "";
            data.CommonData["3.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["3.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["3.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["3.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["3.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["3.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["3.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["3.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //ЦХОП с ор и ас
            objCount = ohrobj.Count(w => chopOrSs.Contains(w.UidUl));
            // Same counts, restricted to chopOrSs, the proruzh ul that also have PrSpecSr.
            objPultCount = ohrobj.Count(w => chopOrSs.Contains(w.UidUl) && w.pr_pultohr == true);
            objAddrCount = (from o in ohrobj.Where(w => chopOrSs.Contains(w.UidUl)) join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            kliCount = kli.Count(w => chopOrSs.Contains(w.UidUl));
            kli51 = kli.Count(w => chopOrSs.Contains(w.UidUl) && w.kodkat == 51);
            kli52 = kli.Count(w => chopOrSs.Contains(w.UidUl) && w.kodkat == 52);
            kli53 = kli.Count(w => chopOrSs.Contains(w.UidUl) && w.kodkat == 53);
            kliLko = kli.Count(w => chopOrSs.Contains(w.UidUl) && w.pr_lko == true);

            data.CommonData["4.1"] = chopOrSs.Count > 0 ? chopOrSs.Count.ToString() : "";
            data.CommonData["4.2"] = chopOrSsPult.Count > 0 ? chopOrSsPult.Count.ToString() : "";
            data.CommonData["4.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["4.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["4.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["4.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["4.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["4.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["4.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["4.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //ЦХОП с ор, ас и ГБР
            objCount = ohrobj.Count(w => chopOrSsGbr.Contains(w.UidUl));
            // Same counts, restricted to chopOrSsGbr, which is a subset of both chopGbr and
            // chopOrSs.
            objPultCount = ohrobj.Count(w => chopOrSsGbr.Contains(w.UidUl) && w.pr_pultohr == true);
            objAddrCount = (from o in ohrobj.Where(w => chopOrSsGbr.Contains(w.UidUl)) join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            kliCount = kli.Count(w => chopOrSsGbr.Contains(w.UidUl));
            kli51 = kli.Count(w => chopOrSsGbr.Contains(w.UidUl) && w.kodkat == 51);
            kli52 = kli.Count(w => chopOrSsGbr.Contains(w.UidUl) && w.kodkat == 52);
            kli53 = kli.Count(w => chopOrSsGbr.Contains(w.UidUl) && w.kodkat == 53);
            kliLko = kli.Count(w => chopOrSsGbr.Contains(w.UidUl) && w.pr_lko == true);

            data.CommonData["5.1"] = chopOrSsGbr.Count > 0 ? chopOrSsGbr.Count.ToString() : "";
            data.CommonData["5.2"] = chopOrSsGbrPult.Count > 0 ? chopOrSsGbrPult.Count.ToString() : "";
            data.CommonData["5.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["5.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["5.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["5.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["5.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["5.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["5.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["5.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //ЦХОП с ас без ор
            objCount = ohrobj.Count(w => chopSs.Contains(w.UidUl));
            // Same counts, restricted to chopSs.
            objPultCount = ohrobj.Count(w => chopSs.Contains(w.UidUl) && w.pr_pultohr == true);
            objAddrCount = (from o in ohrobj.Where(w => chopSs.Contains(w.UidUl)) join a in addrObj on o.UidOhrobj equals a.ParentUid select new { o.UidOhrobj }).Distinct().Count();
            kliCount = kli.Count(w => chopSs.Contains(w.UidUl));
            kli51 = kli.Count(w => chopSs.Contains(w.UidUl) && w.kodkat == 51);
            kli52 = kli.Count(w => chopSs.Contains(w.UidUl) && w.kodkat == 52);
            kli53 = kli.Count(w => chopSs.Contains(w.UidUl) && w.kodkat == 53);
            kliLko = kli.Count(w => chopSs.Contains(w.UidUl) && w.pr_lko == true);

            data.CommonData["6.1"] = chopSs.Count > 0 ? chopSs.Count.ToString() : "";
            data.CommonData["6.2"] = chopSsPult.Count > 0 ? chopSsPult.Count.ToString() : "";
            data.CommonData["6.3"] = objCount > 0 ? objCount.ToString() : "";
            data.CommonData["6.4"] = objAddrCount > 0 ? objAddrCount.ToString() : "";
            data.CommonData["6.5"] = objPultCount > 0 ? objPultCount.ToString() : "";
            data.CommonData["6.6"] = kliCount > 0 ? kliCount.ToString() : "";
            data.CommonData["6.7"] = kli51 > 0 ? kli51.ToString() : "";
            data.CommonData["6.8"] = kli52 > 0 ? kli52.ToString() : "";
            data.CommonData["6.9"] = kli53 > 0 ? kli53.ToString() : "";
            data.CommonData["6.10"] = kliLko > 0 ? kliLko.ToString() : "";

            //чд
            var chd = _context.mgo_ul.AsNoTracking().Where(w => uidsUvd.Contains(w.UidUvd) && w.pr_status == 1 && w.tiporg == 1).Select(s => s.UidUl).ToList();
            // Count runs against the database here, so these kli rows are never loaded into
            // memory.
            var chdKliCount = _context.mgo_kli.AsNoTracking().Where(k => chd.Contains(k.UidUl) && k.pr_status == 1).Select(k => k.UidKli).Count();
            data.CommonData["7.1"] = chdKliCount > 0 ? chdKliCount.ToString() : "";

            // This covers every group-1 kli outside the three counted categories, so norank plus
            // 1.7, 1.8 and 1.9 adds up to 1.6. A null kodkat matches through the != tests as well
            // as the explicit null check.
            var noRankCount = kli.Count(w => w.kodkat != 51 && w.kodkat != 52 && w.kodkat != 53 || w.kodkat == null);
            data.CommonData["norank"] = noRankCount > 0 ? noRankCount.ToString() : "";

            // A third ul set, tiporg 3, is used only to select the second kxo list.
            var chopAll2 = _context.mgo_ul.AsNoTracking().Where(w => uidsUvd.Contains(w.UidUvd) && w.pr_status == 1 && w.tiporg == 3).Select(s => s.UidUl).ToList();

            // Full kxo rows with pr_kxo 1 are loaded for both ul sets with no status filter, so
            // rows of status 1 and 2 both arrive and are split in memory below.
            var kxo = _context.mgo_kxo.AsNoTracking().Where(w => chopAll.Contains(w.UidUl) && w.pr_kxo == 1).ToList();
            var kxo2 = _context.mgo_kxo.AsNoTracking().Where(w => chopAll2.Contains(w.UidUl) && w.pr_kxo == 1).ToList();

            // The four counts per list cross pr_status 1 or 2 with PrNoBase false or true. The
            // "o"/"no" suffix follows PrNoBase, and the 1/2 after kd/ko follows which ul set the
            // kxo belongs to. Rows with any other pr_status are loaded but counted nowhere.
            var kd1o = kxo.Count(w => w.pr_status == 1 && !w.PrNoBase);
            data.CommonData["kd1o"] = kd1o > 0 ? kd1o.ToString() : "";
            var kd1no = kxo.Count(w => w.pr_status == 1 && w.PrNoBase);
            data.CommonData["kd1no"] = kd1no > 0 ? kd1no.ToString() : "";
            var ko1o = kxo.Count(w => w.pr_status == 2 && !w.PrNoBase);
            data.CommonData["ko1o"] = ko1o > 0 ? ko1o.ToString() : "";
            var ko1no = kxo.Count(w => w.pr_status == 2 && w.PrNoBase);
            data.CommonData["ko1no"] = ko1no > 0 ? ko1no.ToString() : "";

            // These are the same four counts for kxo rows of the tiporg 3 ul.
            var kd2o = kxo2.Count(w => w.pr_status == 1 && !w.PrNoBase);
            data.CommonData["kd2o"] = kd2o > 0 ? kd2o.ToString() : "";
            var kd2no = kxo2.Count(w => w.pr_status == 1 && w.PrNoBase);
            data.CommonData["kd2no"] = kd2no > 0 ? kd2no.ToString() : "";
            var ko2o = kxo2.Count(w => w.pr_status == 2 && !w.PrNoBase);
            data.CommonData["ko2o"] = ko2o > 0 ? ko2o.ToString() : "";
            var ko2no = kxo2.Count(w => w.pr_status == 2 && w.PrNoBase);
            data.CommonData["ko2no"] = ko2no > 0 ? ko2no.ToString() : "";

            return data;
        }
    }
}
