/*
 * Collects data for a client form that prints surname, first name and patronymic as separate
 * fields. Once the ul row is found, it reads the client's newest live-place and registration
 * addresses, the newest PolisNOU and DopAkt documents, the position text from the mgo_slov
 * dictionary, and the ul short name. It also stamps today's date in long form. All queries are
 * read-only, and missing rows leave null or empty strings under their keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T126DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T126DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // No ul row means an empty CommonData, and none of the lookups below run.
            if (ul == null)
                return data;

            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            mgo_address addruvd = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUvd); //регион ЛРР
            mgo_workers lrrdp = _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == ul.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)WorkerTip.DolgnDP && s.arc != true);

            data.CommonData["f"] = kli.f;
            data.CommonData["i"] = kli.i;
            data.CommonData["o"] = kli.o;
            data.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            mgo_address dractual = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrLivePlace && s.ParentUid == kli.UidKli);
            data.CommonData["mr"] = dractual?.addr_full;
            mgo_address dregist = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrRegistration && s.ParentUid == kli.UidKli);
            data.CommonData["areg"] = dregist?.addr_full;
            data.CommonData["tel"] = dregist?.telefon;
            data.CommonData["email"] = dregist?.e_mail;

            mgo_doc nou = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)DocTiping.PolisNOU && d.ParentUid == kli.UidKli);
            data.CommonData["nouname"] = nou?.vidana;
            mgo_doc dakt = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)DocTiping.DopAkt && d.ParentUid == kli.UidKli);
            // String concatenation treats null as empty, so a missing DopAkt still produces ", ".
            // A DopAkt without datedoc produces ", " followed by vidana.
            data.CommonData["dakt"] = dakt?.datedoc?.ToShortDateString() + ", " + dakt?.vidana;

            // Matches the dictionary entry whose list number is dolgfit and whose value, cast to
            // int, equals kli.dolg. When no entry matches, dolg prints as an empty string.
            mgo_slov dolg = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)Slovsp.dolgfit && (int)d.valsl == kli.dolg);
            data.CommonData["dolg"] = dolg != null ? dolg.rdesc : "";

            // ul cannot be null here because of the early return above.
            data.CommonData["ulname"] = ul.namekrat;

            // Unlike the short format used for dr, the form date uses the culture's long date
            // format.
            data.CommonData["date"] = DateTime.Today.ToLongDateString();
            data.CommonData["iofam"] = kli.GetIOFam();


            return data;
        }
    }
}
