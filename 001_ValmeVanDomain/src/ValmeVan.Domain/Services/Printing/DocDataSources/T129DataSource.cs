/*
 * Fills the print-template data for a decision on a document. It uses the same
 * document-to-client-to-unit-to-worker lookup chain, with each step skipped once a record is
 * missing. The wording of the decision is chosen from the document's pr_task. The template also
 * gets the source document reference, the unit head, the current user as inspector and the
 * client's name and address. If the document is missing, an empty result is returned.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T129DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T129DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return result;
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var addr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var ip = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Today's date in the long format of the current culture.
            result.CommonData["date"] = DateTime.Today.ToLongDateString();
            var act1 = "в выдаче удостоверения";
            var act2 = "о выдаче удостоверения";
            // pr_task is compared as text, so the values 3, 4 and 8 each replace both phrases with
            // their own pair. Any other value keeps the default pair, and at most one branch can
            // match.
            if (doc.pr_task.ToString() == "3") { act1 = "в продлении срока действия удостоверения"; act2 = "о продлении срока действия удостоверения"; }
            if (doc.pr_task.ToString() == "4") { act1 = "во внесении изменений в удостоверение"; act2 = "о внесении изменений в удостоверение"; }
            if (doc.pr_task.ToString() == "8") { act1 = "в выдаче дубликата удостоверения"; act2 = "о выдаче дубликата удостоверения"; }
            result.CommonData["act1"] = act1;
            result.CommonData["act2"] = act2;
            // Builds the reference as the source number, " от " and the source date. A null
            // osn_datedoc prints as DateTime.MinValue.
            result.CommonData["vhod"] = doc.osn_nomdocstr + " от " + doc.osn_datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["lrrdolg"] = ip?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrfio"] = ip?.GetFamIO();
            // Joins the current user's position, the unit name, rank and initials with surname.
            // Null parts become empty strings but their separating spaces stay.
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            // The null-conditional calls leave these keys null when no client was found.
            result.CommonData["zfio"] = kli?.GetFIO();
            result.CommonData["zfamio"] = kli?.GetFamIO();
            result.CommonData["zareg"] = addr?.addr_full;
            return result;
        }
    }
}
