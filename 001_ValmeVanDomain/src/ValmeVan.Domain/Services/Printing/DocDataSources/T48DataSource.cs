/*
 * Collects the values for one printable document about a client (the keys like "lrrname", "kuda"
 * and "udlodate" are template fields) and returns them in a PrintDataWithTables. It reads the
 * document by its uid, then follows links from the document to its client, to the client's mgo_ul
 * record, and from there to the mgo_uvd unit. Along the way it picks the unit's address and worker
 * and three requisites of the document. The current program user fills the inspector fields. Every
 * read uses AsNoTracking, so nothing is written back to the context.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T48DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T48DataSource(BellatorContext context)
        {
            this._context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            // An unknown uidoc returns an empty PrintDataWithTables rather than throwing, so the
            // template is printed with no filled fields.
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return data;

            // The client can be missing, so every later lookup that depends on it is guarded with
            // a null ternary and yields null instead of failing.
            mgo_kli kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);

            mgo_doc lastOs =  kli == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1);

            // адрес регистрации
            mgo_address address =  kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli  && s.pr_status == 1);

            mgo_ul ul =  kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // When several rows match these FirstOrDefault calls, the first row returned is used,
            // since no ordering is applied. For addresses the newest dateot wins. The worker is
            // filtered in memory after ToList, taking the first active (arc not true) worker of
            // tip 4.
            mgo_uvd uvd =  ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // адрес ЛРР
            mgo_address emt =  uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            //последний лрр
            mgo_workers lastBellator =  uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            //куда
            mgo_docrekv kuda =  _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 8);
            //кому
            mgo_docrekv komu =  _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 9);
            //адрес
            mgo_docrekv adres =  _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 10);
            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrradres"] = emt?.addr_full;
            data.CommonData["lrrfio"] = lastBellator?.GetIOFam();
            // String concatenation treats null as empty, so with no worker and no unit this field
            // becomes a single space, not null.
            data.CommonData["lrrdolg"] = lastBellator?.dolg + " " + uvd?.name_bellator;
            data.CommonData["lrrzvan"] = lastBellator?.zvan;
            data.CommonData["kuda"] = kuda?.vl;
            data.CommonData["komu"] = komu?.vl;
            data.CommonData["adres"] = adres?.vl;
            data.CommonData["udlonum"] = doc.seria + " № " + doc.nomdocstr;
            // A missing date falls back to DateTime.MinValue through GetValueOrDefault, so the day
            // prints as "01" and the year as "0001".
            data.CommonData["udlodate"] = doc.datedoc.GetValueOrDefault().ToString("dd") + " " + doc.datedoc.GetValueOrDefault().GetRusMonthStr() + " " + doc.datedoc.GetValueOrDefault().ToString("yyyy") + "г.";
            data.CommonData["udlosrok"] = doc.datedo.GetValueOrDefault().ToString("dd") + " " + doc.datedo.GetValueOrDefault().GetRusMonthStr() + " " + doc.datedo.GetValueOrDefault().ToString("yyyy") + "г.";
            data.CommonData["udlovidano"] = doc.vidana;
            // With no client the name part is empty and the birthday is the minimum date, so the
            // field still holds the separator and the "г.р." suffix.
            data.CommonData["klifio"] = kli?.GetFIO() +", " + kli?.birthday.GetValueOrDefault().ToShortDateString()+"г.р.";
            data.CommonData["kliadresreg"] = address?.addr_full;
            // ProgramContext.CurrentUser is read without a null check, so a user must be set
            // before this method is called.
            data.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["insptelefon"] = ProgramContext.CurrentUser.telefon;


            return data;
        }

    }

}
