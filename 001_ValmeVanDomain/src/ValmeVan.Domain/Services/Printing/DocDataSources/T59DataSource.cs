/*
 * Builds the print data for one uvd record: header fields in CommonData plus one table, "T1c1",
 * whose rows depend on the template type. Shared lookups come first: the latest address, a worker
 * with tip 4, the kom and predkom document settings, and the allowed organization types. Template
 * type 15 lists documents of tipdoc 1 dated within the period, with their linked clients. Template
 * type 17 lists clients whose datepp falls within the period, grouped by organization short name.
 * In both cases, each organization gets a header row followed by numbered client rows, and "kol"
 * receives the total number of client rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Fills print templates from the database context passed to the constructor; each call reads
    /// with AsNoTracking, so nothing it loads is tracked for saving.
    /// </summary>
    public class T59DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T59DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables when uvd is null; otherwise dateBegin and dateEnd
        /// are read through .Value and must both be set.
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var result = new PrintDataWithTables();
            if (uvd != null)
            {
                // Takes the address with the latest dateot among those whose ParentUid is the uvd,
                // so "lrradres" stays null when the uvd has no address.
                var adrlrr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                        .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

                // Loads every worker of the uvd into memory, then keeps the first one with tip 4.
                var bellator = _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                        .FirstOrDefault(s => (int?)s.tip == 4);

                // Neither docset lookup filters by uvd; each takes the first row with the given
                // tip.
                var kom =
                    _context.mgo_docset.AsNoTracking()
                        .FirstOrDefault(s => (int?) s.tip == 1);
                var predkom =
                    _context.mgo_docset.AsNoTracking()
                        .FirstOrDefault(s => (int?) s.tip == 4);


                // Holds the distinct organization types other than 2; the queries below use it
                // with Contains to filter organizations by type.
                var listTipOrgForPp = new List<short?>();
                foreach (var item in _context.mgo_tiporg.Where(w => w.tiporg != 2).Select(s => s.tiporg).Distinct())
                {
                    listTipOrgForPp.Add(item);
                }

                // Templates other than 15 and 17 keep an empty title.
                result.CommonData ["title1"] = "";
                switch (shablons.tipshablon)
                {
                    case 15:
                        result.CommonData["title1"] = "о вручении (направлении) приглашения для прохождения";
                        break;
                    case 17:
                        result.CommonData["title1"] = "о сроках прохождения";
                        break;
                }
                result.CommonData ["lrrname"] = uvd.name_bellator;
                result.CommonData ["lrradres"] = adrlrr?.addr_full;
                // Joins the short date strings of both bounds in the current culture.
                result.CommonData ["period"] = "с " + dateBegin.Value.ToShortDateString() + " по " + dateEnd.Value.ToShortDateString();
                result.CommonData["kom"] = "";
                if (kom != null)
                {
                    result.CommonData["kom"] = kom?.vl;
                }
                result.CommonData["predkom"] = "";
                if (predkom != null)
                {
                    result.CommonData["predkom"] = predkom?.vl;
                }
                result.CommonData ["lrrdolg"] = "";
                if (bellator != null)
                {
                    // Combines the worker's dolg and the uvd name, separated by a space.
                    result.CommonData["lrrdolg"] = bellator?.dolg + " " + uvd.name_bellator;
                }
                result.CommonData ["lrrfio"] = "";
                if (bellator != null)
                { 
                    result.CommonData["lrrfio"] = bellator?.GetIOFam();
                }
                // Header and client rows share the column keys "T1c1" and c2 to c6, and "T1c1" is
                // also the table's key in Tables; for any other template type the table stays
                // empty and "kol" becomes "0".
                var table = new PrintDataTable();
                result.Tables["T1c1"] = table;
                
                // count1 numbers client rows within one group, and colkl accumulates the client
                // rows across all groups.
                var count = 1;
                var count1 = 1;
                var colkl = 0;
                switch (shablons.tipshablon)
                {
                    case 15:
                        var listShow = _context.mgo_ul.AsNoTracking().Where(w =>
                        w.UidUvd == uvd.UidUvd
                          && listTipOrgForPp.Contains(w.tiporg)
                          && w.pr_status == 1)
                                .Select(s => s.UidUl).ToList();
                        // Pairs each document with its mgo_dk rows; uidoc is cast to Guid? so the
                        // key types on both sides match. Sorting happens in memory after ToList,
                        // and nomdocstr orders as text, so "10" sorts before "9".
                        var dks = _context.mgo_doc.AsNoTracking().Where(d => d.tipdoc == 1
                                                                             && listShow.Contains(d.ParentUid)
                                                                             && d.datedoc >= dateBegin.Value &&
                                                                             d.datedoc <= dateEnd.Value)
                                                                             .GroupJoin(_context.mgo_dk.AsNoTracking(), 
                                                                             t => (Guid?)t.uidoc, 
                                                                             t2 => t2.uidoc, 
                                                                             (s, dk) => new { P = s, Dk = dk })
                                                                             .ToList()
                                                                             .OrderBy(b => b.P.ParentUid)
                                                                             .ThenBy(b => b.P.nomdocstr);
                        foreach (var lds in dks)
                        {
                            // A document is listed only if at least one linked client exists whose
                            // datepp year is at most the current year; a null datepp becomes year
                            // 1 through GetValueOrDefault and therefore passes.
                            if (lds.Dk.Select(ldk => _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ldk.UidKli))
                                    .Any(k => k != null && k.datepp.GetValueOrDefault().Year <= DateTime.Now.Year))
                            {
                                // The organization header row is added only when the document's
                                // ParentUid resolves to an mgo_ul row, but the client rows below
                                // are added either way.
                                var ulname = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl==lds.P.ParentUid);
                                if (ulname != null)
                                {
                                    var row = new PrintDataRow();
                                    row["T1c1"] = "";
                                    row["c2"] = ulname.namekrat;
                                    row ["c3"] = "Приглашение №" + lds.P.nomdocstr;
                                    row["c4"] = "";
                                    row["c5"] = "";
                                    row["c6"] = "";
                                    table.Rows.Add(row);
                                }
                                // Restarting at 1 makes numbering begin again under each document.
                                count1 = 1;
                                foreach (var ldk in lds.Dk)
                                {
                                    var k = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ldk.UidKli);
                                    // The same year test as above, applied per client, so only
                                    // clients that passed it receive rows.
                                    if (k != null && k.datepp.GetValueOrDefault().Year <= DateTime.Today.Year)
                                    {
                                        var row = new PrintDataRow();
                                        count++;
                                        row["T1c1"] = count1++;
                                        row["c2"] = k.GetFIO();
                                        // The descriptions come from dictionary mgo_slov: 7040 and
                                        // 7034 are looked up by the dk row's kodkat, and 7013 by
                                        // the client's vidpp.
                                        var dolgn = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7040
                                                                                              && d.valsl == ldk.kodkat);
                                        row["c3"] = dolgn != null ? dolgn.rdescf : "";
                                        var dolgnpp =
                                            _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7013
                                                                                            && d.valsl == k.vidpp);
                                        row["c4"] = dolgnpp != null ? dolgnpp.rdescf : "";
                                        var dolgnpp1 =
                                            _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7034
                                                                                            && d.valsl == ldk.kodkat);
                                        row["c5"] = dolgnpp1 != null ? dolgnpp1.rdescf : "";
                                        row["c6"] = k.datepp != null ? k.datepp.Value.ToShortDateString() : "";
                                        table.Rows.Add(row);
                                    }
                                }

                                // count1 ends one past the last number used; for example, three
                                // matching clients leave it at 4, which adds 3.
                                colkl =colkl + (count1 - 1);
                            }
                        }
                        break;
                    case 17:
                        // Keeps clients of active organizations (pr_status 1) belonging to the uvd
                        // with an allowed type, with client status 1 or 2, and a datepp that is
                        // set, is not GlobalDictionary.MinMySqlDate and lies within the period
                        // inclusively. Groups use the short name as their key, so organizations
                        // sharing a short name fall into one group.
                        var kliks = _context.mgo_kli.AsNoTracking().Where(k => 
                                            k.mgo_ul.UidUvd==uvd.UidUvd
                                            && listTipOrgForPp.Contains(k.mgo_ul.tiporg)
                                            && k.mgo_ul.pr_status==1
                                            && (k.pr_status==1 || k.pr_status==2)
                                            && k.datepp!=null
                                            && k.datepp!=GlobalDictionary.MinMySqlDate 
                                            && k.datepp>=dateBegin.Value
                                            && k.datepp<=dateEnd.Value).GroupBy(k=>k.mgo_ul.namekrat)
                                            .OrderBy(o=>o.Key);
                        // ToList materializes the groups before the loop issues its own dictionary
                        // queries.
                        foreach (var g in kliks.Select(x => new {UlName=x.Key,ListKli=x}).ToList())
                        {
                            count ++;
                            // count starts at 1 and is incremented just before this test, so the
                            // test passes for every group and each group gets a header row.
                            if (count > 1)
                            {
                                var row = new PrintDataRow();
                                row["T1c1"] = "";
                                row ["c2"] = g.UlName;
                                row["c3"] = "";
                                row["c4"] = "";
                                row["c5"] = "";
                                row["c6"] = "";
                                table.Rows.Add(row);
                            }
                            
                            count1 = 1;
                            // Clients within a group are ordered by f, and numbering restarts at 1
                            // for each group.
                            foreach (var k in g.ListKli.OrderBy(s=>s.f))
                            {
                            
                                var row = new PrintDataRow();
                                count++;
                                row["T1c1"] = count1++;
                                row["c2"] = k.GetFIO();
                                // Unlike template 15, all of these lookups use the client's own
                                // kodkat and vidpp.
                                var dolgn = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7040
                                                                                      && d.valsl == k.kodkat);
                                row["c3"] = dolgn != null ? dolgn.rdescf : "";
                                var dolgnpp =
                                    _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7013
                                                                                    && d.valsl == k.vidpp);
                                row["c4"] = dolgnpp != null ? dolgnpp.rdescf : "";
                                var dolgnpp1 =
                                    _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7034
                                                                                     && d.valsl == k.kodkat);
                                row["c5"] = dolgnpp1 != null ? dolgnpp1.rdescf : "";
                                row["c6"] = k.datepp != null ? k.datepp.Value.ToShortDateString() : "";
                                table.Rows.Add(row);
                            }

                            colkl = colkl + (count1 - 1);
                        }
                        break;

                }

                // Header rows are excluded, so "kol" counts only numbered client rows.
                result.CommonData["kol"] = colkl.ToString();
            }
            return result;
        }
    }
}
