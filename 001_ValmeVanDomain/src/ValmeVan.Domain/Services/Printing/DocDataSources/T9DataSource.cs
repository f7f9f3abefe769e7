/*
 * Gathers the values for a print template about one mgo_kli client. The method finds the client's
 * record and its institution, then the client's newest type-5 address. It also takes the newest
 * document of tipdoc 15 or 17 with doc_status 1, whose series, number and dates fill the udlo,
 * dateot and datedo fields.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    // Класс для преоброазования
    public class T9DataSource : ITemplateDataSource
    {


        private readonly BellatorContext _context;

        public T9DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// kli is dereferenced directly, so it must not be null. A missing record or institution
        /// only leaves uvdname null.
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {

            PrintDataWithTables res = new PrintDataWithTables();

            // Получаем запись учета по клиенту
            mgo_ul ul = _context.mgo_ul.AsNoTracking()
                                       .Where(s => s.UidUl == kli.UidUl)
                                       .FirstOrDefault();

            // Получем учреждение которое контролирует сотруник
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            res.CommonData["uvdname"] = uvd?.name_uvd;
            res.CommonData["fam"] = kli.f;
            // When i or o is null the concatenation still yields a string, for example "I " when o
            // is null.
            res.CommonData["io"] = kli.i + " " + kli.o;

            // Получаем адрес регистрации
            mgo_address bt = _context.mgo_address.OrderByDescending(d => d.dateot)
                                                .AsNoTracking().Where(s => s.tip == 5 &&
                                                                           s.ParentUid == kli.UidKli).FirstOrDefault();
            res.CommonData["areg"] = bt?.addr_full;

            // Получаем реквизиты документа
            mgo_doc doc = _context.mgo_doc.OrderByDescending(d => d.datedoc)
                                        .AsNoTracking().Where(d => d.ParentUid == kli.UidKli  &&
                                                                   (d.tipdoc == 17 || 
                                                                    d.tipdoc == 15) &&
                                                                    d.doc_status == 1)
                                        .FirstOrDefault();
            // These keys are preset to "" so they exist even when no matching document is found.
            res.CommonData["udlo"] = "";
            res.CommonData["dateot"] = "";
            res.CommonData["datedo"] = "";
            if (doc != null)
            {
                // Series "12 34" and nomdocstr "567890" give "12 34 №567890".
                res.CommonData["udlo"] = doc.seria + " №" + doc.nomdocstr;
                res.CommonData["dateot"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
                // A document without datedo prints DateTime.MinValue's short date rather than "".
                res.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString();
            }


            return res;
        }
    }
}
