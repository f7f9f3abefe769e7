/*
 * Builds the print data for one document: scalar fields in CommonData and four single-column
 * tables that all receive the same item lines. It loads the document by uid, then the organisation
 * that is its parent, that organisation's address and head, the unit the organisation belongs to,
 * and that unit's address and head. Each later lookup is skipped once an earlier one returns null,
 * and fixed placeholder text fills some of the fields that are then missing. Item lines come from
 * mgo_kxo_or rows of the same document in two passes.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using System.Data.Entity;
using System.Linq;
using System.ServiceModel;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing;
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public  class T74DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Set once in the constructor and shared by every query of GetTempladeData.
        /// </summary>
        private readonly BellatorContext _context;
        public T74DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var res = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // With no matching document the caller gets an empty result with no fields or tables.
            if (doc == null) return res;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ulAdr = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var ulRuk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var uvdAdr = uvd == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the unit are loaded into memory before filtering, and a null arc
            // counts as not archived.
            var uvdRuk = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            // Параметры
            res.CommonData["ClrrName"] = uvd?.name_uvd;
            res.CommonData["ClrrAdres"] = uvdAdr?.addr_full;
            res.CommonData["ClrrRuk"] = uvdRuk?.GetFamIO();
            // For example, namekrat "X" with address "Y" gives "X, Y"; without an address it gives
            // "X, АДРЕС"; without an organisation the whole field is "ПРЕДПРИЯТИЕ".
            res.CommonData["ulNameAdres"] = ul != null ? (ul.namekrat + (", " + (ulAdr != null ? ulAdr.addr_full : "АДРЕС"))) : "ПРЕДПРИЯТИЕ";
            res.CommonData["ulRuk"] = ulRuk != null ? ulRuk.GetFIO() : "РУКОВОДИТЕЛЬ";
            res.CommonData["inspFio"] = ProgramContext.CurrentUser.GetFamIO();
            // A null datedoc falls back to DateTime.MinValue, so the day prints as "01" and the
            // year as "0001".
            res.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            res.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            res.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            res.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            res.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            res.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            res.CommonData["otvFio"] = ulRuk != null ? ulRuk.GetFamIO() : "ОТВЕТСТВЕННЫЙ";
            res.CommonData["Kuda"] = doc.osn_vidana;
            res.CommonData["Action"] = doc.anul_vidana;
            res.CommonData["vhod"] = "№ " + doc.GetOsnDocND();

            // The first pass takes rows whose code_gun is above 23, one printed line per row.
            var ww = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun >23).ToList();
            // The second pass takes rows whose code_gun equals 1, grouped by orname. The grouping
            // runs when ToList materialises the groups on the next line.
            var cnt = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).GroupBy(o => o.orname);
            var gr = cnt.Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();

            // Passed unchanged to every RusSpelledOut call in both loops.
            var isMan = true;

            var eny = 0;
            var ea = new PrintDataTable();
            var eb = new PrintDataTable();
            var ec = new PrintDataTable();
            var ed = new PrintDataTable();
            // Each table is registered under the same key as the single column its rows fill, so
            // the template finds table and column by one name.
            res.Tables["T1c1"] = ea;
            res.Tables["T2c1"] = eb;
            res.Tables["T3c1"] = ec;
            res.Tables["T4c1"] = ed;
            foreach (var o in ww)
            {
                var r = new PrintDataRow();
                var r2 = new PrintDataRow();
                var r3 = new PrintDataRow();
                var r4 = new PrintDataRow();
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == o.code_gun);
                // When no dictionary entry matches, au is null and the line starts with a space
                // instead of a description.
                var au  = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && s.valsl == codeGun.kindgun_code);
                eny = o.kolp.Value;
                // For example, orname "A" with kolp 3 yields "<description> A - 3 (<spelled-out
                // 3>) ед.".
                r["T1c1"] = $"{au?.rdesc.ToLower()} {o.orname} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r2["T2c1"] = $"{au?.rdesc.ToLower()} {o.orname} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r3["T3c1"] = $"{au?.rdesc.ToLower()} {o.orname} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r4["T4c1"] = $"{au?.rdesc.ToLower()} {o.orname} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                ea.Rows.Add(r);
                eb.Rows.Add(r2);
                ec.Rows.Add(r3);
                ed.Rows.Add(r4);
            }
            
            // These lines are appended after all lines from the first pass, so every table lists
            // the individual rows first and the grouped totals last.
            foreach (var g in gr)
            {
                var r = new PrintDataRow();
                var r2 = new PrintDataRow();
                var r3 = new PrintDataRow();
                var r4 = new PrintDataRow();
                // Sum over nullable values skips nulls, so two rows named "A" with kolp 2 and 3
                // print one line "A - 5 (...) ед.".
                eny = g.CurentGroup.Sum(k => k.kolp).Value;
                r["T1c1"] = $"{g.OrName} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r2["T2c1"] = $"{g.OrName} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r3["T3c1"] = $"{g.OrName} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                r4["T4c1"] = $"{g.OrName} - {eny} ({RusNumbers.RusSpelledOut(eny, isMan)}) ед.";
                ea.Rows.Add(r);
                eb.Rows.Add(r2);
                ec.Rows.Add(r3);
                ed.Rows.Add(r4);
            }
            return res;
        }
    }
}
