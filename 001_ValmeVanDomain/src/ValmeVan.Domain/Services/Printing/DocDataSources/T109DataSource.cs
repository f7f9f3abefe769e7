/*
 * Fills the print fields for one mgo_doc. It resolves the document's mgo_ul and gathers several
 * related records: a tip 2 or 3 address, the client named by NachUidKli, the person tied to the
 * latest tipdoc 10 document, the uvd with its address and a tip 19 worker, and the current program
 * user. It then joins the document's mgo_kxo_or rows into one counted text. Every lookup after the
 * document itself may come back empty and is guarded by a fallback or a null-conditional.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T109DataSource: ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T109DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty result when the uidoc matches no document.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return data;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var ulAddr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                            .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var ulruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var  otvvopikazKli = (mgo_kli)null;

            // The newest tipdoc 10 document of the ul, by datedoc, leads through its mgo_dk row to
            // a mgo_kli; either step may find nothing, leaving otvvopikazKli null.
            var otvvoor = ul == null ? null : _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d=>d.datedoc)
                .FirstOrDefault(s => s.tipdoc == 10 && s.ParentUid == ul.UidUl);
            if (otvvoor != null)
            {
                var otvvopikazKey = _context.mgo_dk.AsNoTracking().FirstOrDefault(s => s.uidoc == otvvoor.uidoc);
                if (otvvopikazKey != null)
                otvvopikazKli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == otvvopikazKey.UidKli);
            }
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var bellatorR = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // This filters in memory: the first worker with tip 19 whose arc is not true, so a
            // null arc also qualifies.
            var nach = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 19 && s.arc != true);

            data.CommonData.Add("ClrrName", uvd?.name_uvd);
            data.CommonData.Add("ClrrAdres", bellatorR?.addr_full);
            data.CommonData.Add("ClrrRuk", nach?.GetFamIO());
            data.CommonData.Add("d1", doc.datedoc.GetValueOrDefault().ToString("dd"));
            data.CommonData.Add("m1", doc.datedoc.GetValueOrDefault().GetRusMonthStr());
            data.CommonData.Add("y1", doc.datedoc.GetValueOrDefault().ToString("yyyy"));
            data.CommonData.Add("d2", doc.datedo.GetValueOrDefault().ToString("dd"));
            data.CommonData.Add("m2", doc.datedo.GetValueOrDefault().GetRusMonthStr());
            data.CommonData.Add("y2", doc.datedo.GetValueOrDefault().ToString("yyyy"));

            data.CommonData.Add("ulName", ul?.namekrat);
            // The address part falls back to fixed text only when ul exists but has no matching
            // address; a missing ul replaces the whole value.
            data.CommonData.Add("ulNameAdres", ul != null ? ul.namekrat + ", " + (ulAddr != null ? ulAddr.addr_full : "АДРЕС") : "ПРЕДПРИЯТИЕ");
            data.CommonData.Add("ulRuk", ulruk != null ? ulruk.GetFIO() : "");
            // otvvopikazKli is only set after otvvoor was found, so otvvoor is non-null whenever
            // GetDocSND is called here.
            data.CommonData.Add("ulOtvPrikaz", otvvopikazKli != null
                ? otvvopikazKli.GetFIO() + ", " + (ulAddr != null ? ulAddr.telefon : "ТЕЛЕФОН") + ", " + otvvoor.GetDocSND()
                : "ОТВЕТСТВЕННЫЙ");
            data.CommonData.Add("otvFio", ulruk != null ? ulruk.GetFamIO() : "ОТВЕТСТВЕННЫЙ");
            data.CommonData.Add("vhod", "№ " + doc.GetOsnDocND());

            // Reads the static current user, so the inspector name depends on who is logged in
            // when printing runs.
            data.CommonData.Add("inspFio", ProgramContext.CurrentUser.GetFamIO());

            var propis = true;
            var ss = "";
            // countView is shared by both loops, so the comma separator continues across them.
            // Only the first row of the combined list, from either loop, starts without ", ".
            var countView=0;
            // This first pass covers rows with code_gun above 23. Each row is prefixed by the
            // lowercased rdesc of the mgo_slov entry (nomsl 7030) matching its gun code's
            // kindgun_code. If no such entry exists, the name part is empty but the count is still
            // appended.
            foreach (var or in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList())
            {
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == or.code_gun);
                var ko = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && s.valsl == codeGun.kindgun_code);
                if (countView == 0)
                    ss += ko != null ? ko.rdesc.ToLower() + " " + or.orname : "";
                else
                    ss += ", " + (ko != null ? ko.rdesc.ToLower() + " " + or.orname : "");
                countView++;
                // Each item ends as " - N (spelled N) ед."; for example, kolp 2 gives " - 2 (" +
                // RusSpelledOut(2, true) + ") ед.", and a null kolp counts as 0.
                ss += " - " + or.kolp.GetValueOrDefault();
                ss += " ("+ RusNumbers.RusSpelledOut(or.kolp.GetValueOrDefault(), propis) + ") ед.";
            }

            // This second pass adds rows with code_gun exactly 1 after those of the first loop,
            // using orname alone.
            foreach (var or in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList())
            {
                if (countView == 0)
                    ss += or.orname;
                else
                    ss += ", " + or.orname;
                countView++;
                ss += " - " + or.kolp.GetValueOrDefault();
                ss += " (" + RusNumbers.RusSpelledOut(or.kolp.GetValueOrDefault(), propis) + ") ед.";
            }
            data.CommonData.Add("or1", ss);

            return data;
        }
    }
}
