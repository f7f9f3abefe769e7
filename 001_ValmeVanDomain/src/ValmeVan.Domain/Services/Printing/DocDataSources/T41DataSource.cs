/*
 * Gathers the print data for one document. It looks the document up by uid, follows its ParentUid
 * to the mgo_ul record, and from there to its mgo_kli head, its address, its mgo_uvd, the uvd
 * address and one uvd worker, and writes their text into CommonData. It then lists every mgo_kli
 * linked to the document through mgo_dk in the table "T1c1". Each lookup after the document checks
 * its parent for null first, so a missing ul or uvd only leaves the dependent fields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T41DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T41DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var print = new PrintDataWithTables();

            var doc                   = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // With no matching document the caller gets an empty PrintDataWithTables, not null.
            if (doc == null)
            {
                return print;
            }


            var ul =  _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var     nachUl   = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // This picks the newest address by dateot, among only those with tip 1 or 3 and
            // pr_status 1.
            var     ulAddr   = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s=>s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var     uvd      = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var     uvdAddr  = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the uvd are loaded before the filter runs, and a null arc passes the
            // arc!=true test.
            var     uvdNach  = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc!=true);

            var     listUidKli = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).Select(s => s.UidKli).ToList();
            var     dd = _context.mgo_kli.AsNoTracking().Where(w => listUidKli.Contains(w.UidKli)).OrderBy(o => o.f).ToList();;



            //Основные сведения
            print.CommonData["uvdname"]             = uvd?.name_uvd;
            print.CommonData["uvdadres"]            = uvdAddr?.addr_full;
            print.CommonData["ulname"]              = ul?.namekrat;
            print.CommonData["ulruk"]               = nachUl?.GetFamIO();
            print.CommonData["uladres"]             = ulAddr?.addr_full;
            // Null parts join as empty text, so with no worker and no uvd this field is a single
            // space.
            print.CommonData["lrrdolg"]             = uvdNach?.dolg+ " " + uvd?.name_bellator;
            print.CommonData["lrrfio"]              = uvdNach?.GetIOFam();

            var tableSubj1 = new PrintDataTable();
            print.Tables["T1c1"] = tableSubj1;
            // Rows are numbered from 1 in f order, and the number goes in column "T1c1", the same
            // key as the table.
            var knum = 1;
            foreach (var db in dd)
            {
                var rowSubj1 = new PrintDataRow();
                rowSubj1["T1c1"] = knum++;
                rowSubj1["c2"]   = db.GetFIO();
                // A null birthday prints as the short date of DateTime's default value (year 1),
                // not as an empty cell.
                rowSubj1["c3"]  = db.birthday.GetValueOrDefault().ToShortDateString();
                tableSubj1.Rows.Add(rowSubj1);
            }
            return print;
        }
    }
}
