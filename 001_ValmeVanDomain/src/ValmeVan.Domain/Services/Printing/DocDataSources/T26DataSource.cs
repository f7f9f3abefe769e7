/*
 * Builds the data for a print template from one document. It loads the document by id, follows its
 * parent record to a linked organisation, then to that organisation's address, two people and a
 * related department with its address and one worker. Names, addresses and the document's dates go
 * into CommonData keys. It then fills two tables, T1c1 and T2c1, with the same rows: counts per
 * kind, then summed quantities per name. Every query uses AsNoTracking, so the context tracks none
 * of the loaded rows.
 */
using System.Linq;
using ValmeVan.Domain.Entities;
using System.Collections.Generic;
using ValmeVan.Domain.Models.General;
using System;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T26DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T26DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables pdWT = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // If either the document or its parent record is missing, the caller gets an empty
            // result with no keys or tables.
            if (doc == null)
            {
                return pdWT;
            }
            mgo_kxo kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (kxo == null)
            {
                return pdWT;
            }
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);
            // Takes the newest address by dateot, and only one with tip 1 or 3 and pr_status 1.
            var uladrU = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            var rukovod = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var rukovodkxo = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == kxo.UidKli);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The department's address and worker are looked up only when a department was found;
            // otherwise they stay null.
            var uvdadr = uvd != null ? _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(d => d.ParentUid == uvd.UidUvd) : null;
            // Loads all of the department's workers into memory, then picks the first with tip 4
            // whose arc is false or null.
            var uvdich = uvd != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true) : null;

            pdWT.CommonData["uvdname"] = uvd?.name_uvd;
            pdWT.CommonData["uvdadres"] = uvdadr?.addr_full;
            pdWT.CommonData["uvdfio"] = uvdich?.GetIOFam();

            pdWT.CommonData["ulname"] = ul?.namekrat;
            // Missing people give an empty string here, while the department keys above get null.
            pdWT.CommonData["rukfio"] = rukovod != null ? rukovod.GetFIO() : "";
            pdWT.CommonData["rukfamio"] = rukovod != null ? rukovod.GetFamIO() : "";
            pdWT.CommonData["kxootv"] = rukovodkxo != null ? rukovodkxo.GetFIO() : "";
            pdWT.CommonData["uladresu"] = uladrU?.addr_full;
            pdWT.CommonData["kxoadres"] = kxo?.kxo_name;
            pdWT.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
            // A null date becomes DateTime.MinValue through GetValueOrDefault, so the day prints
            // as "01" and the year as "0001".
            pdWT.CommonData["dd"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            pdWT.CommonData["dm"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            pdWT.CommonData["dy"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

            pdWT.CommonData["dd1"] = doc.datedo.GetValueOrDefault().ToString("dd");
            pdWT.CommonData["dm1"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            pdWT.CommonData["dy1"] = doc.datedo.GetValueOrDefault().ToString("yyyy");

            pdWT.CommonData["znum"] = doc.osn_nomdocstr;
            pdWT.CommonData["zd"] = doc.osn_datedoc.GetValueOrDefault().ToString("dd");
            pdWT.CommonData["zm"] = doc.osn_datedoc.GetValueOrDefault().GetRusMonthStr();
            pdWT.CommonData["zy"] = doc.osn_datedoc.GetValueOrDefault().ToString("yyyy");

            var kxoorProd = _context.mgo_kxo_or.AsNoTracking();
            var gungods = _context.mgo_gun_code.AsNoTracking();
            // Joins items with status 0 to their codes, keeps codes above 23 and groups them by
            // kind, so each group's count is the number of matching item rows.
            var resultT1 =
                (from o in kxoorProd join c in gungods on o.code_gun equals c.code_gun 
                 where o.UidKxo == kxo.UidKxo && o.sostor == 0 && c.code_gun > 23
                 group c by c.kindgun_code into g
                 select new { KindGun = g.Key, CurentGroup = g }).ToList();

            // Items with code 1 are grouped by their name instead, and their kolp quantities are
            // summed below.
            var gun = _context.mgo_kxo_or.AsNoTracking().Where(o => o.UidKxo == kxo.UidKxo && o.sostor == 0 && o.code_gun == 1).GroupBy(o => o.orname).Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();

            var count = 0;


            var res1 = new PrintDataTable();
            var res2 = new PrintDataTable();
            // Both tables are attached before any rows are added, so the rows filled in later
            // appear in the result.
            pdWT.Tables["T1c1"] = res1;
            pdWT.Tables["T2c1"] = res2;

            foreach (var o in resultT1)
            {
                var row1 = new PrintDataRow();
                
                // Runs one lookup per kind group against dictionary 7030; if there is no entry,
                // the first column is null.
                var sl = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == o.KindGun);
                row1["T1c1"] = sl?.rdesc;
                
                count = o.CurentGroup.Count();
                row1["c2"] = count.ToString();
                // The count is written twice, as digits in c2 and spelled out in words in
                // parentheses in c3.
                row1["c3"] = "(" + RusNumbers.RusSpelledOut(count, true) + ")";
                res1.Rows.Add(row1);
            }
            foreach (var o in gun)
            {               
                var row1 = new PrintDataRow();
                
                row1["T1c1"] = o.OrName;
                // Sum over a nullable field skips nulls, so kolp values 2, null and 3 give 5.
                count = o.CurentGroup.Sum(k => k.kolp).Value;
                row1["c2"] = count.ToString();
                row1["c3"] = "(" + RusNumbers.RusSpelledOut(count, true) + ")";
                res1.Rows.Add(row1);

            }
            // The second table repeats the same rows, but its first column key is T2c1 rather than
            // T1c1.
            foreach (var o in resultT1)
            {               
                var row1 = new PrintDataRow();
                
                var sl = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == o.KindGun);
                row1["T2c1"] = sl?.rdesc;
                count = o.CurentGroup.Count();
                row1["c2"] = count.ToString();
                row1["c3"] = "(" + RusNumbers.RusSpelledOut(count, true) + ")";
                res2.Rows.Add(row1);
            }
            foreach (var o in gun)
            {
             
                var row1 = new PrintDataRow();
                
                row1["T2c1"] = o.OrName;
                count = o.CurentGroup.Sum(k => k.kolp).Value;
                row1["c2"] = count.ToString();
                row1["c3"] = "(" + RusNumbers.RusSpelledOut(count, true) + ")";
                res2.Rows.Add(row1);
            }

            return pdWT;
        }
    }
}
