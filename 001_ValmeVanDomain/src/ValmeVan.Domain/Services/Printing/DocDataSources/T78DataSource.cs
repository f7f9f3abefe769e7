/*
 * Builds the print data for a document template from a document id. It loads the document and its
 * parent kxo record, then through them the linked ul and uvd, their addresses, the responsible
 * people and a worker, and fills named CommonData fields and two tables. The lookups run in a
 * chain. A missing document or kxo ends the work early with an empty result, while a missing ul or
 * uvd only leaves the fields that depend on it null or empty. Tables T1c1 and T2c1 receive
 * identical rows: first one per mgo_kxo_or record with code_gun above 23, then one per orname
 * among records with code_gun 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Reads only through the BellatorContext passed in, and every query uses AsNoTracking, so
    /// nothing loaded here is tracked for saving.
    /// </summary>
    public class T78DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T78DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var rs = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            // A missing document yields an empty PrintDataWithTables rather than null.
            if (doc == null)
            {
                return rs;
            }

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);

            if (kxo == null)
            {
                return rs;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);

            // Takes the address with the latest dateot among the ul's addresses with tip 1 or 3
            // and pr_status 1; it is null when ul is missing or nothing matches.
            var addresyl = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            var klrUl = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            var kxoKli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == kxo.UidKli);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Unlike the ul address, the uvd address has no tip or status filter, so the latest by
            // dateot wins.
            var addresUvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

            // Loads the uvd's workers into memory, then takes the first one with that position tip
            // whose arc is not true, which means false or null.
            var workers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)eStaffPositions.Лицо_имеющее_право_действовать_без_доверенности && s.arc != true); //ИОЛ

            rs.CommonData["uvdname"] = uvd?.name_uvd;
            rs.CommonData["uvdadres"] = addresUvd?.addr_full;
            rs.CommonData["uvdfio"] = workers?.GetIOFam();
            rs.CommonData["ulname"] = ul?.namekrat;
            // The ruk and kxootv fields fall back to an empty string, whereas the uvd, ul and
            // address fields stay null when their source is missing.
            rs.CommonData["rukfio"] = klrUl != null ? klrUl.GetFIO() : "";
            rs.CommonData["rukfamio"] = klrUl != null ? klrUl.GetFamIO() : "";
            rs.CommonData["uladresu"] = addresyl?.addr_full;
            rs.CommonData["kxootv"] = kxoKli != null ? kxoKli.GetFIO() : "";
            rs.CommonData["kxoadres"] = kxo?.kxo_name;
            // ispfio comes from the current program user, not from the document or its links.
            rs.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();

            // A null date becomes DateTime.MinValue, so d1 would be "01" and y1 "0001"; the same
            // holds for datedo and osn_datedoc.
            rs.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            rs.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            rs.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

            rs.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            rs.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            rs.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");

            rs.CommonData["znum"] = doc.osn_nomdocstr;
            rs.CommonData["zd"] = doc.osn_datedoc.GetValueOrDefault().ToString("dd");
            rs.CommonData["zm"] = doc.osn_datedoc.GetValueOrDefault().GetRusMonthStr();
            rs.CommonData["zy"] = doc.osn_datedoc.GetValueOrDefault().ToString("yyyy");


 // Records with code_gun above 23 are printed one by one with their kind label, while records with
 // code_gun 1 are merged by orname.
 var gunsDocLst = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();
            var gunsLst = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun == 1)
                .GroupBy(o => o.orname)
                .Select(g => new {OrName =  g.Key, CurentGroup= g}).ToList();
            var IsPriceItem = true;
            var sumHoldFrom = 0;

            PrintDataTable T1c1 = new PrintDataTable(), T2c1 = new PrintDataTable();
            rs.Tables["T1c1"] = T1c1;
            rs.Tables["T2c1"] = T2c1;

            foreach (var gun in gunsDocLst)
            {
                PrintDataRow row1 = new PrintDataRow();
                PrintDataRow row2 = new PrintDataRow();
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == gun.code_gun);
                // Finds the kind label by mapping the record's code_gun to a kindgun_code, then
                // looking that up among mgo_slov entries with nomsl 7030. The label is lowercased
                // in the row.
                var kindGun = _context.mgo_slov.AsNoTracking()
                    .FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == codeGun.kindgun_code);
                sumHoldFrom = gun.kolp.Value;
                row1["T1c1"] = $"{kindGun?.rdesc.ToLower()} {gun.orname} - {sumHoldFrom} ({RusNumbers.RusSpelledOut(sumHoldFrom, IsPriceItem)}) ед.";
                row2["T2c1"] = $"{kindGun?.rdesc.ToLower()} {gun.orname} - {sumHoldFrom} ({RusNumbers.RusSpelledOut(sumHoldFrom, IsPriceItem)}) ед.";
                T1c1.Rows.Add(row1);
                T2c1.Rows.Add(row2);
            }

            foreach (var gunGroup in gunsLst)
            {
                PrintDataRow row1 = new PrintDataRow();
                PrintDataRow row2 = new PrintDataRow();
                // Sum skips null kolp values: two records named X with kolp 2 and 3 give a row
                // reading X - 5, followed by the spelled-out count and ед.
                sumHoldFrom = gunGroup.CurentGroup.Sum(k => k.kolp).Value;
                row1["T1c1"] = $"{gunGroup.OrName} - {sumHoldFrom} ({RusNumbers.RusSpelledOut(sumHoldFrom, IsPriceItem)}) ед.";
                row2["T2c1"] = $"{gunGroup.OrName} - {sumHoldFrom} ({RusNumbers.RusSpelledOut(sumHoldFrom, IsPriceItem)}) ед.";
                T1c1.Rows.Add(row1);
                T2c1.Rows.Add(row2);
            }


            return rs;
        }
    }
}
