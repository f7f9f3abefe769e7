/*
 * Builds the printable field set for one document, looked up by its uidoc, and fills in ready-made
 * text where related records are missing. The document's ParentUid leads to an mgo_ul record.
 * Through that record the method finds an address, a head person, the newest type-8 document, and
 * two mgo_uvd records with their workers. Every read uses AsNoTracking, so nothing loaded is
 * change-tracked by the context. The last step joins the document's mgo_kxo_or rows into one
 * sentence stored under "or1".
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Template data source that reads from the shared BellatorContext and does not keep any result
    /// between calls.
    /// </summary>
    public class T92DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T92DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables, with no CommonData keys, when no document has the
        /// given uidoc.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables rs = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return rs;
            }
            mgo_workers ispolzvan = null;
            mgo_address uadresoc = null;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Takes the address with the latest dateot among records of tip 1 or 3 that have
            // pr_status 1.
            var uadres = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var lic = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            // Prefers the newest type-8 document with doc_status 1 and falls back to the newest
            // one of any status.
            if (lic == null)
            {
                lic = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
            }

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The workers are loaded into memory once, and both searches below run over that list.
            // The test arc != true also accepts a null arc.
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            var rukles = workers.FirstOrDefault((s) => (s.tip == 4) && (s.arc != true));
            var rukspv = workers.FirstOrDefault((s) => (s.tip == 7) && (s.arc != true));
            var komu_uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            // The worker and the tip-16 address come from the mgo_uvd named by UidUvdlicens, not
            // from the one named by UidUvd.
            if (komu_uvd != null)
            {
                ispolzvan = _context.mgo_workers.AsNoTracking().FirstOrDefault(s => s.UidUvd == komu_uvd.UidUvd && s.tip == 4);
                uadresoc = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                    .FirstOrDefault(s => s.tip == 16 && s.ParentUid == komu_uvd.UidUvd && s.pr_status == 1);
            }
            string or = "";
            rs.CommonData["kdolg"] = "Должность";
            if (ispolzvan != null)
            {
                // ispolzvan is set only inside the komu_uvd block, so komu_uvd is not null here.
                rs.CommonData["kdolg"] = ispolzvan.dolg_dp + " " + komu_uvd.name_bellator;
            }
            rs.CommonData["kzvan"] = "Звание";
            if (ispolzvan != null)
            {
                rs.CommonData["kzvan"] = ispolzvan.zvan_dp;
            }
            rs.CommonData["kfio"] = "ФИО";
            if (ispolzvan != null)
            {
                rs.CommonData["kfio"] = ispolzvan.GetFamIO_DP();
            }

            rs.CommonData["kadres"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            if (uadresoc != null)
            {
                rs.CommonData["kadres"] = uadresoc.addr_full;
            }

            // A null date prints as the default DateTime formatted in the current culture, not as
            // an empty string.
            rs.CommonData["ishdate"] = (doc.anul_datedoc ?? new DateTime()).ToShortDateString();
            rs.CommonData["ishnum"] = doc.anul_nomdocstr;
            rs.CommonData["namekrat"] = (ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ");
            rs.CommonData["namefull"] = (ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ");
            rs.CommonData["rukfio"] = (uruk != null ? uruk.GetFIO() : "РУКОВОДИТЕЛЬ");
            rs.CommonData["uadres"] = (uadres != null ? uadres.addr_full : "АДРЕС");
            rs.CommonData["lpr"] = doc.GetDocSND();
            rs.CommonData["lprsrok"] = (doc.datedo ?? new DateTime()).ToShortDateString();
            // Without a type-8 document, the date and number fields are empty strings instead of
            // placeholders.
            rs.CommonData["datedo"] = (lic == null ? "" : (lic.datedo ?? new DateTime()).ToShortDateString());
            rs.CommonData["inn"] = ul?.inn;
            rs.CommonData["ogrn"] = ul?.ogrn;
            rs.CommonData["okpo"] = ul?.okpo;
            rs.CommonData["LicNum"] = (lic != null ? lic.nomdocstr : "");
            rs.CommonData["datedoc"] = (lic == null ? "" : (lic.datedoc ?? new DateTime()).ToLongDateString());
            rs.CommonData["lrrdolg"] = (rukles != null ? rukles.dolg : "");
            rs.CommonData["lrrzvan"] = (rukles != null ? rukles.zvan : "");
            rs.CommonData["lrrfio"] = (rukles != null ? rukles.GetIOFam() : "");
            bool end = true;
            or = "- ";
            int i = 0;
            // Each row here costs two more queries, one for the code and one for its dictionary
            // entry. If slovs is null, the text still gets the count but no name.
            foreach (var q in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList())
            {
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == q.code_gun);
                var slovs = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && s.valsl == codeGun.kindgun_code);
                // The counter i is shared by both loops, so commas keep running across them. For
                // example, a row with code_gun 30 and kolp 2, then a row with code_gun 1 and kolp
                // 5, give "- <desc> <name1> в количестве 2 (…) единиц, <name2> в количестве 5 (…)
                // единиц".
                if (i == 0)
                {
                    or += slovs != null ? slovs.rdesc.ToLower() + " " + q.orname : "";
                }
                else
                {
                    or += ", " + (slovs != null ? slovs.rdesc.ToLower() + " " + q.orname : "");
                }
                i++;
                or += " в количестве " + (q.kolp ?? 0);
                or += " (" + RusNumbers.RusSpelledOut(q.kolp ?? 0, end) + ") единиц";
            }
            // Rows with code_gun 1 add only their orname, with no dictionary description in front.
            // Rows with codes 2 to 23 are not listed at all.
            foreach (var q in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList())
            {
                
                if (i == 0)
                {
                    or += q.orname;
                }
                else
                {
                    or += ", " + q.orname;
                }
                i++;
                or += " в количестве " + (q.kolp ?? 0);
                or += " (" + RusNumbers.RusSpelledOut(q.kolp ?? 0, end) + ") единиц";
            }

            // With no matching rows, the value is just the "- " prefix.
            rs.CommonData["or1"] = or;

            return rs;
        }
    }
}
