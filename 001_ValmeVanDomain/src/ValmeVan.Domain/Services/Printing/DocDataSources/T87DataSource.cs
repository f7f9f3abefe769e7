/*
 * Fills a shorter field set for a third template. It covers the document number, the document date
 * split into day, month and year, the organisation's latest qualifying address, and the position
 * and name of one active department worker. The lookups run in the same order as in the other data
 * sources, each keyed on the record found before it.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T87DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T87DataSource(BellatorContext context)
        {
            _context = context;
        }

        #region Implementation of ITemplateDataSource

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            // Returned empty when no document matches the uid.
            PrintDataWithTables result = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }
            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Latest address by dateot with tip 2 or 3 and pr_status 1.
            mgo_address ulV = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);

            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            mgo_address bellatorV = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

            // The first worker with tip 4 and arc not true, in returned order, after loading all
            // of the department's workers.
            mgo_workers dh = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 & s.arc != true);



            
            result.CommonData["LicNum"] = doc.nomdocstr;
            // A null datedoc gives DateTime.MinValue, printing day "01" and year "0001".
            result.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            result.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

            result.CommonData["AdresUl"] = ulV != null ? ulV.addr_full : "АДРЕС";

            
            // Both keys are null when no department or worker is found; no placeholder is used
            // here.
            result.CommonData["ClrrDolg"] = dh?.dolg;
            result.CommonData["ClrrFio"] = dh?.GetFamIO();
            return result;
        }
        #endregion
    }
}
