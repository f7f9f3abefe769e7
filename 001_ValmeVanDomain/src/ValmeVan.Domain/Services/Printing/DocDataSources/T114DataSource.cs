/*
 * Fills the CommonData of a print result with details of one document, its organization and that
 * organization's head client. The chain runs document, then the mgo_ul row whose UidUl equals the
 * document's ParentUid, then the client named by NachUidKli, then that client's newest address
 * with tip 5 and pr_status 1. Each lookup runs only if the one before it found a row. A missing
 * organization or address gives fixed literal text or null values. If the document itself is not
 * found, an empty result is returned. All reads use AsNoTracking, so the context does not track
 * the loaded entities.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T114DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T114DataSource(BellatorContext context)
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
            var kli = ul != null ? _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli) : null;
            mgo_address adProwner = null;
            if (kli != null)
                adProwner = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == kli.UidKli && s.tip == 5 && s.pr_status == 1);

            result.CommonData["vidana"] = doc.vidana;
            result.CommonData["NameKrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["NameFull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            result.CommonData["areg"] = adProwner != null ? adProwner.addr_full : "АДРЕС";
            result.CommonData["telefon"] = adProwner != null ? adProwner.telefon : "";
            result.CommonData["inn"] = ul?.inn;
            result.CommonData["ogrn"] = ul?.ogrn;
            result.CommonData["okpo"] = ul?.okpo;
            result.CommonData["LicNum"] = doc.nomdocstr;
            // GetValueOrDefault turns a null date into DateTime.MinValue instead of throwing, so
            // an empty date prints as the first day of year 1 in the current culture's format.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            result.CommonData["dateot"] = doc.dateot.GetValueOrDefault().ToShortDateString();
            result.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString();
            result.CommonData["regwork"] = ul?.regwork;

            // doc_status holds one value, so at most one of these three keys gets a date and a
            // basis; the other two get "-". For example, doc_status 16 gives LicStop "-", LicAnnul
            // "<dt_status> <osn_vidana>" and LicTermination "-".
            result.CommonData["LicStop"] = doc.doc_status == 21 ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana : "-";
            result.CommonData["LicAnnul"] = doc.doc_status == 16 ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana : "-";
            result.CommonData["LicTermination"] = doc.doc_status == 37 ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana : "-";
            // ifio comes from the current user held by ProgramContext, not from the document, and
            // date is the day of printing. The same document can therefore print differently
            // depending on who prints it and when.
            result.CommonData["ifio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["date"] = DateTime.Today.ToShortDateString();
            return result;
        }
    }
}
