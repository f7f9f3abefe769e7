/*
 * Fills the print-template data for one document: it loads the document, then follows a chain of
 * lookups from its parent client to an address, an mgo_ul record, an mgo_uvd unit and a worker of
 * that unit. Each lookup runs only when the previous record was found; otherwise the later values
 * stay null. The results and the current user's details go into CommonData under the keys the
 * template uses. If the document is not found, an empty result is returned.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T128DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T128DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            // AsNoTracking means the context does not track the loaded entities, so nothing read
            // here is saved back.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return result;
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            // Picks the client's address with tip 5 that has the latest dateot.
            var addr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var declarAddr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The unit's workers are loaded into memory first, then filtered there: the first with
            // tip 4 whose arc is false or null.
            var gc = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            result.CommonData["fio"] = kli != null ? kli.Fio : "ФИО";
            result.CommonData["areg"] = addr != null ? addr.addr_full : "АДРЕС";
            // A null datedoc becomes DateTime.MinValue and prints as that date's short form.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["nomdoc"] = doc.nomdocstr;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            // If gc and uvd are both null, the null parts join as empty strings, giving a single
            // space.
            result.CommonData["lrrdolg"] = gc?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrfio"] = gc?.GetIOFam();
            result.CommonData["ispfamio"] = ProgramContext.CurrentUser.GetFamIO();
            result.CommonData["isptelefon"] = ProgramContext.CurrentUser.telefon;
            return result;
        }
    }
}
