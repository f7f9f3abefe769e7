/*
 * Builds print data for one mgo_doc document, returning an empty result when the document is
 * missing. From the document's ParentUid it loads the ul, then two uvd records (by UidUvdlicens
 * and by UidUvd) and the workers of the second. These lookups are skipped when there is no ul. It
 * fills only CommonData fields from the document's anul_ values, the ul's names and registration
 * numbers, the licensing uvd's email and the current user.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T142DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T142DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var bellator = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvdrec = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            var uvdmain = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Where(s => false) yields an empty list when uvdmain is null, so the worker searches
            // below still run on a list.
            var works = (uvdmain != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvdmain.UidUvd)
                : _context.mgo_workers.AsNoTracking().Where(s => false)).ToList();
            var lieu = works.FirstOrDefault(s => s.tip == 4 && s.arc != true);
            var ieu = works.FirstOrDefault(s => s.tip == 7 && s.arc != true);

            result.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["ishnum"] = doc.anul_nomdocstr;

            // Without a ul, both name fields fall back to the literal "ПРЕДПРИЯТИЕ" instead of
            // null.
            result.CommonData["namekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["namefull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            result.CommonData["inn"] = ul?.inn;
            result.CommonData["ogrn"] = ul?.ogrn;

            // Three days before datedo, for example a datedo of 20 May gives 17 May.
            result.CommonData["dateresult"] = doc.datedo.GetValueOrDefault().AddDays(-3).ToLongDateString();

            result.CommonData["email_uvd"] = uvdrec != null ? uvdrec.email_uvd : "";
            // The contact name and phone come from ProgramContext.CurrentUser, not from any record
            // loaded here.
            result.CommonData["ifio"] = ProgramContext.CurrentUser.GetFIO();
            result.CommonData["itel"] = ProgramContext.CurrentUser.telefon;

            return result;

        }
    }
}
