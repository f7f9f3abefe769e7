/*
 * Gathers the values a print template needs for one document. It loads the mgo_doc record and
 * follows its ParentUid to the `ul` record, then to that record's head, address and `uvd` record,
 * and on to the `uvd` record's address and worker, writing their text into CommonData. People
 * linked to the document through mgo_dk fill table T1c1, one row each and sorted by f. Every read
 * uses AsNoTracking, so the context tracks nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T17DataSource: ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T17DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown id returns an empty result rather than null, so the template receives no
            // keys at all.
            if (doc == null)
                return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Each lookup below is skipped and stays null when the record it depends on is
            // missing, so one gap leaves several keys null.
            var nach = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Only addresses with tip 1 or 3 and pr_status 1 qualify, and the one with the latest
            // dateot wins.
            var ulAdres = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var uvdAdres = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the `uvd` record are loaded into memory first, and then the first one
            // with tip 4 whose arc is false or null is taken.
            var rukov = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            var listUidKli = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).Select(s => s.UidKli).ToList();
            // Contains turns into one IN query, so a person referenced by several mgo_dk rows
            // still appears once.
            var list_dk = _context.mgo_kli.AsNoTracking().Where(w => listUidKli.Contains(w.UidKli))
                .OrderBy(o => o.f).ToList();
            result.CommonData["uvdname"] = uvd?.name_uvd;
            result.CommonData["uvdadres"] = uvdAdres?.addr_full;
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["ulruk"] = nach?.GetFamIO();
            result.CommonData["uladres"] = ulAdres?.addr_full;
            // Null operands concatenate as empty strings, so with no worker and no name this key
            // holds a single space.
            result.CommonData["lrrdolg"] = rukov?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrfio"] = rukov?.GetIOFam();

            var table1c1 = new PrintDataTable();
            result.Tables["T1c1"] = table1c1;
            int i = 1;
            foreach (var dx in list_dk)
            {

                var row1 = new PrintDataRow();
                row1["T1c1"] = i++;
                row1["c2"] = dx.GetFIO();
                // A missing birthday prints DateTime.MinValue in the current culture's short date
                // format.
                row1["c3"] = dx.birthday.GetValueOrDefault().ToShortDateString();
                table1c1.Rows.Add(row1);
            }
            return result;
        }
    }
}
