/*
 * Builds print data for a document. It loads the document by uid and walks from its parent unit to
 * the unit's mgo_uvd record, that record's newest address and its tip 4 worker to fill header
 * fields. It then lists every mgo_dd row of the document in two numbered tables. Inspector fields
 * come from ProgramContext.CurrentUser rather than the database. All reads use AsNoTracking, so
 * nothing loaded here is tracked by the context.
 */
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Models.General;
    using System.Linq;

    public class T11DataSource : ITemplateDataSource
	{
		private readonly BellatorContext _context;

		public T11DataSource(BellatorContext context)
		{
			_context = context;
		}

		public PrintDataWithTables GetTempladeData(System.Guid uidoc)
		{
			var result = new PrintDataWithTables();

			var d = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

			if (d == null)
			{
				// A missing document yields an empty PrintDataWithTables rather than null or an
				// exception.
				return result;
			}

			var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == d.ParentUid);

			var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
			var addr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(a => a.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

			// The tip and arc filter runs in memory after ToList; arc != true keeps both false and
			// null.
			var mr = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

			var docs = _context.mgo_dd.AsNoTracking().Where(w => w.uidoc == d.uidoc).ToList();


			// A null date becomes default DateTime (year 1) and is printed in the current
			// culture's short format.
			result.CommonData["date"] = d.datedoc.GetValueOrDefault().ToShortDateString();
			result.CommonData["naspunkt"] = addr != null ? addr.obl : "";
			result.CommonData["vhod"] = d.osn_nomdocstr + " от " + d.osn_datedoc.GetValueOrDefault().ToShortDateString();

			result.CommonData["ulname"] = ul?.namekrat;
			// String concatenation treats null as empty, so with no worker and no mgo_uvd record
			// this prints a single space.
			result.CommonData["lrrdolg"] = mr?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrzvan"] = mr?.zvan;
			result.CommonData["lrrfio"] = mr?.GetIOFam();

			result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();

            var t1 = new PrintDataTable();
			result.Tables["T1c1"] = t1;

			// Row numbers start at 1; the number column shares its key with the table key, T1c1
			// here and T2c1 below.
			var i = 1;
			foreach (var doc in docs)
			{
				var r = new PrintDataRow();
                // Each mgo_dd row points through list_uidoc to another document, and that
                // document's parent uid finds the person printed in the row.
                var d1 = _context.mgo_doc.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.list_uidoc);
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == d1.ParentUid);

                r["T1c1"] = i++;
				r["c2"] = kli?.GetFIO();
				t1.Rows.Add(r);
			}


			var t2 = new PrintDataTable();
			result.Tables["T2c1"] = t2;

			i = 1;
			foreach (var doc in docs)
			{
				var r = new PrintDataRow();
                var d1 = _context.mgo_doc.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.list_uidoc);
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == d1.ParentUid);
                r["T2c1"] = i++;
				r["c2"] = kli?.GetFIO();
				r["c3"] = d1?.GetPassportSN();
				t2.Rows.Add(r);
			}
			return result;

		}
	}
}
