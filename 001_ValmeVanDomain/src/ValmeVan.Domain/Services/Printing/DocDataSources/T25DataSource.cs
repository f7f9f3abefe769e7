/*
 * Builds print data for one document: a few header values in CommonData plus a numbered table of
 * kxo_or rows. Only rows with sostor 0 are included, sorted by orname. The lookup chain and early
 * empty returns follow the same doc, kxo, ul, uvd path as the other data sources. Reads use
 * AsNoTracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T25DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T25DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables rez = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null)
            {
                return rez;
            }

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (kxo == null)
            {
                return rez;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adrlrr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The list is null when there is no uvd, which is why the next line uses the
            // null-conditional call.
            var listworkers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            var kad = listworkers?.FirstOrDefault(s => s.tip == 4 && !(s.arc == true));
            var om = _context.mgo_kxo_or.AsNoTracking().OrderBy(o => o.orname).Where(w => w.UidKxo == kxo.UidKxo && w.sostor == 0).ToList();

            // A missing datedoc becomes DateTime.MinValue through GetValueOrDefault and is printed
            // as that date rather than left blank. The same applies to datedo below.
            rez.CommonData["rxinum"] = doc.seria+" № "+doc.nomdocstr+" от "+ doc.datedoc.GetValueOrDefault().ToShortDateString()+"г.";
            rez.CommonData["ulname"] = ul?.namekrat;
            rez.CommonData["kxoname"] = kxo.kxo_name;
            rez.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString()+"г.";
            // When neither kad nor uvd is found, this value is a single space.
            rez.CommonData["uvddolg"] = kad?.dolg+" "+ uvd?.name_bellator;
            rez.CommonData["uvdfio"] = kad?.GetIOFam();
            
            var ot1 = new PrintDataTable();
            // The table is registered under the same key as its first column.
            rez.Tables["T1c1"] = ot1;
            int a = 1;
            foreach (var item in om)
            {
                var or1=new PrintDataRow();
                // Row numbers start at 1 and follow the orname ordering of om.
                or1["T1c1"] = a++;
                // The match ignores case because of ToLower. For a matching row, kolp is appended;
                // for example, orname "X" with kolp 50 gives "X, 50 шт.".
                if (item.orname.ToLower().Contains("патрон"))
                {
                    or1["c2"] = item.orname + ", " + item.kolp.ToString() + " шт.";
                }
                else
                {
                    or1["c2"] = item.orname;
                }
                
                or1["c31"] = item.gw_orug;
                or1["c4"] = item.orseria + " " + item.ornomer;
                // The licence text is filled only when licnom is not blank. A missing licdate
                // prints as DateTime.MinValue.
                or1["c51"] = !string.IsNullOrWhiteSpace(item.licnom) ? item.licnom + " от " + item.licdate.GetValueOrDefault().ToShortDateString() : "";
                ot1.Rows.Add(or1);
            }
            return rez;
        }
    }
}
