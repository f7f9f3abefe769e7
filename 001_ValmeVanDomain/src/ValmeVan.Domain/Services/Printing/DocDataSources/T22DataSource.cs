/*
 * Builds print data for one document. It reads the document, its parent organization, the
 * organization's head and address, and the linked uvd with its address and worker, and fills
 * CommonData with document, organization and uvd fields. Table "T1c1" gets one numbered row for
 * each mgo_kxo_or record joined through mgo_dg rows of this document. An unknown uidoc returns an
 * empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T22DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T22DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            // Составитель приказа - заполняем листы для печати
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ulRuk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var bld = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s =>
                s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Takes the uvd's newest address by dateot, with no type or status filter, and prints
            // it as "uvdadres".
            var bellatorAdr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Only a non-archived worker with tip 4 is taken, and a null arc counts as not
            // archived.
            var bellatorDolg = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(
                s => s.tip == 4 && s.arc != true);

            result.CommonData["uvdname"] = uvd?.name_uvd;
            result.CommonData["uvdadres"] = bellatorAdr?.addr_full;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["num"] = doc.nomdocstr;
            // With osn_nomdocstr "12" this gives "12 от " plus the basis date; a missing date
            // prints the default DateTime date.
            result.CommonData["osnovanie"] =
                $"{doc.osn_nomdocstr} от {doc.osn_datedoc.GetValueOrDefault().ToShortDateString()}";
            result.CommonData["place"] = doc.vidana;
            result.CommonData["ulname"] = ul.namekrat;
            result.CommonData["uladres"] = bld?.addr_full;
            result.CommonData["delonum"] = ul.delo_num;
            result.CommonData["lrrdolg"] = $"{bellatorDolg?.dolg} {uvd?.name_bellator}";
            result.CommonData["lrrfio"] = bellatorDolg?.GetIOFam();

            // Replaces the "date" value written above, so the printed date is today's short date.
            result.CommonData["date"] = DateTime.Today.ToShortDateString();

            var table = new PrintDataTable();
            result.Tables["T1c1"] = table;

            var i = 1;

            // Joins records on UidKxoor and keeps only the mgo_kxo_or side, so a record linked by
            // several mgo_dg rows of this document appears once per link.
            var orsList = _context.mgo_kxo_or.AsNoTracking().Join(_context.mgo_dg.AsNoTracking(),
                o => o.UidKxoor,
                g => g.UidKxoor,
                (o, g) => new {o, g}).Where(h => h.g.uidoc == doc.uidoc).Select(h => new {or = h.o}).ToList();

            foreach (var or in orsList)
            {
                var row = new PrintDataRow();
                // Row numbers start at 1 and follow the order the query returns.
                row["T1c1"] = i++;
                row["c2"] = or.or.orname;
                row["c3"] = or.or.orseria;
                row["c4"] = or.or.ornomer;
                // The last column is written under key "c51", not "c5".
                row["c51"] = or.or.gw_orug;

                table.Rows.Add(row);
            }

            return result;
        }
    }
}
