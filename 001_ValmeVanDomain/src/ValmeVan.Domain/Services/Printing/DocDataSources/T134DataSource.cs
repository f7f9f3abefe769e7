/*
 * Fills the CommonData fields of a print template from one mgo_doc record. The document's
 * ParentUid leads to an mgo_ul record, and from that record come the newest active address, the
 * head from mgo_kli and the mgo_uvd record whose workers give the signer name. Each lookup after
 * the document depends on the one before it, so a missing ul leaves the address, head and uvd null
 * and their fields blank or null. The wording is picked from pr_task and tipdoc, then stored with
 * the current user's name and phone and two dates.
 */
using System;
using System.Linq;
using System.Data.Entity;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T134DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T134DataSource(BellatorContext context)
        {
            _context = context;
        }

        #region Implementation of ITemplateDataSource

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            // AsNoTracking reads the rows without attaching them to the context. When no document
            // matches, the new result is returned with none of these keys set.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Of the ul's addresses with tip 1 or 3 and pr_status 1, the one with the latest
            // dateot wins. For example, two matches dated a year apart give the newer one's
            // addr_full.
            var address = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var rukovod = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // With no uvd, Where(s => false) produces an empty list. The FirstOrDefault calls
            // below then return null and lrrfio becomes an empty string instead of throwing.
            var workersU = (uvd == null ? _context.mgo_workers.AsNoTracking().Where(s => false) : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)).ToList();

            var itBellator = workersU.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            var itZam = workersU.FirstOrDefault(s => s.tip == 20 && s.arc != true);      

            var act1 = "ДЕЙСТВИЕ1";
            // Any pr_task other than 2, 3 and 4 keeps the placeholder text in act1, so an
            // unhandled task shows up in the printed output.
            switch (doc.pr_task)
            {
                case 2:
                    act1 = "об оформлении";
                    break;
                case 3:
                    act1 = "о продлении срока действия";
                    break;
                case 4:
                    act1 = "о переоформлении";
                    break;
            }
            var activity = "КАКУЮ";
            var rukdolg = "";
            var ulnamekrat = "";
            var ulnamefull = "";
            // Only tipdoc 8 fills the head's title and the organization names; with a missing ul
            // the names fall back to a fixed text. Every other type leaves these as empty strings,
            // and any type other than 8 and 39 also keeps the activity placeholder.
            switch (doc.tipdoc)
            {
                case 8:
                    activity = "охранную";
                    rukdolg = "Генеральному директору";
                    ulnamekrat = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namekrat;
                    ulnamefull = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namefull;
                    break;
                case 39:
                    activity = "детективную";
                    break;
            }
            result.CommonData["act1"] = act1;
            result.CommonData["activity"] = activity;
            result.CommonData["lrrfio"] = itBellator == null ? "" : itBellator.GetIOFam();
            result.CommonData["rukdolg"] = rukdolg;
            result.CommonData["rukfio"] = rukovod?.GetFIO();
            result.CommonData["rukfamio"] = rukovod?.GetFamIO();
            result.CommonData["ulnamekrat"] = ulnamekrat;
            result.CommonData["ulnamefull"] = ulnamefull;
            result.CommonData["uladres"] = address?.addr_full;
            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            result.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            // datedo is today plus 30 days in the current culture's short date pattern, while date
            // uses the long pattern.
            result.CommonData["datedo"] = DateTime.Today.AddDays(30).ToShortDateString();
            result.CommonData["date"] = DateTime.Today.ToLongDateString();

            result.CommonData["vhod"] = doc.GetOsnDocND();

            return result;
        }

        #endregion
    }
}
