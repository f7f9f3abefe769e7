/*
 * Fills print fields for a client (mgo_kli) from its mgo_ul record and that record's head, found
 * through NachUidKli. It then adds the client's newest tip 5 address and newest active tipdoc 11
 * document. Early exits leave most keys unset, so templates may see missing fields.
 */
using System.Data.Entity;
using System.Linq;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T132DataSource: ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T132DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Works from a client entity passed in rather than a document id, and returns an empty
        /// result if the client's UidUl matches no mgo_ul.
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            var data = new PrintDataWithTables();

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            if (ul == null)
                return data;

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli ==ul.NachUidKli);
            // Without a head, only "ulnamekrat" is set, to a warning text, and no other fields are
            // filled.
            if (ruk == null)
            {
                data.CommonData["ulnamekrat"] = "!!! Не указан Руководитель предприятия !!!";
                return data;
            }
            
            data.CommonData["ulnamekrat"] = ul.namekrat;
            data.CommonData["ulnamefull"] = ul.namefull;

            // The head's dolg value is mapped through mgo_slov list 7016 to its rdesc text, or to
            // an empty string if no entry matches.
            var slovo7016 = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            data.CommonData["rukdolg"] = slovo7016 != null ? slovo7016.rdesc : "";
            data.CommonData["rukfio"] = ruk.GetFIO();
            data.CommonData["rukfamio"] = ruk.GetFamIO();
            data.CommonData["klifio"] = kli.GetFIO();
            data.CommonData["klifamio"] = kli.GetFamIO();
            var klireqaddress =
                _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                    .FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli);
            data.CommonData["kliadresreg"] = klireqaddress?.addr_full;

            // Takes the newest document by datedoc among those with tipdoc 11 and doc_status 1 for
            // this client.
            var klipassport = _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1);
            data.CommonData["klipassport"] = klipassport != null ? klipassport.GetPassportSNDVC() : "";
            return data;
        }
    }
}
