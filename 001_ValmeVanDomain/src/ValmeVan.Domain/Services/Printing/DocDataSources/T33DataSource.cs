/*
 * Gathers the values for a print template from one document identified by its uid. The method
 * loads the document, then its parent record, that record's client and institution, and the
 * institution's first non-archived type-4 worker. It fills CommonData with header fields. It then
 * builds one table of objects linked to the document, numbering each object and adding its latest
 * type-7 address.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    // Класс для преоброазования
    public class T33DataSource : ITemplateDataSource
    {


        private readonly BellatorContext _context;

        public T33DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// Returns a PrintDataWithTables with no keys when no document matches uidoc, so the
        /// template gets nothing to substitute.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {

            PrintDataWithTables res = new PrintDataWithTables();

            // Получаем документ
            mgo_doc doc = _context.mgo_doc
                .AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null)
                return res;


            // Получаем запись очёта
            mgo_ul ul = _context.mgo_ul
                    .AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Получаем запись клиента
            mgo_kli ruk = _context.mgo_kli
                     .AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Получаем запись учреждения
            mgo_uvd uvd = _context.mgo_uvd
                             .AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Loads all of the institution's workers into memory, then picks the first with tip 4
            // whose arc is not true. The result stays null when the institution is missing.
            mgo_workers workers = uvd == null ? null : _context.mgo_workers
                                            .AsNoTracking()
                                            .Where(s => s.UidUvd == uvd.UidUvd)
                                            .ToList()
                                            .FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Получаем обьекты
            List<mgo_dh> dhs = _context.mgo_dh
                                         .AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();
            // Выбираем данные для шаблона
            res.CommonData["ishod"] = doc.GetDocSND();
            // A document without datedoc prints DateTime.MinValue's short date, not an empty
            // string.
            res.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            res.CommonData["lrrname"] = uvd?.name_bellator;
            res.CommonData["lrrdolgdp"] = workers?.dolg_dp;
            res.CommonData["lrrfiodp"] = workers?.GetIOFam_DP();
            res.CommonData["ulname"] = ul.namekrat;
            res.CommonData["delonum"] = ul.delo_num;
            // Resolves the client's dolg code through mgo_slov entries with nomsl 7016. rukdolg
            // becomes that entry's rdesc, or "" when there is no client or no match.
            mgo_slov dolgRuk = ruk == null ? null : _context.mgo_slov
                            .AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            res.CommonData["rukdolg"] = dolgRuk != null ? dolgRuk.rdesc : "";
            res.CommonData["rukfio"] = ruk?.GetIOFam();


            // Формируем строчную часть таблицы
            PrintDataTable table = new PrintDataTable();
            res.Tables["T1c1"] = table;
            // The counter advances only for rows actually added. With three linked objects where
            // the second has no mgo_ohrobj, the rows are numbered 1 and 2.
            int num = 1;
            foreach (mgo_dh dh in dhs)
            {
                // Runs one query per linked object. Links whose object row is missing are skipped.
                mgo_ohrobj ohr = _context.mgo_ohrobj
                         .AsNoTracking().FirstOrDefault(s => s.UidOhrobj == dh.UidOhrobj);

                if (ohr == null)
                    continue;

                PrintDataRow row = new PrintDataRow();

                row["T1c1"] = num++;
                row["c2"] = ohr.nameobj;

                // Takes the newest address by dateot among the object's tip-7 addresses. c3 is ""
                // when there is none.
                mgo_address addr = _context.mgo_address
                                        .AsNoTracking().OrderByDescending(s => s.dateot)
                                        .FirstOrDefault(s => s.tip == 7 && s.ParentUid == ohr.UidOhrobj);
                row["c3"] = addr != null ? addr.addr_full : "";

                table.Rows.Add(row);

            }

            return res;
        }
    }
}
