/*
 * Fills print placeholders for one document using the same lookup chain as T53DataSource:
 * document, mgo_kli, mgo_ul, mgo_uvd, then a non-archived worker with tip 4. It writes into one of
 * two numbered key groups. A tipshablon of 11 fills group 1 and 12 fills group 2, each blanking
 * the other group, while any other value adds no keys. Each group holds the worker's GetIOFam
 * result, osn_vidana, the GetDocSND output and a rank digit chosen from kodkat.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T54DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T54DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// A missing document returns the empty result. A break in the lookup chain leaves bellator
        /// null, and its key is then stored as null.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc, mgo_shablons shablons)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;

            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Selects the worker in memory after ToList: tip 4 with arc not true, taking the first
            // match in returned order.
            var bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)
                .ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            switch (shablons.tipshablon)
            {
                case 11:
                    result.CommonData["lrrfio1"] = bellator?.GetIOFam();
                    result.CommonData["komisname1"] = doc.osn_vidana;
                    result.CommonData["protocol1"] = doc.GetDocSND();
                    result.CommonData["rank1"] = "";
                    if (doc != null)
                    {
                        // kodkat 51, 52 and 53 map to ranks 4, 5 and 6, so kodkat 52 gives "5".
                        // Any other code keeps the empty string set just above.
                        if (doc.kodkat == 51) result.CommonData["rank1"] = "4";
                        if (doc.kodkat == 52) result.CommonData["rank1"] = "5";
                        if (doc.kodkat == 53) result.CommonData["rank1"] = "6";
                    }
                    // The group 2 keys are still written, as empty strings, so all eight keys
                    // exist.
                    result.CommonData["lrrfio2"] = "";
                    result.CommonData["komisname2"] = "";
                    result.CommonData["protocol2"] = "";
                    result.CommonData["rank2"] = "";
                    break;
                // Mirrors case 11 with the groups swapped: group 1 is blanked and group 2 is
                // filled using the same rank mapping.
                case 12:
                    result.CommonData["lrrfio1"] = "";
                    result.CommonData["komisname1"] = "";
                    result.CommonData["protocol1"] = "";
                    result.CommonData["rank1"] = "";

                    result.CommonData["lrrfio2"] = bellator?.GetIOFam();
                    result.CommonData["komisname2"] = doc.osn_vidana;
                    result.CommonData["protocol2"] = doc.GetDocSND();
                    result.CommonData["rank2"] = "";
                    if (doc != null)
                    {
                        if (doc.kodkat == 51) result.CommonData["rank2"] = "4";
                        if (doc.kodkat == 52) result.CommonData["rank2"] = "5";
                        if (doc.kodkat == 53) result.CommonData["rank2"] = "6";
                    }
                    break;
            }

            return result;
        }
    }
}
