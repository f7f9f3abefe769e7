/*
 * Builds print data for one document. It loads the document and its mgo_ul record by ParentUid,
 * and from that record the latest tipdoc 23 document, an address, the head, and the mgo_uvd with
 * its address and its tip 4 worker. It writes all of these as text fields in CommonData. The
 * document's pr_task chooses three wording fields, and the current user from ProgramContext fills
 * the signer fields. No tables are filled, and absent records give placeholders, empty text or
 * null.
 */
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T71DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T71DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown uidoc returns the new result with nothing added to it.
            if (doc == null) return result;
            // Заявитель
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Последняя проверка
            var lastReport = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 23 && s.ParentUid == ul.UidUl);
            // Адрес места заявителя
            var adres = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            // руководитель юрлица
            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Инспекция
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Адрес инспекции
            var ins = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Руководитель
            var lrrds = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            // задание
            string task1 = "ДЕЙСТВИЕ1", task2 = "ДЕЙСТВИЕ2", datepunkt = "ПУНКТ";

            // pr_task values 2, 3 and 4 each set two word forms and a clause number, while null or
            // any other value keeps the placeholders. For example, pr_task 3 gives act1
            // "продлении", act2 "Продлить" and taskpunkt "33.4".
            if (doc.pr_task != null)
            {
                switch (doc.pr_task)
                {
                    case 2:
                        task1 = "выдаче";
                        task2 = "Выдать";
                        datepunkt = "31.3";
                        break;
                    case 3:
                        task1 = "продлении";
                        task2 = "Продлить";
                        datepunkt = "33.4";
                        break;
                    case 4:
                        task1 = "переоформлении";
                        task2 = "Переоформить";
                        datepunkt = "34.4";
                        break;
                }
            }
                    
            // Uses today's date, not the document's date, formatted with the current culture's
            // short date pattern.
            result.CommonData["date"] = System.DateTime.Today.ToShortDateString();
            // Takes obl from the uvd address with the latest dateot. It is empty when the uvd or
            // its address is missing.
            result.CommonData["naspunkt"] = ins != null ? ins.obl : "";
            result.CommonData["act1"] = task1;
            result.CommonData["act2"] = task2;
            result.CommonData["taskpunkt"] = datepunkt;
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // With no uvd, name_bellator is null and the field ends with the user's dolg followed
            // by a space.
            result.CommonData["idolg"] = $"{ProgramContext.CurrentUser.dolg} {uvd?.name_bellator}";
            result.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["zfio"] = ruk != null ? ruk.GetFIO() : "ГРАЖДАНИН";
            // Example: addr_full "A" and telefon "1" give "A, тел. 1". A null telefon leaves the
            // text ending in "тел. ".
            result.CommonData["zadres"] = $"{(adres != null ? adres.addr_full + ", тел. " + adres.telefon : "АДРЕС")}";
            result.CommonData["vhod1"] = doc.osn_nomdocstr;
            result.CommonData["vhod2"] = doc.GetOsnDocND();
            // Shows the date of the ul's tipdoc 23 document with the latest datedoc, or a
            // placeholder when there is no ul or no such document.
            result.CommonData["dateprov"] = $"{(lastReport == null ? "ДАТА ПРОВЕРКИ" : lastReport.datedoc.GetValueOrDefault().ToShortDateString())}";

            // The worker is the first of the uvd's workers, filtered in memory, with tip 4 and arc
            // not true. If both the worker and the uvd are missing, concatenating the nulls yields
            // a single space.
            result.CommonData["lrrdolg"] = lrrds?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrzvan"] = lrrds?.zvan;
            result.CommonData["lrrfio"] = lrrds?.GetIOFam();

            // Uses GetDocSND of the document itself, unlike vhod2, which uses GetOsnDocND.
            result.CommonData["LicNum"] = doc.GetDocSND();

            // Uses the same head record and placeholder as zfio, formatted with GetFamIO instead
            // of GetFIO.
            result.CommonData["rukfamio"] = ruk != null ? ruk.GetFamIO() : "ГРАЖДАНИН";

            return result;
        }
    }
}
