/*
 * Produces the header fields for a document's print template. It locates the document by uid and
 * uses its ParentUid to reach the mgo_ul record. From that record it reads the mgo_kli head, the
 * current address and the mgo_uvd, and from the uvd its newest address and a tip 4 worker. The
 * document's mgo_dg link, when present, leads to an mgo_kxo_or record, which is formatted into
 * "orname". Dates and the number come straight from mgo_doc, and Tables is left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T43DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T43DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var print = new PrintDataWithTables();

            var doc                   = _context.mgo_doc.AsNoTracking().FirstOrDefault(d => d.uidoc == uidoc);
            if (doc == null)
            {
                // If no document has this uid, the returned object holds no fields at all.
                return print;
            }


            var ul =  _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var     nachUl   = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Only addresses with tip 1 or 3 and pr_status 1 count here, and the latest dateot
            // wins.
            var     ulAddr   = _context.mgo_address.AsNoTracking().OrderByDescending(s=>s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var     uvd      = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var     uvdAddr  = _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Every worker of the uvd is fetched before the tip 4 filter, and arc values of null
            // or false both pass.
            var     uvdNach  = _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc!=true);
            var keyor = _context.mgo_dg.AsNoTracking().FirstOrDefault(dg => dg.uidoc == doc.uidoc);
            // k stays null when the document has no mgo_dg row, and "orname" checks for that
            // below.
            var     k        = keyor == null ? null : _context.mgo_kxo_or.AsNoTracking().FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);






            //Основные сведения
            print.CommonData["nachuvd_dp"]          = uvdNach?.dolg_dp + " " + uvd?.name_uvd;
            print.CommonData["uvdfio_dp"]           = uvdNach?.GetFIO_DP();
            print.CommonData["uvdfio"]              = uvdNach?.GetIOFam();
            print.CommonData["uvdname"]             = uvd?.name_uvd;
            print.CommonData["uvdadres"]            = uvdAddr?.addr_full;
            // The three parts are joined with ", " even when some are null, so missing data leaves
            // bare commas.
            print.CommonData["rukfio"]              = nachUl?.GetFIO()+", "+ul?.namekrat+", "+ulAddr?.addr_full; 
            print.CommonData["dot"]                 = doc.dateot.GetValueOrDefault().ToShortDateString();
            print.CommonData["ddo"]                 = doc.datedo.GetValueOrDefault().ToShortDateString();
            print.CommonData["dvidana"]             = doc.vidana;
            // With a null datedoc the day, month and year fall back to DateTime's default value
            // instead of blanks.
            print.CommonData["dd"]                  = doc.datedoc.GetValueOrDefault().ToString("dd");
            print.CommonData["dm"]                  = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            print.CommonData["dy"]                  = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            print.CommonData["dnum"]                = doc.nomdocstr;
            print.CommonData["orname"]              = k!=null? k.orname + ", " + k.orseria + " " + k.ornomer + ", " + k.gw_orug+"г.в." :"";
            return print;
        }
    }
}
