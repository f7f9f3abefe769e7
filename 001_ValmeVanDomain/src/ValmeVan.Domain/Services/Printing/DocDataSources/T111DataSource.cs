/*
 * Builds the field values for one print template from a document row and its related records. It
 * looks up the document, its parent organisation, that organisation's address, head person and
 * licence, and the responsible worker, then writes each as a string into CommonData. Missing
 * records give placeholder text or empty strings. Two loops over the document's item rows build
 * one summary string, with each quantity written both as digits and spelled out in words. That
 * string is stored under both or1 and or2.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T111DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T111DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var res = new PrintDataWithTables();
            // No tracking is used because the rows are only read to format text and are never
            // saved back.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // If the document is missing, the result is returned with no CommonData keys at all,
            // so the template gets no values.
            if (doc == null) return res;
            //ПРЕДПРИЯТИЕ
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            //АДРЕС
            var ulad = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s=>s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl
                                                                                                             && (s.tip == 2
                                                                                                                 ||
                                                                                                                 s.tip ==
                                                                                                                 3) &&
                                                                                                             s.pr_status ==
                                                                                                             1);
            //ГРАЖДАНИН
            var emt = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            //инфо о действующей лицензии
            var cg = ul == null ? null : _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 8
                                     && s.doc_status == 1
                                     && s.ParentUid == ul.UidUl);

            // This is the fallback when no licence row has status 1: the newest type-8 document
            // for the organisation is taken whatever its status.
            if (cg == null && ul != null)
                cg = _context.mgo_doc.AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(s => s.tipdoc == 8
                                         && s.ParentUid == ul.UidUl);
            var or = cg;
            //Ответственное лицо
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // A missing record here gives an always-false filter, which yields an empty list, so
            // the lookups below return null rather than failing.
            var workers = (uvd == null ? _context.mgo_workers.AsNoTracking().Where(s => false) : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)).ToList();
            // The first worker of the object type that is not archived is chosen. An arc value of
            // null counts as not archived because the test is != true.
            var lrrwo = workers.FirstOrDefault(s => s.tip == (int) OtvUvdTip.Лицо_от_объекта
                                                    && s.arc != true);
            var lrrwf = workers.FirstOrDefault(s => s.tip == (int) OtvUvdTip.Лицо_от_филиала
                                                    && s.arc != true);
            var or1 = "";
            // A null document date becomes DateTime.MinValue before formatting, so a date still
            // prints.
            res.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            res.CommonData["vhod1"] = doc.osn_nomdocstr;
            res.CommonData["ulname"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            res.CommonData["zfio"] = emt != null ? emt.GetFIO() : "ГРАЖДАНИН";
            // Address and phone are joined with a fixed separator. If ulad exists but telefon is
            // null, the text ends after the separator.
            res.CommonData["zadres"] = ulad != null ? ulad.addr_full + ", тел. " + ulad.telefon : "АДРЕС";
            res.CommonData["licnum"] = or != null ? or.nomdocstr : ""; //ЛЦ №
            // Licence dates that are null print as DateTime.MinValue. They are empty only when no
            // licence row was found at all.
            res.CommonData["licdateot"] = or != null ? or.dateot.GetValueOrDefault().ToShortDateString() : "";
            res.CommonData["licdatedo"] = or != null ? or.datedo.GetValueOrDefault().ToShortDateString() : "";
            res.CommonData["licvidana"] = or != null ? or.vidana : "";
            res.CommonData["lrrdolg"] = lrrwo != null ? lrrwo.dolg : "";
            res.CommonData["lrrzvan"] = lrrwo != null ? lrrwo.zvan : "";
            res.CommonData["lrrfio"] = lrrwo != null ? lrrwo.GetIOFam() : "";

            bool pada = true;
            // The summary always starts with "- ", even when neither loop adds anything.
            or1 = "- ";
            int j = 0;

            // The first loop takes item rows whose code_gun is above 23. Each row's kind text
            // comes from dictionary 7030 through the row's gun-code record.
            foreach (var o in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc 
            && o.code_gun>23).ToList())
            {
                {
                   
                var cg1 = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == o.code_gun );
                var sl = _context.mgo_slov.AsNoTracking().FirstOrDefault(s=>s.nomsl==7030 && s.valsl==cg1.kindgun_code);

                // j counts the items already added, so only the first one goes in without a
                // leading ", ".
                if (j == 0)
                {
                    // If no dictionary entry matches, the kind text and the name are both left
                    // out, but the quantity suffix is still added.
                    or1 = or1 + (sl!=null?sl.rdesc.ToLower() +" " +o.orname : "");
                }
                else
                {
                    or1 = or1 + ", " + (sl != null ? sl.rdesc.ToLower()+" "+ o.orname : "");
                }
                
            }
                j++;

                // Example: one row with kind text "X", name "N" and kolp 3 gives "- x N - 3 (…)
                // ед.". The bracket holds RusNumbers' spelling of 3, and kolp null becomes 0.
                or1 = or1 + " - " + o.kolp.GetValueOrDefault() + " (" + (RusNumbers.RusSpelledOut((decimal) o.kolp.GetValueOrDefault(), pada)) + ") ед.";
            }


            // The second loop adds rows with code_gun 1, by name only. j carries over from the
            // first loop, so these items get a ", " prefix if any earlier item was written.
            foreach (
                var o in
                _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun==1).ToList())
            {
                if (j == 0)
                {
                    or1 = or1 + o.orname;
                }
                else
                {
                    or1 = or1 + ", " + o.orname;
                }
                j++;
                or1 = or1 + " - " + o.kolp.GetValueOrDefault() + " (" + (RusNumbers.RusSpelledOut((decimal) o.kolp.GetValueOrDefault(), pada)) + ") ед.";
            }


            // Both keys get the same text, so the template can show it in two places.
            res.CommonData["or1"] = or1;
            res.CommonData["or2"] = or1;

            return res;
        }

    }
}
