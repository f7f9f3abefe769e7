/*
 * Builds the print fields for one document. It loads the document by id, follows its ParentUid to
 * an mgo_ul row and that row's UidUvd to an mgo_uvd row, then picks one non-archived worker of
 * that unit. The document number and the dateot day, month and year are always written. The
 * worker's dolg_dp, GetIOFam text and the document date fill each of seven numbered slots only
 * where that slot's chodservice flag is true.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T104DataSource:ITemplateDataSource
    {
        /// <summary>
        /// Every query through this context uses AsNoTracking, so nothing loaded here is tracked
        /// for saving.
        /// </summary>
        private readonly BellatorContext _context;

        public T104DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            // An unknown id returns an empty PrintDataWithTables instead of null.
            if (doc == null) return data;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // All workers of the unit are loaded first and then filtered in memory. A worker
            // matches when tip equals the user_post value shown and arc is false or null. With no
            // match, or no uvd, worker is null, so dolg and fio are null too.
            var worker = uvd == null ? null : _context.mgo_workers.AsNoTracking()
                                        .Where(s => s.UidUvd == uvd.UidUvd).ToList()
                                        .FirstOrDefault(s => s.tip == (int?) user_post.Сотрудник_Нач_драг_команды && (s.arc??false)==false);
            var dolg = worker?.dolg_dp;
            var fio = worker?.GetIOFam();
            // A null datedoc becomes DateTime.MinValue, formatted in the current culture's short
            // date pattern, for example 01.01.0001.
            var dateStr = doc.datedoc.GetValueOrDefault().ToShortDateString();

            data.CommonData["LicNum"] = doc.nomdocstr;

            // A null dateot likewise gives day "01" and year "0001".
            data.CommonData["d1"] = doc.dateot.GetValueOrDefault().ToString("dd");
            data.CommonData["m1"] = doc.dateot.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y1"] = doc.dateot.GetValueOrDefault().ToString("yyyy");

            // Only a true flag fills a slot; false or null writes empty strings. When the flag is
            // true but no worker was found, NachDolg and NachFio get null rather than "".
            data.CommonData["NachDolg1"] = doc.chodservice1 == true ? dolg : "";
            data.CommonData["NachFio1"] = doc.chodservice1 == true ? fio : "";
            data.CommonData["dateresh1"] = doc.chodservice1 == true ? dateStr : "";

            data.CommonData["NachDolg2"] = doc.chodservice2 == true ? dolg : "";
            data.CommonData["NachFio2"] = doc.chodservice2 == true ? fio : "";
            data.CommonData["dateresh2"] = doc.chodservice2 == true ? dateStr : "";

            data.CommonData["NachDolg3"] = doc.chodservice3 == true ? dolg : "";
            data.CommonData["NachFio3"] = doc.chodservice3 == true ? fio : "";
            data.CommonData["dateresh3"] = doc.chodservice3 == true ? dateStr : "";

            data.CommonData["NachDolg4"] = doc.chodservice4 == true ? dolg : "";
            data.CommonData["NachFio4"] = doc.chodservice4 == true ? fio : "";
            data.CommonData["dateresh4"] = doc.chodservice4 == true ? dateStr : "";

            data.CommonData["NachDolg5"] = doc.chodservice5 == true ? dolg : "";
            data.CommonData["NachFio5"] = doc.chodservice5 == true ? fio : "";
            data.CommonData["dateresh5"] = doc.chodservice5 == true ? dateStr : "";

            data.CommonData["NachDolg6"] = doc.chodservice6 == true ? dolg : "";
            data.CommonData["NachFio6"] = doc.chodservice6 == true ? fio : "";
            data.CommonData["dateresh6"] = doc.chodservice6 == true ? dateStr : "";

            data.CommonData["NachDolg7"] = doc.chodservice7 == true ? dolg : "";
            data.CommonData["NachFio7"] = doc.chodservice7 == true ? fio : "";
            data.CommonData["dateresh7"] = doc.chodservice7 == true ? dateStr : "";


            return data;
        }
    }
}
