/*
 * Collects print data for one document, looked up by uidoc. It loads the document, then its parent
 * organization (mgo_ul), the organization's head, its latest address and its linked uvd record
 * with one worker, and writes their values into CommonData. Each mgo_dk row of the document
 * becomes a numbered row of table "T1c1", holding a person's name, birth date, two dictionary
 * descriptions and an optional end date.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T21DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T21DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();

            // Составитель приказа - заполняем листы для печати
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            // An unknown uidoc returns an empty result with no keys or tables.
            if (doc == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Every lookup after ul is skipped when ul is null, so the related CommonData values
            // become null.
            var ulRuk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Takes the newest address by dateot among the organization's entries with pr_status 1
            // and tip 1 or 3.
            var bld = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s =>
                s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var bellatorAdr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The filter runs on the loaded list, and "arc != true" counts a null arc as not
            // archived.
            var bellatorDolg = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(
                s => s.tip == 4 && s.arc != true);
            var dkList = _context.mgo_dk.AsNoTracking().Where(w=>w.uidoc==doc.uidoc).ToList();

            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["ulruk"] = ulRuk?.GetFIO();
            result.CommonData["uladres"] = bld?.addr_full;

            var cm = _context.mgo_slovkodregion.AsNoTracking().FirstOrDefault(s => s.kodregion == doc.vidana_code);
            // A missing region entry gives an empty string, not null.
            result.CommonData["comissname"] = cm != null ? cm.CommissionPp : "";
            // Null parts print as empty text, so with no worker and name_bellator "X" the value is
            // " X".
            result.CommonData["lrrdolg"] = $"{bellatorDolg?.dolg} {uvd?.name_bellator}";
            result.CommonData["lrrfio"] = bellatorDolg?.GetIOFam();
            result.CommonData["date"] = DateTime.Today.ToLongDateString();

            var table = new PrintDataTable();
            result.Tables["T1c1"] = table;

            // Numbering counts only added rows: a dk entry with no matching kli is skipped before
            // i increments.
            var i = 1;

            foreach (var dk in dkList)
            {
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == dk.UidKli);
                if (kli == null) continue;

                var row = new PrintDataRow();
                row["T1c1"] = i++;
                // A null birthday prints the short date of the default DateTime value.
                row["c2"] = kli.GetFIO()+", "+kli.birthday.GetValueOrDefault().ToShortDateString();
                // A kodkat with no match in dictionary 7034 leaves the cell empty.
                var kat = _context.mgo_slov.AsNoTracking()
                    .FirstOrDefault(d => d.nomsl == 7034 && (int)d.valsl == kli.kodkat);
                row["c3"] = kat != null ? kat.rdescf : "";
                var chd = _context.mgo_slov.AsNoTracking()
                    .FirstOrDefault(d => d.nomsl == 7013 && (int)d.valsl == kli.vidpp);
                row["c4"] = chd != null ? chd.rdescf : "";

                // A datepp value prints as "до" followed by its short date, and an empty datepp
                // leaves the cell empty.
                row["c5"] = kli.datepp.HasValue ? "до "+kli.datepp.Value.ToShortDateString() : "";
                table.Rows.Add(row);
            }

            return result;
        }
    }
}
