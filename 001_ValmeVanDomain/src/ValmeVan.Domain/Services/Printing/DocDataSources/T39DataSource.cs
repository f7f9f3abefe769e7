/*
 * Builds print data for a document owned by a person rather than an organisation. The header is
 * filled from the person's organisation and its head, the starting worker of the organisation's
 * uvd record, and the organisation's most recent printed RsPO document. The item named on the
 * document comes from mgo_dg through mgo_kxo_or. No tables are produced, and an unknown guid
 * yields an empty result.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T39DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T39DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            PrintDataWithTables result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }

            // Here ParentUid is read as a person id, and the organisation is reached through that
            // person's UidUl.
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var klo = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            mgo_slov dolgIO = null;

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == klo.NachUidKli);
            if (ruk != null)
            {
                dolgIO = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)mgo_enums.SlovNom.dolgkli && d.valsl == ruk.dolg);
            }



            // Takes the latest printed RsPO document of the organisation by datedoc; with none,
            // licnum below becomes just "г." because concatenating a null string adds nothing.
            var rrs = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)mgo_enums.DocType.RsPO && s.doc_status == (int)mgo_enums.DocStatus.Print && s.ParentUid == klo.UidUl);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == klo.UidUvd);
            // As in the other sources, arc != true keeps workers whose arc is null.
            var bellator = _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == (int)mgo_enums.WorkerType.Start && s.arc != true);
            var pp = _context.mgo_dg.AsNoTracking().FirstOrDefault(dg => dg.uidoc == doc.uidoc);

            // Each lookup in this chain returns null once the previous one did, so a document with
            // no mgo_dg row gives an empty orname.
            var orOr = pp == null ? null : _context.mgo_kxo_or.AsNoTracking().FirstOrDefault(s => s.UidKxoor == pp.UidKxoor);

            var gun_code = orOr == null ? null : _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == orOr.code_gun);
            var gun_calibr = gun_code == null ? null : _context.mgo_gun_calibr.AsNoTracking().FirstOrDefault(s => s.rnumber == gun_code.calibr_code1);

            result.CommonData["ulname"] = klo.namekrat;
            result.CommonData["lrrdolgdp"] = bellator?.dolg_dp;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrzvandp"] = bellator?.zvan_dp;
            result.CommonData["lrrfiodp"] = bellator?.GetIOFam_DP();
            result.CommonData["rsla"] = doc.GetDocSND() + "г.";
            result.CommonData["licnum"] = rrs?.GetDocSND() + "г.";
            // ishod is always empty here, and date below is today's date, not the document's
            // datedoc.
            result.CommonData["ishod"] = "";
            result.CommonData["orname"] = orOr != null ? orOr.orname + " " + orOr.orseria + " " + orOr.ornomer : "";
            result.CommonData["klifio"] = kli?.GetFIO();
            result.CommonData["rukdolg"] = dolgIO?.rdesc;
            result.CommonData["rukfio"] = ruk?.GetIOFam();
            result.CommonData["date"] = DateTime.Today.ToShortDateString();

            return result;
        }
    }
}
