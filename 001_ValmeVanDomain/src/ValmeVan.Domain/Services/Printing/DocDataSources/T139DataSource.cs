/*
 * Builds print data for one template from an mgo_ul record and a caller-supplied list of mgo_kli
 * clients, reading everything through the shared context with no-tracking queries. The common
 * fields come from three sources: the mgo_ul record, the mgo_kli record its NachUidKli points to,
 * and an mgo_slov lookup of that client's dolg. Table "T1c1" then gets one row per client, in list
 * order, and each row is filled by six separate queries. When no mgo_ul record matches uidUl, an
 * empty PrintDataWithTables is returned with no fields and no table.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T139DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T139DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_kli> klients)
        {
            var printData = new PrintDataWithTables();
            var ul = _context.mgo_ul
                .AsNoTracking()
                .FirstOrDefault(k => k.UidUl == uidUl);
            if (ul == null)
                return printData;

            var nachKli = _context.mgo_kli
                .AsNoTracking()
                .FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // This is null when NachUidKli matches no client, and the null-conditional reads then
            // leave "dolg" and "rukfio" null.
            short? kodRukDolg = nachKli?.dolg;
            var rukDolg = _context.mgo_slov
                .AsNoTracking()
                .FirstOrDefault(d => d.nomsl == 7016 && d.valsl == kodRukDolg);

            printData.CommonData["ulname"] = ul.namekrat;
            printData.CommonData["dolg"] = rukDolg?.rdesc;
            printData.CommonData["rukfio"] = nachKli?.GetIOFam();
            printData.CommonData["date"] = DateTime.Today.ToLongDateString();
            var t1c1 = new PrintDataTable();
            printData.Tables["T1c1"] = t1c1;
            // Row numbers start at 1 and follow the order of klients. An empty list still
            // registers the table, just with no rows.
            int i = 1;
            foreach (var klient in klients)
            {
                var row = new PrintDataRow();
                row["T1c1"] = i++;
                row["c2"] = klient.GetFIO();
                var dolg = _context.mgo_slov
                    .AsNoTracking()
                    .FirstOrDefault(d => d.nomsl == 7016 && d.valsl == klient.dolg);
                row["c3"] = dolg?.rdesc;
                // A missing birthday becomes DateTime.MinValue, so the column prints that date
                // instead of staying blank.
                row["c4"] = klient.birthday.GetValueOrDefault().ToShortDateString();
                // Takes the tip 8 address row with the newest dateot for this client.
                var kliAddress = _context.mgo_address
                    .AsNoTracking()
                    .OrderByDescending(d => d.dateot)
                    .FirstOrDefault(s => s.tip == 8 && s.ParentUid == klient.UidKli);
                row["c5"] = kliAddress?.addr_full;
                // Each optional column is preset to an empty string so the row always has the key.
                // It is overwritten only when a matching record is found.
                row["c6"] = "";
                var kliDoc = _context.mgo_doc
                    .AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1 && d.ParentUid == klient.UidKli);
                if (kliDoc != null)
                    row["c6"] = kliDoc.GetPassportSNDVC();
                row["c7"] = "";
                // This reads mgo_address, not mgo_doc: the newest tip 5 row, printed as its
                // addr_full followed by its dateot.
                var kliPrava = _context.mgo_address
                    .AsNoTracking()
                    .OrderByDescending(d => d.dateot)
                    .FirstOrDefault(s => s.tip == 5 && s.ParentUid == klient.UidKli);
                if (kliPrava != null)
                    row["c7"] = kliPrava.addr_full + ", " + kliPrava.dateot.ToShortDateString();
                row["c8"] = "";
                var kliSND = _context.mgo_doc
                    .AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(d => d.tipdoc == 68 && d.doc_status == 1 && d.ParentUid == klient.UidKli);
                if (kliSND != null)
                    row["c8"] = kliSND.GetDocSND();
                row["c9"] = "";
                // Accepts either tipdoc 17 or 15 and keeps the newest by datedoc among those with
                // doc_status 1.
                var kliSNDSV = _context.mgo_doc
                    .AsNoTracking()
                    .OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(d => (d.tipdoc == 17 || d.tipdoc == 15) && d.doc_status == 1 && d.ParentUid == klient.UidKli);
                if (kliSNDSV != null)
                    row["c9"] = kliSNDSV.GetDocSNDSVno();

                t1c1.Rows.Add(row);
            }
            return printData;
        }
    }
}
