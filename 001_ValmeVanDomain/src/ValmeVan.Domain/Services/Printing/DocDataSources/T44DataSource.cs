/*
 * Builds print data for one document by following its parent mgo_kli record, then that record's
 * mgo_ul, then that ul's current address. It stores the name parts, the ul short name and the full
 * address in CommonData. Each lookup runs only if the previous one found a row, so a broken link
 * leaves the later keys null. An unknown uidoc returns an empty result.
 */
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using ValmeVan.Domain.Models.General;

    public class T44DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T44DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // Only rows with tip 1 or 3 and pr_status 1 count, and ordering by dateot descending
            // makes FirstOrDefault pick the latest of them.
            var ulAddress = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            result.CommonData["f"] = kli?.f;
            result.CommonData["i"] = kli?.i;
            result.CommonData["o"] = kli?.o;
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["uladres"] = ulAddress?.addr_full;
            return result;
        }
    }
}
