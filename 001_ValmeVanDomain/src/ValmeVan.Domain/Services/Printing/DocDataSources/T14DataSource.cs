/*
 * Builds the print data for a document whose parent is an organisation (ul), filling common fields
 * and four tables about the people linked to it. The organisation leads to its uvd unit, the
 * unit's latest address and its workers; two active workers, of tip 4 and tip 7, fill the
 * signature fields. The current user from ProgramContext supplies the inspector fields. Each
 * mgo_dd row of the document points through list_uidoc to another document and its person (kli).
 * The four tables walk those rows again and again, querying per row, with each table's counter and
 * duplicate list reset before use.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using Syncfusion.DocIO.DLS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T14DataSource : ITemplateDataSource
    {
        BellatorContext _context;
        public T14DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Returns an empty result when the document is not found; otherwise all four tables are
        /// always added, even when there are no mgo_dd rows.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables result = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }
            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s =>
                       s.UidUl == doc.ParentUid);
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            mgo_address address = uvd == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The workers are loaded once into a list, so both role lookups below run in memory;
            // without a unit the list is empty and both roles come out null.
            var workersUVD = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList();
            mgo_workers uvdArc = workersUVD
                .FirstOrDefault(s => s.tip == 4 && s.arc != true);
            mgo_workers bellatorArc = workersUVD
                .FirstOrDefault(s => s.tip == 7 && s.arc != true);
            var docD = _context.mgo_dd.AsNoTracking()
                    .Where(w => w.uidoc == doc.uidoc).ToList();
            mgo_doc rsla = null;
            mgo_kli kli = null;
            mgo_dg keyor = null;
            mgo_kxo_or kxoor = null;

            // ToShortDateString follows the current culture, and a missing datedoc prints as the
            // DateTime.MinValue date.
            result.CommonData["date"] = $"{doc.datedoc.GetValueOrDefault().ToShortDateString()}";
            result.CommonData["naspunkt"] = address != null ? address.obl : "";
            result.CommonData["vhod"] = doc.GetOsnDocND();
            result.CommonData["uvddolg"] = uvdArc != null ? uvdArc.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["uvdzvan"] = uvdArc?.zvan;
            result.CommonData["uvdfio"] = uvdArc?.GetIOFam();
            result.CommonData["lrrdolg"] = bellatorArc != null ? bellatorArc.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["lrrzvan"] = bellatorArc?.zvan;
            result.CommonData["lrrfio"] = bellatorArc?.GetIOFam();
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg 
                + " " + uvd?.name_bellator + " " 
                + ProgramContext.CurrentUser.zvan
                + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["ulname"] = ul?.namekrat;

            // Lists each distinct person once, matched by GetFIO text, numbered by rows actually
            // added: linked persons A, A, B give rows 1 A and 2 B.
            PrintDataTable table1c1 = new PrintDataTable();
            result.Tables["T1c1"] = table1c1;
            List<String> fios = new List<string>();
            int i = 1;
            foreach (var d in docD)
            {
                rsla = _context.mgo_doc.AsNoTracking()
                    .FirstOrDefault(s => s.uidoc == d.list_uidoc);
                if (rsla != null)
                {
                    kli = _context.mgo_kli.AsNoTracking()
                        .FirstOrDefault(s => s.UidKli == rsla.ParentUid);
                }
                if(kli!=null && !fios.Contains(kli.GetFIO()))
                {
                    var row = new PrintDataRow();
                    row["T1c1"] = (i++);
                    row["c2"] = kli.GetFIO();
                    table1c1.Rows.Add(row);
                    fios.Add(kli.GetFIO());
                }
            }


            // Unlike T1c1, this table adds one row per mgo_dd entry with no removal of duplicates,
            // so A, A, B gives three rows, each with the task description found for its document.
            PrintDataTable table2c1 = new PrintDataTable();
            result.Tables["T2c1"] = table2c1;
            i = 1;
            foreach (var d in docD)
            {
                PrintDataRow prow = new PrintDataRow();
                rsla = _context.mgo_doc.AsNoTracking()
                    .FirstOrDefault(s => s.uidoc == d.list_uidoc);
                if (rsla != null)
                {
                    kli = _context.mgo_kli.AsNoTracking()
                        .FirstOrDefault(s => s.UidKli == rsla.ParentUid);
                }
                short pr_task;
                // If rsla is null, the string passed to TryParse is null, the parse fails and no
                // dictionary lookup runs, so c3 stays null; otherwise the task code is looked up
                // in dictionary 7017 by valsl.
                mgo_slov slov = short.TryParse(rsla?.pr_task.ToString(), out pr_task)
                    ? _context.mgo_slov.AsNoTracking()
                    .FirstOrDefault(s => s.nomsl == 7017 && s.valsl == pr_task) : null;
                prow["T2c1"] = (i++);
                prow["c2"] = kli?.GetFIO();
                prow["c3"] = slov?.rdesc;
                table2c1.Rows.Add(prow);
            }

            // One row per mgo_dd entry with the person's name, the linked document's number and
            // weapon data reached through dg and kxo_or.
            PrintDataTable table3c1 = new PrintDataTable();
            result.Tables["T3c1"] = table3c1;
            i = 1;
            foreach (var d in docD)
            {
                var prow = new PrintDataRow();
                rsla = _context.mgo_doc.AsNoTracking()
                    .FirstOrDefault(s => s.uidoc == d.list_uidoc);
                if (rsla != null)
                {
                    kli = _context.mgo_kli.AsNoTracking()
                        .FirstOrDefault(s => s.UidKli == rsla.ParentUid);
                }
                if (kli != null)
                {
                    keyor = _context.mgo_dg.AsNoTracking()
                         .FirstOrDefault(dg => dg.uidoc == rsla.uidoc);
                }
                // kxoor is cleared on every row so that weapon text is written only when a kxo_or
                // record is found during the current iteration.
                kxoor = null;
                if (keyor != null)
                {
                    kxoor = _context.mgo_kxo_or.AsNoTracking()
                        .FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
                }
                prow["T3c1"] = (i++);
                prow["c2"] = kli?.GetFIO();
                prow["c3"] = rsla?.nomdocstr;
                prow["c4"] = kxoor != null ? kxoor.orseria + " " + kxoor.ornomer + ", " + kxoor.gw_orug + "г.в." : "";
                table3c1.Rows.Add(prow);
            }
            // The _dp variants of rank, post and name come from the tip 4 worker, unlike the lrr
            // fields above, which come from the tip 7 worker.
            result.CommonData["lrrdolgdp"] = uvdArc?.dolg_dp + " " + uvd?.name_bellator;
            result.CommonData["lrrzvandp"] = uvdArc?.zvan_dp;
            result.CommonData["lrrfiodp"] = uvdArc?.GetIOFam_DP();
            result.CommonData["year"] = doc.datedoc.GetValueOrDefault().Year.ToString();
            // Lists each distinct person once more, adding to the name their latest active tipdoc
            // 11 document and their latest tip 5 address, joined with "; ".
            PrintDataTable table4c1 = new PrintDataTable();
            result.Tables["T4c1"] = table4c1;
            i =1;
            // fios still holds the names from T1c1, so it must be cleared here, or every person
            // already listed there would be skipped.
            fios.Clear();
            var fio = "";
            foreach (var d in docD)
            {
                rsla = _context.mgo_doc.AsNoTracking()
                    .FirstOrDefault(w => w.uidoc == d.list_uidoc);
                if (rsla != null)
                {
                    kli = _context.mgo_kli.AsNoTracking()
                        .FirstOrDefault(w => w.UidKli == rsla.ParentUid);
                }
                if (kli != null && !fios.Contains(kli.GetFIO()))
                {
                    var row = new PrintDataRow();
                    row["T4c1"] = (i++);
                    fio = kli.GetFIO();
                    var doc2 = _context.mgo_doc.AsNoTracking()
                        .OrderByDescending(t => t.datedoc)
                        .FirstOrDefault(t => t.tipdoc == 11 
                        && t.doc_status == 1 && t.ParentUid == kli.UidKli);
                    if(doc2 != null)
                    {
                        fio += "; " + doc2.GetDocSND();
                    }
                    // Overwriting address here does not change naspunkt, because that field was
                    // filled from the unit's address before these loops ran.
                    address = _context.mgo_address.AsNoTracking()
                        .OrderByDescending(a => a.dateot)
                        .FirstOrDefault(a => a.tip == 5 && a.ParentUid == kli.UidKli);
                    if(address!=null)
                    {
                        fio += "; " + address.addr_full;
                    }
                    row["c2"] = fio;
                    table4c1.Rows.Add(row);
                    // The plain GetFIO value is stored, not the extended fio string, because the
                    // duplicate check compares against GetFIO.
                    fios.Add(kli.GetFIO());
                }
            }
            return result;
        }
    }
}
