/*
 * Fills the CommonData fields for one printed document. It loads the document by id and the
 * organisation that its ParentUid points to. From that organisation it takes the latest active
 * address, the head (NachUidKli) and the linked unit, and it adds fields about the current user.
 * The "or1" field is a single running text that lists the document's item rows, each with its
 * count and that count spelled out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T90DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T90DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var ret = new PrintDataWithTables();

            // The query is read-only. If no document matches, an empty result is returned, so the
            // template prints with no data.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return ret;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // This takes the address with the latest dateot among active (pr_status 1) rows of tip
            // 2 or 3. Every lookup that depends on ul stays null when ul is missing, and the
            // fields below then fall back to placeholder texts.
            var adres = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var rukovoditel = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            var komu = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            var ths = "";

            ret.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();

            // A missing unit makes komu?.name_bellator null, which concatenation turns into an
            // empty string, so only the position and a trailing space remain.
            ret.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + komu?.name_bellator;
            ret.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            ret.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            ret.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();

            ret.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            ret.CommonData["zfio"] = rukovoditel != null ? rukovoditel.GetFIO() : "ГРАЖДАНИН";
            ret.CommonData["zadres"] = adres != null ? adres.addr_full + ", тел. " + adres.telefon : "АДРЕС";
            ret.CommonData["vhod1"] = doc.osn_nomdocstr;

            var genderMale = true;

            ths = "- ";

            // Rows with code_gun above 23 are listed first. Each is prefixed by its lowercased
            // kind description, found through the gun code's kindgun_code in dictionary 7030.
            var vots = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();

            // j counts items across both loops, so the ", " separator goes before every item
            // except the very first, even when that first item comes from the second query.
            var j = 0;

            foreach (var o in vots)
            {
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(g => g.code_gun == o.code_gun);
                var s = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7030 && d.valsl == codeGun.kindgun_code);
                
                if (j == 0)
                {
                    // When no dictionary entry is found, the kind and name are left out, but the
                    // count below is still appended.
                    ths += s != null ? s.rdesc.ToLower() + " " + o.orname : "";
                }
                else
                {
                    ths = ths + ", " + (s != null ? s.rdesc.ToLower() + " " + o.orname : "");
                }

                j++;
                // A null kolp prints as 0. Example: row A (kind "x", kolp 3) followed by row B
                // from the second query (kolp 2) gives "- x A в количестве 3 (…) единиц, B в
                // количестве 2 (…) единиц".
                ths = ths + " в количестве " + o.kolp.GetValueOrDefault();
                ths = ths + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), genderMale) + ") единиц";
            }

            // Rows with code_gun equal to 1 follow, listed by name only, with no kind lookup.
            var vot2 = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList();

            foreach (var o in vot2)
            {
                if (j == 0)
                {
                    ths += o.orname;
                }
                else
                {
                    ths = ths + ", " + o.orname;
                }

                j++;
                ths = ths + " в количестве " + o.kolp.GetValueOrDefault();
                ths = ths + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), genderMale) + ") единиц";
            }

            ret.CommonData["or1"] = ths;

            return ret;
        }
    }
}
