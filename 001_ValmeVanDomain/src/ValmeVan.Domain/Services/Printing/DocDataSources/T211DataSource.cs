/*
 * Builds print data for a commission document: header fields about the organisation, its address,
 * the given commission name and a worker of the linked mgo_uvd unit. A table "T1c1" holds one
 * numbered row per supplied client. Clients are never loaded here, so a null list or an unknown
 * organisation gives an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T211DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T211DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl, string comissName, List<mgo_kli> klients)
        {
            var result = new PrintDataWithTables();
            // Both guards return before any header field is set, so the template gets nothing to
            // fill.
            if (klients == null)
            {
                return result;
            }
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (ul == null)
            {
                return result;
            }
            var klientRuk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // The organisation's address is the latest one by dateot among active addresses of
            // type 1 or 3; if there is none, uladres is null.
            var uladr =
                _context.mgo_address.AsNoTracking()
                    .OrderByDescending(s => s.dateot)
                    .FirstOrDefault(
                        s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The unit's address and worker are looked up only when UidUvd matches a unit; the
            // address has no type or status filter and is simply the latest by dateot.
            var lrradr = uvd == null ? null :
                _context.mgo_address.AsNoTracking()
                    .OrderByDescending(d => d.dateot)
                    .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the unit are loaded, then the first with tip 4 whose arc is false or
            // null is chosen in memory.
            var lrrklient = uvd == null ? null :
                _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(
                    s => s.tip == 4 && s.arc != true);
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["ulruk"] = klientRuk?.GetFIO();
            result.CommonData["uladres"] = uladr?.addr_full;
            result.CommonData["comissname"] = comissName;
            // With no worker and no unit this still yields a single space, not null.
            result.CommonData["lrrdolg"] = $"{lrrklient?.dolg} {uvd?.name_bellator}";
            result.CommonData["lrrfio"] = lrrklient?.GetIOFam();
            // The date field is sent as an empty string, not today's date.
            result.CommonData["date"] = "";
            var table = new PrintDataTable();
            result.Tables["T1c1"] = table;
            var nom = 1;
            foreach (var klient in klients)
            {
                var row = new PrintDataRow();
                row["T1c1"] = nom++;
                row["c2"] = $"{klient.GetFIO()}, {klient.birthday.GetValueOrDefault().ToShortDateString()}";
                // Category (7034) and kind (7013) texts are queried for each client, two database
                // queries per row; a missing entry gives an empty cell.
                var slovKat = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7034 && d.valsl == klient.kodkat);
                row["c3"] = slovKat != null ? slovKat.rdescf : "";
                var slovVid = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7013 && d.valsl == klient.vidpp);
                row["c4"] = slovVid != null ? slovVid.rdescf : "";
                // c5 is "до " followed by the short date in the current culture; it is empty when
                // datepp is missing.
                row["c5"] = klient.datepp == null ? "" : "до " + klient.datepp.Value.ToShortDateString();
                table.Rows.Add(row);
            }
            return result; 
        }
    }
}
