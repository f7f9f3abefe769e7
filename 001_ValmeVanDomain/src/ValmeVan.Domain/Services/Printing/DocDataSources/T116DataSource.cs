/*
 * Collects the named values that a print template needs for one document, keyed by strings in
 * CommonData. It loads the document first, then follows a chain of lookups: parent entity, then
 * head client, then that client's newest matching address and newest type-11 document, and
 * separately the entity's department and its workers. Each lookup uses the record found before it,
 * so a missing link leaves every later field as placeholder text or an empty string instead of
 * throwing. The document's pr_task picks the three action phrases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T116DataSource:ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T116DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var newPrintData=new PrintDataWithTables();
            // If no document matches the id, the caller gets an empty PrintDataWithTables with no
            // keys at all, not placeholders.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc==uidoc);
            if (doc == null)
            {
                return newPrintData;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // A missing entity makes kli null, which in turn skips the address and passport
            // lookups below.
            var kli= ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            mgo_address ruad = null;
            mgo_doc pasp = null;
            if (kli != null)
            {
                // Sorting by dateot descending makes FirstOrDefault return the newest of the tip
                // 5, pr_status 1 addresses owned by the head client.
                ruad = _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot)
                    .FirstOrDefault(s => s.ParentUid == kli.UidKli && s.tip == 5 && s.pr_status == 1); 
                // The newest tipdoc 11 document of the head client, by datedoc, is what
                // GetPassportSNDV formats below.
                pasp = _context.mgo_doc.AsNoTracking().OrderByDescending(s=>s.datedoc).FirstOrDefault(d => d.tipdoc == 11 && d.ParentUid == kli.UidKli);
            }

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            // arc != true also accepts a null arc, so workers with no archive flag count as
            // active; the first tip 19 match wins.
            var worker = workers.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            var worker2 = workers.FirstOrDefault(s => s.tip == 20 && s.arc != true);   

            

            // These defaults are printed as they are when pr_task matches none of the cases, for
            // example pr_task 5.
            var text1 = "ДЕЙСТВИЕ1";
            var text2 = "ДЕЙСТВИЕ2";
            var text3 = "ДЕЙСТВИЕ3";
            switch (doc.pr_task)
            {
                case 2:
                    text1 = "О предоставлении лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "Предоставить лицензию";
                    text3 = "оформления";
                    break;
                case 3:
                    text1 = "О продлении срока действия лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "Продлить лицензию";
                    text3 = "продления";
                    break;
                case 4:
                    text1 = "О переоформлении лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "Переоформить лицензию";
                    text3 = "переоформления";
                    break;
                case 8:
                    text1 = "О выдаче дубликата лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "Выдать дубликат лицензии";
                    text3 = "выдачи дубликата";
                    break;
            }

            newPrintData.CommonData["act1"] = text1;
            newPrintData.CommonData["act2"] = text2;
            newPrintData.CommonData["act3"] = text3;

            // The printed date is two days after datedoc: a document dated day 10 prints day 12,
            // and AddDays carries over month ends. A null datedoc becomes DateTime.MinValue plus
            // two days. The format follows the current culture.
            newPrintData.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().AddDays(2).ToLongDateString();

            newPrintData.CommonData["LicNum"] = doc.nomdocstr;
            newPrintData.CommonData["dateot"] = doc.dateot.GetValueOrDefault().ToLongDateString();
            
            newPrintData.CommonData["NameFull"] = ul!=null? ul.namefull: "ПРЕДПРИЯТИЕ";
            // With no entity, inn and ogrn are stored as null, while NameFull gets placeholder
            // text.
            newPrintData.CommonData["inn"] = ul?.inn;
            newPrintData.CommonData["ogrn"] = ul?.ogrn;
            // If there is no head or no active address, the template shows an instruction to fill
            // in the head on the entity form.
            newPrintData.CommonData["areg"] = ruad!=null? ruad.addr_full: "АДРЕС: НЕОБХОДИМО ЗАПОЛНИТЬ ПОЛЕ \"РУКОВОДИТЕЛЬ\" НА ФОРМЕ ПРЕДПРИЯТИЯ";
            newPrintData.CommonData["pasp"] = pasp != null? pasp.GetPassportSNDV(): "ПАСПОРТ";
            newPrintData.CommonData["nameclrr"] = uvd!=null? uvd.name_bellator:"";
            newPrintData.CommonData["lrrdolg"] = worker!=null ? worker.dolg_dp : "";
            newPrintData.CommonData["lrrzvan"] = worker != null ? worker.zvan : "";
            newPrintData.CommonData["lrrfio"] = worker != null ? worker.GetIOFam() : "";

            return newPrintData;
        }
    }
}
