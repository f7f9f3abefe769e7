/*
 * Fills the scalar print fields of one document from the document itself, its parent organisation,
 * that organisation's address, head and most recent document of type 23, and the unit the
 * organisation belongs to with its address and head. The lookups run in sequence, and each one is
 * skipped once the record it depends on is null. pr_task picks the two action words and the clause
 * text. Fields without data get fixed placeholder text, an empty string, or a bare space. Unlike
 * T74, it returns no tables.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using System.Linq;
using System.ServiceModel;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing;
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T75DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T75DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var res = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown uid yields an empty result.
            if (doc == null) return res;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // The document type 23 with the latest datedoc for the same organisation is used only
            // for the "dateprov" field.
            var basedoc = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d=>d.datedoc).FirstOrDefault(s=>s.tipdoc == 23 && s.ParentUid == ul.UidUl);
            var ulAdr = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var ulRuk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var uvdAdr = uvd == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Filters in memory after loading all workers of the unit; a null arc counts as not
            // archived.
            var uvdRuk = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Параметры
            res.CommonData["date"] = DateTime.Today.ToShortDateString();
            res.CommonData["naspunkt"] = uvdAdr != null ? uvdAdr.obl : "";
            var a1 = "ДЕЙСТВИЕ1";
            var a2 = "ДЕЙСТВИЕ2";
            var tp = "ПУНКТ";
            // Any pr_task other than 2, 3 or 4 leaves all three placeholder values.
            switch (doc.pr_task)
            {
                case 2:
                    a1 = "выдаче";
                    a2 = "Выдать";
                    tp = "99-119";
                    break;
                case 3:
                    a1 = "продлении";
                    a2 = "Продлить";
                    tp = "99-119";
                    break;
                case 4:
                    a1 = "переоформлении";
                    a2 = "Переоформить";
                    tp = "99-119";
                    break;
            }
            res.CommonData["act1"] = a1;
            res.CommonData["act2"] = a2;
            res.CommonData["taskpunkt"] = tp;
            res.CommonData["Action"] = doc.anul_vidana;
            res.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            res.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // With no unit the position is followed by a single trailing space.
            res.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            res.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            res.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            res.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            res.CommonData["zfio"] = ulRuk != null ? ulRuk.GetFIO() : "ГРАЖДАНИН";
            res.CommonData["zadres"] = ulAdr != null ? (ulAdr.addr_full + ", тел. " + ulAdr.telefon) : "АДРЕС";
            res.CommonData["vhod1"] = doc.osn_nomdocstr;
            res.CommonData["vhod2"] = doc.GetOsnDocND();
            // If no type 23 document exists, the field shows placeholder text instead of a date.
            res.CommonData["dateprov"] = basedoc == null ? "ДАТА ПРОВЕРКИ" : basedoc.datedoc.GetValueOrDefault().ToShortDateString();
            // When both uvdRuk and uvd are null, the concatenation yields a single space rather
            // than null.
            res.CommonData["lrrdolg"] = uvdRuk?.dolg + " " + uvd?.name_bellator;
            res.CommonData["lrrzvan"] = uvdRuk?.zvan;
            res.CommonData["lrrfio"] = uvdRuk?.GetIOFam();
            res.CommonData["LicNum"] = doc.GetDocSND();
            res.CommonData["rukfamio"] = ulRuk != null ? ulRuk.GetFamIO() : "ГРАЖДАНИН";
            return res;
        }
    }
}
