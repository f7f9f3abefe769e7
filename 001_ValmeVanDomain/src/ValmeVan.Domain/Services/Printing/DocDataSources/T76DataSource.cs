/*
 * Builds the data for one printable document, looked up by its uidoc. It walks from the document
 * to its parent mgo_kxo record, then to the linked mgo_ul record, that record's head, address and
 * mgo_uvd unit, the unit's address and one of its workers, and fills named CommonData fields. Two
 * tables, T1c1 and T2c1, then get identical rows: one row per mgo_kxo_or line with code_gun above
 * 23, then one row per orname group among lines with code_gun 1. Every query uses AsNoTracking, so
 * the context keeps nothing loaded here.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T76DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T76DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Fields whose record is missing stay null or become empty strings, so the template still
        /// gets every key.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var templData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // Returns an empty result, because every later lookup depends on the document's
            // ParentUid.
            if (doc == null)
            {
                return templData;
            }
            var Kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (Kxo == null)
            {
                return templData;
            }
            var UL = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == Kxo.UidUl);
            // Picks the newest active address (pr_status 1, tip 1 or 3) by dateot; when UL is null
            // no query runs.
            var ULP = UL == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == UL.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var UL_NACH = UL == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == UL.NachUidKli);
            var ISP = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == Kxo.UidKli);
            var UVD = UL == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == UL.UidUvd);
            var ADRUVD = UVD == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == UVD.UidUvd);
            // Loads all workers of the unit into memory, then takes the first with tip 4 that is
            // not marked archived.
            var UVDIsp = UVD == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == UVD.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            templData.CommonData["uvdname"] = UVD?.name_uvd;
            templData.CommonData["uvdadres"] = ADRUVD?.addr_full;
            templData.CommonData["uvdfio"] = UVDIsp?.GetIOFam();
            templData.CommonData["ulname"] = UL?.namekrat;
            // The head's names fall back to an empty string, while the fields above stay null when
            // their record is missing.
            templData.CommonData["rukfio"] = UL_NACH != null ? UL_NACH.GetFIO() : "";
            templData.CommonData["rukfamio"] = UL_NACH != null ? UL_NACH.GetFamIO() : "";
            templData.CommonData["uladresu"] = ULP?.addr_full;
            templData.CommonData["kxootv"] = ISP != null ? ISP.GetFIO() : "";
            templData.CommonData["kxoadres"] = Kxo?.kxo_name;
            // The performer name comes from the signed-in user, not from the document.
            templData.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
            // Each date is split into day, month name and year; a null date falls back to
            // DateTime's default, so d1 gets "01" and y1 gets "0001".
            templData.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            templData.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            templData.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            templData.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            templData.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            templData.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            templData.CommonData["znum"] = doc.osn_nomdocstr;
            templData.CommonData["zd"] = doc.osn_datedoc.GetValueOrDefault().ToString("dd");
            templData.CommonData["zm"] = doc.osn_datedoc.GetValueOrDefault().GetRusMonthStr();
            templData.CommonData["zy"] = doc.osn_datedoc.GetValueOrDefault().ToString("yyyy");
            // Lines with code_gun 2 through 23 appear in neither list, so they are not printed.
            var opkoryles = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();
            var grouporspec = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).GroupBy(o => o.orname).Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();
            bool is_female = true;
            PrintDataTable node_1 = new PrintDataTable();
            PrintDataTable node_2 = new PrintDataTable();
            // The tables are stored before they are filled; rows added later still show because
            // the same objects are kept.
            templData.Tables["T1c1"] = node_1;
            templData.Tables["T2c1"] = node_2;
            int kolp = 0;
            foreach (var opkoryle in opkoryles)
            {
                PrintDataRow node1__1 = new PrintDataRow();
                PrintDataRow node1__2 = new PrintDataRow();
                // Two queries run for each line: its gun code, then the mgo_slov entry with nomsl
                // 7030 whose value matches kindgun_code.
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == opkoryle.code_gun);
                var name = codeGun == null ? null : _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == codeGun.kindgun_code);
                kolp = opkoryle.kolp.Value;

                // With no dictionary entry the kind name is null and drops out, so the text starts
                // with a space, e.g. " name - 5 (...) ед.".
                node1__1["T1c1"] = $"{name?.rdesc.ToLower()} {opkoryle.orname} - {kolp} ({RusNumbers.RusSpelledOut(kolp, is_female)}) ед.";
                node1__2["T2c1"] = $"{name?.rdesc.ToLower()} {opkoryle.orname} - {kolp} ({RusNumbers.RusSpelledOut(kolp, is_female)}) ед.";
                node_1.Rows.Add(node1__1);
                node_2.Rows.Add(node1__2);
            }
            foreach (var gro in grouporspec)
            {
                PrintDataRow node1__1 = new PrintDataRow();
                PrintDataRow node1__2 = new PrintDataRow();
                // Sums the group in memory and skips null quantities, so lines with kolp 2 and 3
                // under one orname give a single row with 5.
                kolp = gro.CurentGroup.Sum(k => k.kolp).Value;
                node1__1["T1c1"] = $"{gro.OrName} - {kolp} ({RusNumbers.RusSpelledOut(kolp, is_female)}) ед.";
                node1__2["T2c1"] = $"{gro.OrName} - {kolp} ({RusNumbers.RusSpelledOut(kolp, is_female)}) ед.";
                node_1.Rows.Add(node1__1);
                node_2.Rows.Add(node1__2);
            }
            return templData;
        }
    }
}
