/*
 * Builds the print data for a template from one mgo_doc record. It loads the document by id and
 * follows its ParentUid to the mgo_ul record. From there it reaches an address, a mgo_kli head,
 * and a mgo_uvd record with its address and active head worker. It also walks a chain of executed
 * documents that ends at a responsible person and their passport data. Each lookup runs only when
 * the record it depends on was found, so a missing link becomes null or placeholder text instead
 * of stopping the build. Scalar values go into CommonData, and the tables T1c1 and T2c1 receive
 * identical rows built from mgo_kxo_or records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T72DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T72DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // With no matching document, the caller gets an empty result with no CommonData
            // entries and no tables.
            if (doc == null)
                return data;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Among active addresses of tip 2 or 3, the one with the latest dateot wins.
            var addr_ul = (ul != null) ? _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1) : null;
            var eoc = (ul != null) ? _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli) : null;
            var uvd = (ul != null) ? _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd) : null;
            var address_uvd = (uvd != null) ? _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd) : null;
            // Loads every worker of the mgo_uvd record into memory, then takes the first
            // Руководитель whose arc is not true, so a null arc also counts as active.
            var Ruk = (uvd != null) ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)TypeWorkers.Руководитель && s.arc != true) : null;
            // The newest executed responsibility order under the mgo_ul record leads through its
            // mgo_dk row to the responsible person's mgo_kli record.
            var docOtvTransp = (ul != null) ? _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)TypeDocs.ДокументРаспорядительныйОтветственногоЗаПеревозку && s.doc_status == (int)StatusDocs.Исполнен && s.ParentUid == ul.UidUl) : null;
            var keyOtvTransp = (docOtvTransp != null) ? _context.mgo_dk.AsNoTracking().FirstOrDefault(s => s.uidoc == docOtvTransp.uidoc) : null;
            var otvTransp = (keyOtvTransp != null) ? _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == keyOtvTransp.UidKli) : null;
            // The newest executed АнкетаФЛ under that person supplies the passport series and
            // number printed in otvroute.
            var docAnketaOTvTransp = (otvTransp != null) ? _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)TypeDocs.АнкетаФЛ && s.doc_status == (int)StatusDocs.Исполнен && s.ParentUid == otvTransp.UidKli) : null;

            data.CommonData["uvdname"] = uvd?.name_uvd;
            data.CommonData["uvdadres"] = address_uvd?.addr_full;
            data.CommonData["uvdfio"] = Ruk?.GetFamIO();
            data.CommonData["ulname"] = (ul != null) ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            data.CommonData["uladres"] = (ul != null) ? ul.namekrat + ", " + ((addr_ul != null) ? addr_ul.addr_full : "АДРЕС") : "ПРЕДПРИЯТИЕ";
            data.CommonData["rukfamio"] = (eoc != null) ? eoc.GetFamIO() : "РУКОВОДИТЕЛЬ";
            data.CommonData["ispfio"] = ProgramContext.CurrentUser.GetFamIO();
            // GetValueOrDefault makes a null date print as the default DateTime, so "d1" becomes
            // "01" and "y1" becomes "0001".
            data.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            data.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            data.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            data.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            data.CommonData["znum"] = $"заявление {doc.GetOsnDocND()}";
            // Left empty when no responsible person was found.
            data.CommonData["otvroute"] = otvTransp != null ? $"{otvTransp?.GetFamIO()}, паспорт серия {docAnketaOTvTransp?.GetPassportSN()}" : "";
            data.CommonData["route"] = doc.osn_vidana;
            // With no mgo_ul record this still prints "Сотрудники " with nothing after it.
            data.CommonData["escort"] = $"Сотрудники {ul?.namekrat}";

            //list-perechen
            List<mgo_kxo_or> listPerechen = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();
            // Rows with code_gun 1 are grouped by orname and later printed as one summed line per
            // name.
            var listORgroups = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).GroupBy(o => o.orname);
            var lorGrops = listORgroups.Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();
            // Sex and Kol are shared by both loops; Sex is passed unchanged to every RusSpelledOut
            // call.
            bool Sex = true;
            int Kol = 0;
            var T1c1 = new PrintDataTable();
            var T2c1 = new PrintDataTable();

            // The tables are registered before they are filled, and the rows added below go into
            // these same objects.
            data.Tables["T1c1"] = T1c1;
            data.Tables["T2c1"] = T2c1;

            // Each item with code_gun above 23 adds the same text to both tables. Its kind word
            // comes from mgo_slov entries under nomsl 7030 that match the gun code's kindgun_code.
            // For example, kolp 3 prints as "<kind> <orname> - 3 (<3 spelled out>) ед.".
            foreach (var itemPer in listPerechen)
            {
                var Newrow = new PrintDataRow();
                var Newrow1 = new PrintDataRow();
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == itemPer.code_gun);
                var slov = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == codeGun.kindgun_code);
                Kol = (int)itemPer.kolp;
                Newrow["T1c1"] = string.Format("{0} {1} - {2} ({3}) ед.", slov?.rdesc.ToLower(), itemPer.orname, Kol, RusNumbers.RusSpelledOut(Kol, Sex));
                Newrow1["T2c1"] = string.Format("{0} {1} - {2} ({3}) ед.", slov?.rdesc.ToLower(), itemPer.orname, Kol, RusNumbers.RusSpelledOut(Kol, Sex));
                T1c1.Rows.Add(Newrow);
                T2c1.Rows.Add(Newrow1);
            }

            // Group rows come after the individual rows. For example, two rows with kolp 2 and 5
            // under one orname print once with Kol 7; null kolp values are skipped by Sum.
            foreach (var lorGrop in lorGrops)
            {
                var Newrow = new PrintDataRow();
                var Newrow1 = new PrintDataRow();
                Kol = lorGrop.CurentGroup.Sum(k => k.kolp).Value;
                Newrow["T1c1"] = string.Format("{0} - {1} ({2}) ед.", lorGrop.OrName, Kol, RusNumbers.RusSpelledOut(Kol, Sex));
                Newrow1["T2c1"] = string.Format("{0} - {1} ({2}) ед.", lorGrop.OrName, Kol, RusNumbers.RusSpelledOut(Kol, Sex));
                T1c1.Rows.Add(Newrow);
                T2c1.Rows.Add(Newrow1);
            }

            return data;
        }
    }
}
