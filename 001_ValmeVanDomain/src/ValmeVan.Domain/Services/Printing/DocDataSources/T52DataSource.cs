/*
 * Fills placeholder values for a template laid out as four repeated blocks, each holding a name, a
 * worker name and two dates split into day, month and year. GetTempladeData loads the document by
 * uid, then its client, ul and uvd records, and a worker of that uvd. The value of
 * shablons.tipshablon then picks which block receives real data. Values 100 to 103 fill blocks 1
 * to 4 and set every key of the other three blocks to an empty string, so the template always
 * finds all 32 keys. Any other tipshablon adds no keys in the switch.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T52DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T52DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The document lookup runs before shablons is read, so an unknown uid returns an empty
        /// result without touching shablons.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc, mgo_shablons shablons)
        {
            var response = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return response;
            }
            // The chain runs from doc to client via ParentUid, then to ul via UidUl, then to uvd
            // via UidUvd.
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // The query filters only by UidUvd. ToList loads every worker of that uvd, and the tip
            // 4 and arc checks pick the first match in memory, so the chosen worker follows
            // database order. With no uvd or no match, bellatorWorkers is null and the worker-name
            // key receives null.
            var bellatorWorkers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            
            // Each case writes the uvd name, the worker name, then datedo into the block's first
            // date slot and datedoc into its second. For example, case 100 puts datedo into
            // d1/m1/y1 and datedoc into d2/m2/y2.
            switch (shablons.tipshablon)
            {
                // tipshablon 100 fills block 1, made up of lrrname1, lrrfio1 and d1 through y2,
                // and blanks blocks 2, 3 and 4.
                case 100:
                    response.CommonData["lrrname1"] = uvd?.name_bellator;
                    response.CommonData["lrrfio1"] = bellatorWorkers?.GetIOFam();
                    // A null datedo becomes DateTime.MinValue, so the day is 01 and the year 0001
                    // instead of an empty value.
                    response.CommonData["d1"] = doc.datedo.GetValueOrDefault().ToString("dd");
                    response.CommonData["m1"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y1"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
                    response.CommonData["d2"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    response.CommonData["m2"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y2"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    // Keys of the unused blocks are written as empty strings rather than left out,
                    // so every placeholder in the template is present in CommonData.
                    response.CommonData["lrrname2"] = "";
                    response.CommonData["lrrfio2"] = "";
                    response.CommonData["d3"] = "";
                    response.CommonData["m3"] = "";
                    response.CommonData["y3"] = "";
                    response.CommonData["d4"] = "";
                    response.CommonData["m4"] = "";
                    response.CommonData["y4"] = "";
                    response.CommonData["lrrname3"] = "";
                    response.CommonData["lrrfio3"] = "";
                    response.CommonData["d5"] = "";
                    response.CommonData["m5"] = "";
                    response.CommonData["y5"] = "";
                    response.CommonData["d6"] = "";
                    response.CommonData["m6"] = "";
                    response.CommonData["y6"] = "";
                    response.CommonData["lrrname4"] = "";
                    response.CommonData["lrrfio4"] = "";
                    response.CommonData["d7"] = "";
                    response.CommonData["m7"] = "";
                    response.CommonData["y7"] = "";
                    response.CommonData["d8"] = "";
                    response.CommonData["m8"] = "";
                    response.CommonData["y8"] = "";
                    break;
                // tipshablon 101 blanks block 1 and fills block 2, made up of lrrname2, lrrfio2
                // and d3 through y4.
                case 101:
                    response.CommonData["lrrname1"] = "";
                    response.CommonData["lrrfio1"] = "";
                    response.CommonData["d1"] = "";
                    response.CommonData["m1"] = "";
                    response.CommonData["y1"] = "";
                    response.CommonData["d2"] = "";
                    response.CommonData["m2"] = "";
                    response.CommonData["y2"] = "";
                    // These lines use the same sources as case 100, moved to the second block's
                    // keys.
                    response.CommonData["lrrname2"] = uvd?.name_bellator;
                    response.CommonData["lrrfio2"] = bellatorWorkers?.GetIOFam();
                    response.CommonData["d3"] = doc.datedo.GetValueOrDefault().ToString("dd");
                    response.CommonData["m3"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y3"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
                    response.CommonData["d4"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    response.CommonData["m4"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y4"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    // Blocks 3 and 4 stay empty for this template type.
                    response.CommonData["lrrname3"] = "";
                    response.CommonData["lrrfio3"] = "";
                    response.CommonData["d5"] = "";
                    response.CommonData["m5"] = "";
                    response.CommonData["y5"] = "";
                    response.CommonData["d6"] = "";
                    response.CommonData["m6"] = "";
                    response.CommonData["y6"] = "";
                    response.CommonData["lrrname4"] = "";
                    response.CommonData["lrrfio4"] = "";
                    response.CommonData["d7"] = "";
                    response.CommonData["m7"] = "";
                    response.CommonData["y7"] = "";
                    response.CommonData["d8"] = "";
                    response.CommonData["m8"] = "";
                    response.CommonData["y8"] = "";
                    break;
                // tipshablon 102 blanks blocks 1 and 2 and fills block 3, made up of lrrname3,
                // lrrfio3 and d5 through y6.
                case 102:
                    response.CommonData["lrrname1"] = "";
                    response.CommonData["lrrfio1"] = "";
                    response.CommonData["d1"] = "";
                    response.CommonData["m1"] = "";
                    response.CommonData["y1"] = "";
                    response.CommonData["d2"] = "";
                    response.CommonData["m2"] = "";
                    response.CommonData["y2"] = "";
                    response.CommonData["lrrname2"] = "";
                    response.CommonData["lrrfio2"] = "";
                    response.CommonData["d3"] = "";
                    response.CommonData["m3"] = "";
                    response.CommonData["y3"] = "";
                    response.CommonData["d4"] = "";
                    response.CommonData["m4"] = "";
                    response.CommonData["y4"] = "";
                    // The uvd name and worker name land in the third block, and both are null when
                    // uvd or the worker lookup found nothing.
                    response.CommonData["lrrname3"] = uvd?.name_bellator;
                    response.CommonData["lrrfio3"] = bellatorWorkers?.GetIOFam();
                    response.CommonData["d5"] = doc.datedo.GetValueOrDefault().ToString("dd");
                    response.CommonData["m5"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y5"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
                    response.CommonData["d6"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    response.CommonData["m6"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y6"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    // Block 4 stays empty for this template type.
                    response.CommonData["lrrname4"] = "";
                    response.CommonData["lrrfio4"] = "";
                    response.CommonData["d7"] = "";
                    response.CommonData["m7"] = "";
                    response.CommonData["y7"] = "";
                    response.CommonData["d8"] = "";
                    response.CommonData["m8"] = "";
                    response.CommonData["y8"] = "";
                    break;
                // tipshablon 103 blanks the first three blocks and fills block 4, made up of
                // lrrname4, lrrfio4 and d7 through y8. It is the only case that writes real values
                // into lrrname4 and d7 through y8.
                case 103:
                    response.CommonData["lrrname1"] = "";
                    response.CommonData["lrrfio1"] = "";
                    response.CommonData["d1"] = "";
                    response.CommonData["m1"] = "";
                    response.CommonData["y1"] = "";
                    response.CommonData["d2"] = "";
                    response.CommonData["m2"] = "";
                    response.CommonData["y2"] = "";
                    response.CommonData["lrrname2"] = "";
                    response.CommonData["lrrfio2"] = "";
                    response.CommonData["d3"] = "";
                    response.CommonData["m3"] = "";
                    response.CommonData["y3"] = "";
                    response.CommonData["d4"] = "";
                    response.CommonData["m4"] = "";
                    response.CommonData["y4"] = "";
                    response.CommonData["lrrname3"] = "";
                    response.CommonData["lrrfio3"] = "";
                    response.CommonData["d5"] = "";
                    response.CommonData["m5"] = "";
                    response.CommonData["y5"] = "";
                    response.CommonData["d6"] = "";
                    response.CommonData["m6"] = "";
                    response.CommonData["y6"] = "";
                    // The last block uses the same uvd, worker and date sources as the other
                    // cases.
                    response.CommonData["lrrname4"] = uvd?.name_bellator;
                    response.CommonData["lrrfio4"] = bellatorWorkers?.GetIOFam();
                    response.CommonData["d7"] = doc.datedo.GetValueOrDefault().ToString("dd");
                    response.CommonData["m7"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y7"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
                    // datedoc goes into the block's second date slot here too, so d8, m8 and y8
                    // hold the document date while d7, m7 and y7 hold datedo.
                    response.CommonData["d8"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    response.CommonData["m8"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    response.CommonData["y8"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    break;


            }
            // The same response object is returned whether or not a case matched, so callers
            // cannot tell an unhandled tipshablon from one that simply left fields empty.
            return response;
        }
    }
}
