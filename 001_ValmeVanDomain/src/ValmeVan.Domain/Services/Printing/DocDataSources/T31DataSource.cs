/*
 * Fills the print-template data for one document chosen by uidoc. The chain runs from the document
 * to the person it belongs to (ParentUid), then to that person's mgo_ul row and its unit, and
 * finally to one worker of that unit. The result combines these with the user stored in
 * ProgramContext.CurrentUser. Only a missing document returns an empty result. Any other missing
 * link becomes null, and the values that depend on it print as null or blank.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T31DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T31DataSource(BellatorContext context)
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
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var bellator = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // All of the unit's workers are loaded into memory first. The first one with tip 4 is
            // then chosen, provided arc is not true, so a null arc counts as not archived.
            var lrrv = bellator == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == bellator.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && !(s.arc == true));
            result.CommonData["date"] = System.DateTime.Today.ToShortDateString();
            result.CommonData["vhod"] = doc.nomdocstr + " от " + doc.datedoc.GetValueOrDefault().ToShortDateString();
            // With no worker and no unit found, this value is a single space.
            result.CommonData["lrrdolgdp"] = lrrv?.dolg_dp + " " + bellator?.name_bellator;
            result.CommonData["lrrzvandp"] = lrrv?.zvan_dp;
            result.CommonData["lrrfiodp"] = lrrv?.GetIOFam_DP();
            // CurrentUser is dereferenced without a null check, so it must be set before this
            // method runs.
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + bellator?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + bellator?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["fio"] = kli?.GetFIO();
            // A null kli gives null here, while a null birthday gives the default DateTime's date.
            result.CommonData["dr"] = kli?.birthday.GetValueOrDefault().ToShortDateString();
            var adr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli);//регистрация
            result.CommonData["areg"] = adr?.addr_full;

            return result;
        }
    }
}
