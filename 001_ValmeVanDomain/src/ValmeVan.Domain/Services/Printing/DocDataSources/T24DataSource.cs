/*
 * Builds print data for a document whose ParentUid points to an mgo_kxo record, filling only
 * CommonData and no tables. It returns an empty result when either the document or the kxo is
 * missing. From the kxo it reaches the ul, that ul's two addresses, ruk, staff count and uvd, and
 * from the uvd its newest address and two workers. Each lookup that depends on ul or uvd is
 * skipped when that record is absent. The inspector fields come from ProgramContext.CurrentUser,
 * and the three action phrases change with doc.pr_task.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T24DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T24DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return result;

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            // When the kxo is missing, the result is still empty because nothing has been written
            // yet.
            if (kxo == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);

            // Both address queries take the newest by dateot with pr_status 1. adrur accepts tip 1
            // or 3 and adrfakt accepts tip 2 or 3, so a tip 3 address can fill both fields.
            var adrur = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            var adrfakt = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);

            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Takes the newest uvd address by dateot regardless of tip or status. Only its obl is
            // used.
            var uvdadr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

            var workers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            // Both workers come from the same list: the first non-archived one with tip 4 and the
            // first with tip 7.
            var uvdroztir = workers?.FirstOrDefault(s => s.tip == 4 && s.arc != true);
            var lrrroztir = workers?.FirstOrDefault(s => s.tip == 7 && s.arc != true);

            result.CommonData["date"] = DateTime.Today.ToShortDateString();
            result.CommonData["naspunkt"] = uvdadr != null ? uvdadr.obl : "";
            var act1 = "о выдаче разрешения";
            var act2 = "на оформление разрешения";
            var act3 = "выдать разрешение";
            // Only pr_task 4 replaces all three phrases; any other value keeps the defaults above.
            if (doc.pr_task == 4)
            {
                act1 = "о внесении изменений в разрешение";
                act2 = "внесение изменений в разрешение";
                act3 = "внести изменения в разрешение";
            }

            result.CommonData["act1"] = act1;
            result.CommonData["act2"] = act2;
            result.CommonData["act3"] = act3;
            result.CommonData["vhod"] = doc.GetOsnDocND();
            result.CommonData["osnovanie"] = doc.osn_vidana;
            // The text is empty when the worker is absent. When only uvd is null, the value ends
            // with a trailing space.
            result.CommonData["uvddolg"] = uvdroztir != null ? uvdroztir.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["uvdzvan"] = uvdroztir?.zvan;
            result.CommonData["uvdfio"] = uvdroztir?.GetIOFam();
            result.CommonData["lrrdolg"] = lrrroztir != null ? lrrroztir.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["lrrzvan"] = lrrroztir?.zvan;
            result.CommonData["lrrfio"] = lrrroztir?.GetIOFam();

            // The four inspector keys all read ProgramContext.CurrentUser, and only the combined
            // and dolg forms add uvd's name_bellator.
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " +uvd?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["rukfio"] = ruk != null ? ruk.GetFIO() : "";
            result.CommonData["uladresu"] = adrur?.addr_full;
            result.CommonData["uladresf"] = adrfakt?.addr_full;
            // The count query runs only when ul exists and counts mgo_kli rows of that ul with
            // pr_status 1. Otherwise the value is 0.
            var kolsotr = ul == null ? 0 : _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == ul.UidUl && w.pr_status == 1).Count();
            result.CommonData["kolsotr"] = kolsotr;
            result.CommonData["kxoadres"] = kxo?.kxo_name;
            // For example, seria "AB", nomdocstr "12" and a null datedoc give "AB № 12 от "
            // followed by DateTime.MinValue's short date and then ", выданное " with the uvd
            // name_uvd.
            result.CommonData["rxinum"] = doc.seria + " № " + doc.nomdocstr + " от " + doc.datedoc.GetValueOrDefault().ToShortDateString() + ", выданное " + uvd?.name_uvd;
            return result;
        }
    }
}
