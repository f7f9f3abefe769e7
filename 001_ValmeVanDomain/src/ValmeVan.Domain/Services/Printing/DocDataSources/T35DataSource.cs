/*
 * Fills the fields of a letter addressed to a unit head about a person. It takes the mgo_kli
 * directly, finds the unit by UidUl and the head by NachUidKli, and picks the person's newest
 * passport in DocumentDataRelevant status, ordered by datedoc. With no unit the result stays
 * empty.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T35DataSource : ITemplateDataSource
    {
	    private readonly BellatorContext _context;

	    public T35DataSource(BellatorContext context)
	    {
		    _context = context;
	    }

	    public PrintDataWithTables GetTempladeData(mgo_kli kli)
	    {
		    var result = new PrintDataWithTables();

		    var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
		    if (ul == null)
		    {
			    return result;
		    }

		    var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
		    var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(d => d.tipdoc == Entities.Enumerations.DocTypeAlias.Passport && d.doc_status == Entities.Enumerations.DocStatus.DocumentDataRelevant && d.ParentUid == kli.UidKli);

			// The head's position is a fixed text, not read from the head's record.
			result.CommonData["rukdolg"] = "Генеральному директору";
			result.CommonData["ulname"] = ul.namekrat;
			result.CommonData["rukfio"] = ruk?.GetFIO();
			result.CommonData["sotrfio"] = kli.GetFIO();
			result.CommonData["passport"] = doc?.GetPassportSNDV();

			result.CommonData["datepriema"] = kli.dateot.GetValueOrDefault().ToShortDateString();
			// The dateot value is also split into a two-digit day, a month string and a four-digit
			// year for separate template fields; a null dateot prints as year 1.
			result.CommonData["zd"] = kli.dateot.GetValueOrDefault().ToString("dd");
			result.CommonData["zm"] = kli.dateot.GetValueOrDefault().GetRusMonthStr();
			result.CommonData["zy"] = kli.dateot.GetValueOrDefault().ToString("yyyy");
			return result;

		}
	}
}
