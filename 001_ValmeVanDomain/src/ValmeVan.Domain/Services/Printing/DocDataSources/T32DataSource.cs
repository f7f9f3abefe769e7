/*
 * Builds the placeholder values for a person's registration certificate from the person record
 * passed in. The person's organization is looked up first, and if it is missing an empty data set
 * is returned. Otherwise the organization's unit, the unit's current head worker, the person's
 * birth-place and actual addresses, the latest document of one type and the dictionary text for
 * the person's position are each read without change tracking. All of these are written into
 * CommonData under fixed keys.
 */
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T32DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T32DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// Справка о постановки сотрдуника на учет
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            var data = new PrintDataWithTables();
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            if (ul == null)
            {
                return data;
            }
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adruvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the unit are loaded into memory and then filtered there; arc != true
            // also accepts workers whose arc flag is null, so only rows explicitly marked archived
            // are excluded.
            var lrruser = uvd == null ? null : _context.mgo_workers
                .AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == (int?)TipWorker.Начальник && s.arc != true);

            data.CommonData["lrrdolgdp"] = lrruser?.dolg_dp;
            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrrfiodp"] = lrruser?.GetIOFam_DP();
            data.CommonData["klifio"] = kli.GetFIO();
            data.CommonData["f"] = kli.f;
            data.CommonData["i"] = kli.i;
            data.CommonData["o"] = kli.o;
            // A missing birthday yields the short date of DateTime.MinValue rather than an empty
            // value.
            data.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();

            var mgorod = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TipAdress.Место_рождения && s.ParentUid == kli.UidKli);
            data.CommonData["mr"] = mgorod?.addr_full;

            // Sorting by dateot descending makes FirstOrDefault return the address with the latest
            // dateot; if there is none, both areg and tel become null.
            var factAdress = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TipAdress.Фатический && s.ParentUid == kli.UidKli);
            data.CommonData["areg"] = factAdress?.addr_full;
            data.CommonData["tel"] = factAdress?.telefon;


            var nou = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)tipDoc.НаделениеСЗ && d.ParentUid == kli.UidKli);
            data.CommonData["nouname"] = nou?.vidana;

            var dolg = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)NomSprav.s7016_DolgKli && d.valsl == kli.dolg);
            data.CommonData["dolg"] = dolg != null ? dolg.rdesc : "";
            data.CommonData["ulname"] = ul.namekrat;
            return data;
        }
    }
}
