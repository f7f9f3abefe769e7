/*
 * Builds the CommonData fields of a print template for one mgo_doc record. Besides the
 * organization, address, head and signer data, it copies the document's own numbers, its validity
 * dates and its anul_ reference. The document is loaded first; its ParentUid leads to the mgo_ul
 * record, which gives the newest active address, the head from mgo_kli and the mgo_uvd record
 * whose workers supply the signer. Two phrase pairs come from pr_task, and tipdoc decides which of
 * the two organization name pairs is filled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T136DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T136DataSource(BellatorContext context)
        {
            _context = context;
        }

        #region Implementation of ITemplateDataSource

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            // Rows are read without tracking. A missing document returns the new result with none
            // of these keys set.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Among the ul's addresses with tip 1 or 3 and pr_status 1, the one with the latest
            // dateot is used.
            var address = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var rukovod = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Where(s => false) gives an empty list when there is no uvd, so itBellator is null
            // and lrrfio becomes an empty string.
            var workersU = (uvd == null ? _context.mgo_workers.AsNoTracking().Where(s => false) : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)).ToList();

            var itBellator = workersU.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            var itZam = workersU.FirstOrDefault(s => s.tip == 20 && s.arc != true);

            var act1 = "ДЕЙСТВИЕ1";
            var act2 = "ДЕЙСТВИЕ2";
            // Each handled pr_task sets act1 and act2 together so the two phrases match. Values
            // other than 2, 3, 4 and 8 keep both placeholders.
            switch (doc.pr_task)
            {
                case 2:
                    act1 = "о предоставлении лицензии";
                    act2 = "предоставлении";
                    break;
                case 3:
                    act1 = "о продлении срока действия лицензии";
                    act2 = "продлении срока действия";
                    break;
                case 4:
                    act1 = "о переоформлении лицензии";
                    act2 = "переоформлении";
                    break;
                case 8:
                    act1 = "о выдаче дубликата лицензии";
                    act2 = "выдаче дубликата";
                    break;
            }
            var activity = "КАКОЙ";
            var rukdolg = "";
            var ulnamekrat = "";
            var ulnamefull = "";
            var ulnamekrat1 = "";
            var ulnamefull1 = "";

            // For tipdoc 8 both name pairs get the ul names, or one fixed fallback when ul is
            // missing. For 39 only the pair ending in 1 is set, with a different fallback, and
            // rukdolg stays empty. For example, tipdoc 39 with a found ul gives an empty
            // ulnamekrat and ulnamekrat1 equal to ul.namekrat.
            switch (doc.tipdoc)
            {
                case 8:
                    activity = "охранной";
                    rukdolg = "Генеральному директору";
                    ulnamekrat = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namekrat;
                    ulnamefull = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namefull;
                    ulnamekrat1 = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namekrat;
                    ulnamefull1 = ul == null ? "ПРЕДПРИЯТИЕ" : ul.namefull;
                    break;
                case 39:
                    activity = "детективной";
                    ulnamekrat1 = ul == null ? "ЧД" : ul.namekrat;
                    ulnamefull1 = ul == null ? "ЧД" : ul.namefull;
                    break;
            }
            result.CommonData["act1"] = act1;
            result.CommonData["act2"] = act2;
            result.CommonData["activity"] = activity;
            result.CommonData["lrrfio"] = itBellator == null ? "" : itBellator.GetIOFam();
            result.CommonData["rukdolg"] = rukdolg;
            result.CommonData["rukfio"] = rukovod?.GetFIO();
            result.CommonData["rukfamio"] = rukovod?.GetFamIO();
            result.CommonData["ulnamekrat"] = ulnamekrat;
            result.CommonData["ulnamefull"] = ulnamefull;
            result.CommonData["ulnamekrat1"] = ulnamekrat1;
            result.CommonData["ulnamefull1"] = ulnamefull1;
            // The fixed text is used only when ul is missing; a found ul with a null inn passes
            // null through.
            result.CommonData["inn"] = ul == null ? "НЕТ ИНН" : ul.inn;
            result.CommonData["uladres"] = address?.addr_full;
            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            result.CommonData["itel"] = ProgramContext.CurrentUser.telefon;

            // GetValueOrDefault turns a null anul_datedoc into DateTime.MinValue, so that minimum
            // date is printed rather than a blank. The same holds for datedoc, dateot and datedo
            // below.
            result.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["ishnum"] = doc.anul_nomdocstr;

            result.CommonData["vhod"] = doc.GetOsnDocND();

            // datedoc uses the current culture's long date pattern, while the licence dates below
            // use the short one.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            result.CommonData["LicNumErul"] = doc.LicNumErul;
            result.CommonData["LicNum"] = doc.nomdocstr;
            result.CommonData["licdateot"] = doc.dateot.GetValueOrDefault().ToShortDateString();
            result.CommonData["licsrok"] = doc.datedo.GetValueOrDefault().ToShortDateString();

            return result;
        }

        #endregion
    }
}
