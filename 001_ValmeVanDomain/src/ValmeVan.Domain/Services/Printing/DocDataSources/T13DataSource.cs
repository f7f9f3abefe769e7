/*
 * Fills the print-template fields for a single document, identified by uidoc, with data about one
 * person, their organisation and one weapon. Two lookup chains start from the document: document,
 * person (kli), organisation (ul), then the organisation's address, its uvd unit and one active
 * worker of that unit; and document, dg link, kxo_or record, gun code, then calibre. Each step
 * runs only if the step before it found a row, so a gap in a chain leaves the later fields null or
 * empty rather than failing. Only CommonData is filled; no tables are added.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using Syncfusion.DocIO.DLS;
using System;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T13DataSource : ITemplateDataSource
    {
        BellatorContext _context;
        public T13DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Returns an empty PrintDataWithTables when no document matches uidoc, so callers always
        /// get an object and never null.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables result = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if(doc == null)
            {
                return result;
            }
            mgo_kli kli = _context.mgo_kli.AsNoTracking()
                .FirstOrDefault(s => s.UidKli == doc.ParentUid);
            mgo_ul ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s =>
                       s.UidUl == kli.UidUl);
            // Takes the address with the latest dateot among active (pr_status 1) addresses of tip
            // 1 or 3.
            mgo_address address = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl
                && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // All workers of the unit are loaded first, and the tip 4, non-archived filter runs in
            // memory on that list; arc != true also admits workers whose arc is null.
            var bellatorArc = uvd == null ? null : _context.mgo_workers.AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == 4 && s.arc != true );
            // This chain starts from the document itself rather than from the person, so weapon
            // fields can be filled even when kli is not found.
            mgo_dg keyor = _context.mgo_dg.AsNoTracking()
                  .FirstOrDefault(dg => dg.uidoc == doc.uidoc);
            mgo_kxo_or kxoor = keyor == null ? null : _context.mgo_kxo_or.AsNoTracking()
                .FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
            var gunCode = kxoor == null ? null : _context.mgo_gun_code.AsNoTracking()
                .FirstOrDefault(s => s.code_gun == kxoor.code_gun);
            var gunCalibr = gunCode == null ? null : _context.mgo_gun_calibr.AsNoTracking()
               .FirstOrDefault(s => s.rnumber == gunCode.calibr_code1);
            result.CommonData["f"] = kli?.f;
            result.CommonData["i"] = kli?.i;
            result.CommonData["o"] = kli?.o;
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["uladres"] = address?.addr_full;
            // A null datedoc or datedo becomes DateTime.MinValue, so the day and year fields print
            // as "01" and "0001" instead of staying empty.
            result.CommonData["ord1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            result.CommonData["orm1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["ory1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            result.CommonData["ord2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            result.CommonData["orm2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["ory2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrfio"] = bellatorArc?.GetIOFam();
            // The conditional covers the whole concatenation, so it yields "" only when kxoor is
            // missing; if just the calibre is missing, the result is the name followed by ", " and
            // nothing after it.
            result.CommonData["orname"] = kxoor != null ? kxoor.orname 
                + ", " + gunCalibr?.code : "";
            result.CommonData["ornum"] = kxoor != null? kxoor.orseria + " " 
                + kxoor.ornomer + ", " + kxoor.gw_orug + "г.в.": "";
            return result;
        }
    }
}
