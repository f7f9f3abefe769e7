/*
 * Gathers print fields for a document issued to a person. It loads the document, its parent
 * mgo_kli, that person's unit, the unit's newest address with tip 1 or 3 and pr_status 1, the
 * unit's mgo_uvd record and a non-archived tip 4 worker there. It returns an empty result when the
 * document is not found.
 */
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Models.General;
    using System.Linq;

    public class T12DataSource : ITemplateDataSource
	{
		private readonly BellatorContext _context;

		public T12DataSource(BellatorContext context)
		{
			_context = context;
		}

		public PrintDataWithTables GetTempladeData(System.Guid uidoc)
		{
			var result = new PrintDataWithTables();

			var d = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

			if (d == null)
			{
				return result;
			}

			var d1 = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == d.ParentUid);

			var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == d1.UidUl);
			var d2 = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(a => a.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3)
			&& s.pr_status == 1);

            var d3 = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // The tip and arc filter is applied in memory after all workers of that mgo_uvd record
            // are loaded.
            var mr = d3 == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == d3.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

		
			result.CommonData["seria"] = d.seria;
			result.CommonData["num"] = d.nomdocstr;
			result.CommonData["f"] = d1?.f;
			result.CommonData["i"] = d1?.i;
			result.CommonData["o"] = d1?.o;

			result.CommonData["ulname"] = ul?.namekrat;
			result.CommonData["uladres"] = d2?.addr_full;
            result.CommonData["lrrdolg"] = mr?.dolg + " " + d3?.name_bellator;
            result.CommonData["lrrfio"] = mr?.GetIOFam();

			// Formatted with the ru-RU culture whatever the current culture is, so the month name
			// is always Russian; a year suffix follows.
			result.CommonData["date"] = d.datedoc.Value.ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("ru-RU")) + " г.";

			return result;

        }
	}
}
