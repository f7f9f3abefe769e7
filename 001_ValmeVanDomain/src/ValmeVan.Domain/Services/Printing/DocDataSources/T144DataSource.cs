/*
 * Builds print data for one organisation: header fields (date, short name, head's post and name,
 * year) and a table "T1c1" of numbered clients grouped by a month label. An "ИТОГО" total row
 * closes each group, and a blank spacer row separates groups. Clients come from the caller in the
 * given order, or are loaded and sorted by datepp. Grouping depends on that order, because a label
 * that comes back later starts a new group.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T144DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T144DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_kli> klients)
        {
            var result = new PrintDataWithTables();
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            // If no mgo_ul row matches uidUl, an empty PrintDataWithTables is returned, with no
            // header fields and no table.
            if (ul == null)
            {
                return result;
            }
            // Dictionary 7016 gives the text of the head's post and 7034 the client category text;
            // each is loaded once and matched in memory by valsl.
            var list7016 = _context.mgo_slov.Where(w => w.nomsl == 7016).ToList();
            var list7034 = _context.mgo_slov.Where(w => w.nomsl == 7034).ToList();
            var klientRuk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            result.CommonData["date"] = DateTime.Today.ToShortDateString();
            result.CommonData["ulname"] = ul.namekrat;
            // rukdolg and rukfio stay null when there is no client matching NachUidKli, and
            // rukdolg also stays null when the post has no dictionary entry.
            result.CommonData["rukdolg"] = list7016.FirstOrDefault(w => w.valsl == klientRuk?.dolg)?.rdesc;
            result.CommonData["rukfio"] = klientRuk?.GetIOFam();
            var table = new PrintDataTable();
            result.Tables["T1c1"] = table;

            // The target year moves to next year in December: on 5 Dec 2024 year is 2025, so dt1
            // is 1 Mar 2025 and dt2 is 31 Dec 2025.
            var year = DateTime.Today.Year;
            if (DateTime.Today.Month == 12)
            {
                year++;
            }
            var dt1 = new DateTime(year, 3, 1);
            var dt2 = new DateTime(year, 12, 31);
            var currMontht = "";
            var grn = 0;
            result.CommonData["year"] = year.ToString();
            // The default selection is the organisation's clients with pr_status 1 or 12 and
            // datepp on or before dt2, sorted by datepp.
            if (klients == null)
            {
                klients =
                    _context.mgo_kli.AsNoTracking()
                        .Where(
                            w =>
                                w.UidUl == ul.UidUl && (w.pr_status == 1 || w.pr_status == 12) && w.datepp <= dt2)
                        .OrderBy(o => o.datepp)
                        .ToList();
            }

            var nom = 1;
            foreach (var klient in klients)
            {
                // A datepp before 1 March of the target year, or a missing one (read as
                // DateTime.MinValue), is labelled "Январь"; this branch never writes a total row.
                if (klient.datepp.GetValueOrDefault() < dt1)
                {
                    currMontht = "Январь";
                }
                else
                {
                    // Later dates are labelled with the previous month's name in the current
                    // culture, so datepp 10 May 2025 gives April's name.
                    var thm = klient.datepp.GetValueOrDefault().AddMonths(-1).ToString("MMMM");
                    if (currMontht != thm)
                    {
                        // When the label changes, a total row with the size of the finished group
                        // and an empty spacer row are added, then the counter resets. grn is 0
                        // before the first group, so nothing is written ahead of it.
                        if (grn > 0)
                        {
                            var trow = new PrintDataRow();
                            trow["T1c1"] = "";
                            trow["c2"] = "";
                            trow["c3"] = "";
                            trow["c4"] = "";
                            trow["c5"] = $"ИТОГО: {grn}";
                            trow["c6"] = "";
                            table.Rows.Add(trow);
                            trow = new PrintDataRow();
                            trow["T1c1"] = "";
                            trow["c2"] = "";
                            trow["c3"] = "";
                            trow["c4"] = "";
                            trow["c5"] = "";
                            trow["c6"] = "";
                            table.Rows.Add(trow);
                            grn = 0;
                        }
                        currMontht = thm;
                    }
                }
                var row = new PrintDataRow();
                // Numbering continues across all groups; total and spacer rows get no number.
                row["T1c1"] = nom++;
                row["c2"] = klient.GetFIO();
                row["c3"] = list7034.FirstOrDefault(w => w.valsl == klient.kodkat)?.rdesc;
                row["c4"] = klient.date_rsla.GetValueOrDefault().ToShortDateString();
                row["c5"] = currMontht;
                row["c6"] = klient.PpUlNameSovm;
                grn++;
                table.Rows.Add(row);
            }
            // This closes the last group, which the loop never closes; with no clients the table
            // stays empty.
            if (grn > 0)
            {
                var trow = new PrintDataRow();
                trow["T1c1"] = "";
                trow["c2"] = "";
                trow["c3"] = "";
                trow["c4"] = "";
                trow["c5"] = $"ИТОГО: {grn}";
                trow["c6"] = "";
                table.Rows.Add(trow);
            }
            return result;
        }
    }
}
