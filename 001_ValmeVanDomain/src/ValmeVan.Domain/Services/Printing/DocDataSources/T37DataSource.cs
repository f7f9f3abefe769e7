using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Produces form fields for a person from a mgo_kli record, built around dateot and dateot_doc,
    /// and returns an empty result when the unit is missing. The head's and the person's dolg codes
    /// become text by finding mgo_slov rows with nomsl 7016 whose valsl matches and reading rdesc.
    /// The head's lookup is skipped when no head is found.
    /// </summary>
    public class T37DataSource : ITemplateDataSource
    {
	    private readonly BellatorContext _context;

	    public T37DataSource(BellatorContext context)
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

		    mgo_slov rukDolgSlov = null;
		    var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
		    if (ruk != null)
		    {
                rukDolgSlov = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            }

            var kliDolgSlov = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == kli.dolg);

            result.CommonData["rukdolg"] = rukDolgSlov?.rdesc;
			result.CommonData["ulname"] = ul.namekrat;
			result.CommonData["okpo"] = ul.okpo;
			result.CommonData["rukfio"] = ruk?.GetIOFam();

			result.CommonData["sotrfio"] = kli.GetFIO();
			result.CommonData["tabnum"] = "";
			result.CommonData["sotrdolg"] = kliDolgSlov?.rdesc;
			// Only the exact string "1" selects the first text; null or any other value gets the
			// second.
			if (kli.pr_tipwork == "1")
			{
				result.CommonData["conditions"] = "Основное место работы";
			}
			else
			{
				result.CommonData["conditions"] = "Совместительство";
			}
			result.CommonData["sotriofam"] = kli.GetIOFam();
			result.CommonData["datedoc"] = kli.dateot.GetValueOrDefault().ToShortDateString();
			result.CommonData["numdoc"] = kli.dateot_doc;
			result.CommonData["datepriema"] = kli.dateot.GetValueOrDefault().ToShortDateString();
			// Joins the dateot date and dateot_doc with a number sign between them.
			result.CommonData["datepriemanomdoc"] = kli.dateot.GetValueOrDefault().ToShortDateString() + " № " + kli.dateot_doc;
			return result;

		}
	}
}
