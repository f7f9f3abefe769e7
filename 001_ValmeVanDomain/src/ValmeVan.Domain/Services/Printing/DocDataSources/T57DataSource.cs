/*
 * Fills the inspection-act templates for an address. The address is loaded by uid and must be of
 * type UVDUL with pr_status 1. Its ParentUid leads to the client, then the client's ul record,
 * then that record's uvd, from which one non-archived Chlenkomissii worker is taken. There are six
 * numbered placeholder groups, one per template type. All six are first set to empty strings, and
 * only the group for the requested template receives the address text, the uvd's name_bellator,
 * the worker's name and today's date split into day, month and year.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T57DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T57DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uid, mgo_shablons shablons)
        {
            var result = new PrintDataWithTables();

            var adres = _context.mgo_address
                .AsNoTracking()
                .FirstOrDefault(k => k.UidAddr == uid);

            // Any failed check returns a result with no keys at all, not the blanked groups set
            // further down.
            if (adres == null || adres.tip != (int) TipAddress.UVDUL || adres.pr_status != 1)
            {
                return result;
            }

            var kli = _context.mgo_kli
                .AsNoTracking()
                .FirstOrDefault(s => s.UidKli == adres.ParentUid);

            var ul = _context.mgo_ul
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUl == kli.UidUl);

            var uvd = _context.mgo_uvd
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // A missing uvd skips the worker query and leaves the worker null, so the name
            // placeholder becomes null. Otherwise the uvd's workers are loaded and then filtered
            // in memory by tip, keeping only those whose arc is not true.
            var worker = uvd == null ? null : _context.mgo_workers
                .AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == (int) TipDolzhn.Chlenkomissii && s.arc != true);

            // Every key of all six groups is set before the switch, so each placeholder of a
            // template resolves, even in groups that template does not fill. A template type
            // outside the six cases leaves every group empty.
            result.CommonData["kliadresreg1"] = "";
            result.CommonData["lrrname1"]     = "";
            result.CommonData["lrrfio1"]      = "";
            result.CommonData["d1"]           = "";
            result.CommonData["m1"]           = "";
            result.CommonData["y1"]           = "";
            result.CommonData["kliadresreg2"] = "";
            result.CommonData["lrrname2"]     = "";
            result.CommonData["lrrfio2"]      = "";
            result.CommonData["d2"]           = "";
            result.CommonData["m2"]           = "";
            result.CommonData["y2"]           = "";
            result.CommonData["kliadresreg3"] = "";
            result.CommonData["lrrname3"]     = "";
            result.CommonData["lrrfio3"]      = "";
            result.CommonData["d3"]           = "";
            result.CommonData["m3"]           = "";
            result.CommonData["y3"]           = "";
            result.CommonData["kliadresreg4"] = "";
            result.CommonData["lrrname4"]     = "";
            result.CommonData["lrrfio4"]      = "";
            result.CommonData["d4"]           = "";
            result.CommonData["m4"]           = "";
            result.CommonData["y4"]           = "";
            result.CommonData["kliadresreg5"] = "";
            result.CommonData["lrrname5"]     = "";
            result.CommonData["lrrfio5"]      = "";
            result.CommonData["d5"]           = "";
            result.CommonData["m5"]           = "";
            result.CommonData["y5"]           = "";
            result.CommonData["kliadresreg6"] = "";
            result.CommonData["lrrname6"]     = "";
            result.CommonData["lrrfio6"]      = "";
            result.CommonData["d6"]           = "";
            result.CommonData["m6"]           = "";
            result.CommonData["y6"]           = "";

            // Today's local date is read once, so day, month and year all come from the same
            // value. For day 5, "dd" gives "05" and "yyyy" gives all four digits of the year. The
            // month text comes from GetRusMonthStr.
            DateTime dateP = DateTime.Today;

            switch (shablons.tipshablon)
            {
                // Each case writes the same five fields under its own suffix: 1 here, then 2
                // through 6 in the following cases, in order.
                case (int) TipShablon.AktOsmVUvedBELLATOR:
                    result.CommonData["kliadresreg1"] = adres?.addr_full;
                    result.CommonData["lrrname1"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio1"]      = worker?.GetIOFam();

                    result.CommonData["d1"] = dateP.ToString("dd");
                    result.CommonData["m1"] = dateP.GetRusMonthStr();
                    result.CommonData["y1"] = dateP.ToString("yyyy");
                    break;
                case (int) TipShablon.AktOsmVUvedLRRSOS:
                    result.CommonData["kliadresreg2"] = adres?.addr_full;
                    result.CommonData["lrrname2"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio2"]      = worker?.GetIOFam();

                    result.CommonData["d2"] = dateP.ToString("dd");
                    result.CommonData["m2"] = dateP.GetRusMonthStr();
                    result.CommonData["y2"] = dateP.ToString("yyyy");
                    break;
                case (int) TipShablon.AktOsmVUvedOU:
                    result.CommonData["kliadresreg3"] = adres?.addr_full;
                    result.CommonData["lrrname3"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio3"]      = worker?.GetIOFam();

                    result.CommonData["d3"] = dateP.ToString("dd");
                    result.CommonData["m3"] = dateP.GetRusMonthStr();
                    result.CommonData["y3"] = dateP.ToString("yyyy");
                    break;
                case (int) TipShablon.AktOsmVUvedOUSOS:
                    result.CommonData["kliadresreg4"] = adres?.addr_full;
                    result.CommonData["lrrname4"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio4"]      = worker?.GetIOFam();

                    result.CommonData["d4"] = dateP.ToString("dd");
                    result.CommonData["m4"] = dateP.GetRusMonthStr();
                    result.CommonData["y4"] = dateP.ToString("yyyy");
                    break;
                case (int) TipShablon.AktOsmVUdalOU:
                    result.CommonData["kliadresreg5"] = adres?.addr_full;
                    result.CommonData["lrrname5"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio5"]      = worker?.GetIOFam();

                    result.CommonData["d5"] = dateP.ToString("dd");
                    result.CommonData["m5"] = dateP.GetRusMonthStr();
                    result.CommonData["y5"] = dateP.ToString("yyyy");
                    break;
                case (int) TipShablon.AktOsmVUdalOUSOS:
                    result.CommonData["kliadresreg6"] = adres?.addr_full;
                    result.CommonData["lrrname6"]     = uvd?.name_bellator;
                    result.CommonData["lrrfio6"]      = worker?.GetIOFam();

                    result.CommonData["d6"] = dateP.ToString("dd");
                    result.CommonData["m6"] = dateP.GetRusMonthStr();
                    result.CommonData["y6"] = dateP.ToString("yyyy");
                    break;
            }

            return result;
        }
    }
}
