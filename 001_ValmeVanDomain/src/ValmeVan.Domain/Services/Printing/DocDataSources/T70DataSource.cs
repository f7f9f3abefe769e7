/*
 * Builds the print data for one document. It loads the document by its uidoc, then the mgo_ul
 * record named by the document's ParentUid, then that record's mgo_uvd along with their addresses
 * and heads, and writes them as named text fields in CommonData. It then fills four tables, T1c1
 * to T4c1, with the same lines: one per mgo_kxo_or row with code_gun above 23, followed by one per
 * distinct orname among rows with code_gun 1. Every query uses AsNoTracking, so nothing it reads
 * is attached to the context. Missing related records leave fields null or put fixed placeholder
 * words in their place.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T70DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T70DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();

            var doc = this._context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown uidoc returns the freshly created result with nothing added to it.
            if (doc == null) return result;

            var ul = this._context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Picks the address with the latest dateot among the ul's addresses whose tip is 2 or
            // 3 and whose pr_status is 1. It is null when there is no ul or nothing matches.
            var adres = ul == null ? null : this._context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var eoa = ul == null ? null : this._context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            var uvd = ul == null ? null : this._context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The uvd address takes the latest dateot with no tip or status filter, unlike the ul
            // address above.
            var adress = uvd == null ? null : this._context.mgo_address.AsNoTracking()
                .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the uvd are loaded first and then filtered in memory for the first
            // one with tip 4 whose arc is not true.
            var lrrds = uvd == null ? null : this._context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == 4 && s.arc != true);

           
            result.CommonData["ClrrName"] = uvd?.name_uvd; 
            result.CommonData["ClrrAdres"] = adress?.addr_full; 
            result.CommonData["ClrrRuk"] = lrrds?.GetFamIO();

            // Without a ul, the name, the name-and-address line and the head all fall back to
            // placeholder words. With a ul but no matching address, only the part after "namekrat,
            // " is a placeholder.
            result.CommonData["ulName"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["ulNameAdres"] = $"{(ul != null ? ul.namekrat + ", " + (adres != null ? adres.addr_full : "АДРЕС") : "ПРЕДПРИЯТИЕ")}";
            result.CommonData["ulRuk"] = eoa != null ? eoa.GetFIO() : "РУКОВОДИТЕЛЬ";

            // Reads the signed-in user from the static ProgramContext, which must be set before
            // this method runs.
            result.CommonData["inspFio"] = ProgramContext.CurrentUser.GetFamIO();

            // A missing datedoc becomes DateTime.MinValue through GetValueOrDefault, so d1 prints
            // "01" and y1 prints "0001". The same holds for datedo in d2 to y2.
            result.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            result.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

            result.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            result.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");

            // Uses the same head record as ulRuk, formatted with GetFamIO instead of GetFIO.
            result.CommonData["otvFio"] = eoa != null ? eoa.GetFamIO() : "ОТВЕТСТВЕННЫЙ";

            result.CommonData["fromPlace"] = doc.osn_vidana;
            result.CommonData["toPlace"] = doc.anul_vidana;
            result.CommonData["vhod"] = $"№ {doc.GetOsnDocND()}";

            // opts keeps each row with code_gun above 23 as its own line, while ems below groups
            // the code_gun 1 rows by orname. Rows with any other code_gun reach neither table.
            List<mgo_kxo_or> opts = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();

            var ems = (from o in _context.mgo_kxo_or.AsNoTracking()
                    where o.uidoc == doc.uidoc && o.code_gun == 1
                    group o by o.orname
                into g
                select new { OrName = g.Key, CurentGroup = g }).ToList();

            // isMale never changes, so every count is spelled out with isMale true. orCount is
            // reused as the current line's count in both loops.
            bool isMale = true;
            int orCount = 0;

            var orTable1 = new PrintDataTable();
            var orTable2 = new PrintDataTable();
            var orTable3 = new PrintDataTable();
            var orTable4 = new PrintDataTable();

            // Each table has one column whose key equals the table key, and all four receive
            // identical rows in the same order.
            result.Tables["T1c1"] = orTable1;
            result.Tables["T2c1"] = orTable2;
            result.Tables["T3c1"] = orTable3;
            result.Tables["T4c1"] = orTable4;

            foreach (var opt in opts)
            {
                var orRow1 = new PrintDataRow();
                var orRow2 = new PrintDataRow();
                var orRow3 = new PrintDataRow();
                var orRow4 = new PrintDataRow();

                // The kind word comes from two lookups. The mgo_gun_code row with this code_gun
                // supplies kindgun_code, and the mgo_slov entry with nomsl 7030 whose valsl, cast
                // to int, equals that code supplies rdesc.
                var codeGun = this._context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == opt.code_gun);
                var wpSlov = this._context.mgo_slov.AsNoTracking()
                    .FirstOrDefault(s => s.nomsl == 7030 && (int) s.valsl == codeGun.kindgun_code);

                // kolp must be set on each selected row for .Value to work. Example: rdesc "ABC",
                // orname "N" and kolp 3 give "abc N - 3 (…) ед.", with the spelled-out count
                // inside the parentheses. With no mgo_slov match, the line starts with a space.
                orCount = opt.kolp.Value;
                orRow1["T1c1"] =
                    $"{wpSlov?.rdesc.ToLower()} {opt.orname} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow2["T2c1"] =
                    $"{wpSlov?.rdesc.ToLower()} {opt.orname} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow3["T3c1"] =
                    $"{wpSlov?.rdesc.ToLower()} {opt.orname} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow4["T4c1"] =
                    $"{wpSlov?.rdesc.ToLower()} {opt.orname} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";

                orTable1.Rows.Add(orRow1);
                orTable2.Rows.Add(orRow2);
                orTable3.Rows.Add(orRow3);
                orTable4.Rows.Add(orRow4);
            }

            // Adds one line per distinct orname among the code_gun 1 rows, without a kind word,
            // after all the opts lines.
            foreach (var g in ems)
            {
                var orRow1 = new PrintDataRow();
                var orRow2 = new PrintDataRow();
                var orRow3 = new PrintDataRow();
                var orRow4 = new PrintDataRow();

                // Summing nullable kolp skips nulls and returns 0 when none has a value, so .Value
                // is always set. For example, kolp values 2, null and 3 give orCount 5.
                orCount = g.CurentGroup.Sum(k => k.kolp).Value;
                orRow1["T1c1"] =
                    $"{g.OrName} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow2["T2c1"] =
                    $"{g.OrName} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow3["T3c1"] =
                    $"{g.OrName} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";
                orRow4["T4c1"] =
                    $"{g.OrName} - {orCount} ({RusNumbers.RusSpelledOut(orCount, isMale)}) ед.";

                orTable1.Rows.Add(orRow1);
                orTable2.Rows.Add(orRow2);
                orTable3.Rows.Add(orRow3);
                orTable4.Rows.Add(orRow4);
            }

            return result;
        }
    }
}
