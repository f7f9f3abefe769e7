/*
 * Fills CommonData from one document: its two dates split into day, month and year; the uvd name
 * and a worker reached through the parent kli and its ul; and a weapon description. The weapon
 * comes from the mgo_dg link to an mgo_kxo_or row, its gun code and calibre. An unknown uidoc
 * returns an empty result.
 */
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using ValmeVan.Domain.Models.General;

    // Приказ о выдаче оружия

    public class T45DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T45DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }

            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // All workers of the uvd are loaded into memory first. The first one with tip 4 whose
            // arc is false or null is then taken.
            var upol = _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().Where(s => s.tip == 4 && s.arc != true).FirstOrDefault();
            var keyor = _context.mgo_dg.AsNoTracking().FirstOrDefault(dg => dg.uidoc == doc.uidoc);
            // The weapon chain is guarded at each step, so a document with no mgo_dg row gets
            // empty orname and ornum.
            var ore = keyor == null ? null : _context.mgo_kxo_or.AsNoTracking().FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
            var gun = ore == null ? null : _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == ore.code_gun);
            var calibr = gun == null ? null : _context.mgo_gun_calibr.AsNoTracking().FirstOrDefault(s => s.rnumber == gun.calibr_code1);
            
            // A null date becomes DateTime's default, so "dd" gives 01 and "yyyy" gives 0001.
            result.CommonData["ord1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            result.CommonData["orm1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["ory1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            result.CommonData["ord2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            result.CommonData["orm2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["ory2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrfio"] = upol?.GetIOFam();
            // A missing calibre row concatenates as empty, leaving the text ending in ", ".
            result.CommonData["orname"] = ore != null ? ore.orname + ", " + calibr?.code : "";
            // Example: orseria "AB", ornomer 123 and gw_orug 2010 give "AB 123, 2010г.в.".
            result.CommonData["ornum"] = ore != null ? ore.orseria + " " + ore.ornomer + ", " + ore.gw_orug + "г.в." : "";
            return result;
        }
    }
}
