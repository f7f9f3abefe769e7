/*
 * Fills template fields for a document about a license task, with no tables. It loads the mgo_doc
 * record, its mgo_ul parent, the newest Заявлениещ document under that parent, an active address,
 * the mgo_kli head, and the mgo_uvd record with its head worker. These are combined with the
 * current user's data into CommonData. A missing related record leaves a null or a placeholder
 * string.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T73DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T73DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {

            PrintDataWithTables data = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // A missing document returns an empty result.
            if (doc == null)
                return data;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // Only this document's date is used, for dateprov.
            var docZay = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)TypeDocs.Заявлениещ && s.ParentUid == ul.UidUl);
            var addr_ul = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var eoc = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var address_ul = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            var ruk = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)TypeWorkers.Руководитель && s.arc != true);

            // The placeholder wording stays when pr_task is null or matches neither case below.
            // ВыдачаЛРР, for example, yields "выдаче", "Выдать" and "30.3".
            string Action = "ДЕЙСТВИЕ1";
            string Action1 = "ДЕЙСТВИЕ2";
            string TaskPunkt = "ПУНКТ";
            if (doc.pr_task != null)
                switch ((ClassBellatorLicTask)doc.pr_task)
                {
                    case ClassBellatorLicTask.ВыдачаЛРР:
                        Action = "выдаче";
                        Action1 = "Выдать";
                        TaskPunkt = "30.3";
                        break;
                    case ClassBellatorLicTask.ПереоформлениеЛРР:
                        Action = "переоформлении";
                        Action1 = "Переоформить";
                        TaskPunkt = "32.4";
                        break;

                }
            data.CommonData["act1"] = Action;
            data.CommonData["act2"] = Action1;
            data.CommonData["taskpunkt"] = TaskPunkt;
            data.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            data.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // With no mgo_uvd record the concatenation still adds a trailing space.
            data.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            data.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            data.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["ulname"] = (ul != null) ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            data.CommonData["zfio"] = (eoc != null) ? eoc.GetFIO() : "ГРАЖДАНИН";
            // The phone is appended after the full address text.
            data.CommonData["zadres"] = (addr_ul != null) ? addr_ul.addr_full + ", тел. " + addr_ul.telefon : "АДРЕС";
            data.CommonData["vhod1"] = doc.osn_nomdocstr;
            data.CommonData["vhod2"] = doc.GetOsnDocND();
            data.CommonData["dateprov"] = (docZay != null) ? docZay.datedoc.GetValueOrDefault().ToShortDateString() : "ДАТА ПРОВЕРКИ";
            // A missing head worker makes ruk?.dolg null, and string concatenation treats it as
            // empty.
            data.CommonData["lrrdolg"] = ruk?.dolg + " " + uvd?.name_bellator;
            data.CommonData["lrrzvan"] = ruk?.zvan;
            data.CommonData["lrrfio"] = ruk?.GetIOFam();
            data.CommonData["LicNum"] = doc.GetDocSND();
            // Uses the same mgo_kli head as zfio, but in the GetFamIO format.
            data.CommonData["rukfamio"] = (eoc != null) ? eoc.GetFamIO() : "ГРАЖДАНИН";


            return data;
        }
    }
}
