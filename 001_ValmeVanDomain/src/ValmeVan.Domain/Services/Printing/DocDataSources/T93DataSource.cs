/*
 * Assembles the field values that fill a print template for one document. It loads the document by
 * id, then the organisation that owns it (ParentUid), and through that organisation the latest
 * active address, the head client and the department with its workers. It writes the current
 * user's details, the organisation, the address and the document numbers into CommonData. It then
 * builds the "or1" list of items from mgo_kxo_or rows in two passes. Any record that is not found
 * is replaced with fixed placeholder text.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Лицензия на приобретение огнестрельного оружия
    /// </summary>
    public class T93DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T93DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables if the document does not exist. When the
        /// organisation is missing, every lookup that depends on it is skipped, so the keys fall
        /// back to their placeholder strings.
        /// </summary>
        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            PrintDataWithTables ret = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return ret;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Takes the row with the latest dateot among this organisation's addresses that have
            // tip 2 or 3 and pr_status 1.
            var uaddr = ul != null ? _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1) : null;
            var ruk = ul != null ? _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli) : null;
            var bellatorUvd = ul != null ? _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd) : null;
            // With no department, Where(s => false) yields an empty list, so the worker searches
            // below return null instead of throwing.
            var workers = (bellatorUvd != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == bellatorUvd.UidUvd) : _context.mgo_workers.AsNoTracking().Where(s => false)).ToList();

            var zdgl = workers.FirstOrDefault(s => s.tip == 4 && s.arc != true);
            var ofpb = workers.FirstOrDefault(s => s.tip == 7 && s.arc != true);
            ret.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            // With no department, the null-conditional yields null, which string concatenation
            // treats as empty, so only the user's position and a trailing space remain.
            ret.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + bellatorUvd?.name_bellator;
            ret.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            ret.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            ret.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            ret.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            var ruc = ruk;

            ret.CommonData["zfio"] = ruc != null ? ruc.GetFIO() : "ГРАЖДАНИН";
            ret.CommonData["rukfamio"] = ruc != null ? ruc.GetFamIO() : "ГРАЖДАНИН";
            // A null telefon still leaves the ", тел. " suffix in the address text.
            ret.CommonData["zadres"] = uaddr != null ? uaddr.addr_full + ", тел. " + uaddr.telefon : "АДРЕС";
            ret.CommonData["vhod1"] = doc.osn_nomdocstr;
            ret.CommonData["vhod2"] = doc.GetOsnDocND();
            ret.CommonData["LicNum"] = doc.GetDocSND();
            
            // Both loops share appendOrCount, so ", " is placed only before items that are not
            // first across both passes. For example, one row with code_gun > 23 and quantity 2,
            // followed by one row with code_gun 1 and quantity 1, gives "- <label> <name> в
            // количестве 2 (<spelled 2>) единиц, <name> в количестве 1 (<spelled 1>) единиц".
            string commonTextOr = "- ";
            var appendComma = true;
            var appendOrCount = 0;
            // Runs two more queries for each row: the gun code, then its dictionary entry.
            foreach (var znlrr in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList())
            {
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == znlrr.code_gun);
                // If either lookup finds nothing, the label and name are left out, but the
                // separator and the quantity are still appended.
                var label = codeGun != null ? _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == codeGun.kindgun_code) : null;
                if (appendOrCount == 0)
                {
                    commonTextOr += label != null ? (label.rdesc.ToLower() + " " + znlrr.orname) : "";
                }
                else
                {
                    commonTextOr += ", " + (label != null ? (label.rdesc.ToLower() + " " + znlrr.orname) : "");
                }

                appendOrCount++;
                // A null kolp is printed as 0.
                commonTextOr += " в количестве " + znlrr.kolp.GetValueOrDefault();
                commonTextOr += " (" + RusNumbers.RusSpelledOut(znlrr.kolp.GetValueOrDefault(), appendComma) + ")" + " единиц";
            }

            // Rows in the second pass are listed by orname alone, without a dictionary label.
            foreach (var znlrr in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList())
            {
                if (appendOrCount == 0)
                {
                    commonTextOr += znlrr.orname;
                }
                else
                {
                    commonTextOr += ", " + znlrr.orname;
                }

                appendOrCount++;
                commonTextOr += " в количестве " + znlrr.kolp.GetValueOrDefault();
                commonTextOr += " (" + RusNumbers.RusSpelledOut(znlrr.kolp.GetValueOrDefault(), appendComma) + ")" + " единиц";
            }

            ret.CommonData["or1"] = commonTextOr;
            return ret;
        }
    }
}
