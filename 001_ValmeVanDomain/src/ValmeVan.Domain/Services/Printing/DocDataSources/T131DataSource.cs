/*
 * Builds print data for one kxo record, returning an empty PrintDataWithTables when no such record
 * exists. Otherwise it follows the record to its ul and, from there, to an address, the head and
 * their dolg dictionary entry, the newest UlProv document with its result, the newest executed PSO
 * document, and a worker of the linked uvd. It writes these into named CommonData fields and fills
 * one table from the record's mgo_kxo_or rows. All queries use AsNoTracking, so nothing read here
 * is tracked by the context.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T131DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T131DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// uidKxo is matched against mgo_kxo.UidKxo, and the PSO document search later also filters
        /// on it as ParentUid.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidKxo)
        {
            var result = new PrintDataWithTables();

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(k => k.UidKxo == uidKxo);
            if (kxo == null)
                return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == kxo.UidUl);
            var bellator = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            // Takes the address with the latest dateot among active (pr_status 1) addresses of tip
            // 2 or 3; its addr_full, telefon and e_mail fill the uladresfakt, ultel and ulemail
            // fields.
            var insp = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var ukl = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            // Stays 0 when there is no head record or its dolg is null, and the dictionary lookup
            // below then searches for valsl 0.
            short? kodDolg = 0;
            if (ukl != null)
            {
                if (ukl.dolg != null)
                    kodDolg = ukl.dolg;
            }

            var dolgUKL = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == (int)NomslType.UlDolg && s.valsl == kodDolg);

            // Newest UlProv document of the ul by datedoc; its po row and the UlPoResult
            // dictionary entry for rezult_cd are loaded only when the previous step found
            // something, otherwise they stay null.
            var ulprov = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == (int)TipDocType.UlProv && s.ParentUid == ul.UidUl);
            var po = ulprov != null ? _context.mgo_po.AsNoTracking().FirstOrDefault(s => s.uidoc == ulprov.uidoc) : null;
            var rezultProv = po != null ? _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == (int) NomslType.UlPoResult && s.valsl == po.rezult_cd) : null;

            var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == (int)TipDocType.PSO && s.doc_status == (int)DocstatusType.Execute && s.ParentUid == uidKxo);

            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Loads all workers of the uvd and picks the first with tip 4 whose arc is false or
            // null; with no uvd the lrr fields get an empty string or null.
            var workdp = uvd == null ? null : _context.mgo_workers.AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);


            result.CommonData["date"] = DateTime.Today.ToLongDateString();

            result.CommonData["lrrdolgdp"] = workdp != null ? workdp.dolg_dp + " " + uvd?.name_uvd : "";
            result.CommonData["lrrzvandp"] = workdp?.zvan_dp;
            result.CommonData["lrrfiodp"] = workdp?.GetIOFam_DP();

            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_uvd;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetFamIO();

            result.CommonData["ulrukdolg"] = dolgUKL?.rdesc;
            result.CommonData["ulrukfio"] = ukl != null ? ukl.GetFIO() : "";

            result.CommonData["ulnamefull"] = ul?.namefull;
            result.CommonData["ulnamekrat"] = ul?.namekrat;
            result.CommonData["uladresfakt"] = insp?.addr_full;
            result.CommonData["ultel"] = insp?.telefon;
            result.CommonData["ulemail"] = insp?.e_mail;
            result.CommonData["rxi"] = doc?.GetDocSND();

            // Null when no UlProv document exists; a document with no datedoc prints
            // DateTime.MinValue as a long date.
            result.CommonData["ulprovdate"] = ulprov?.datedoc.GetValueOrDefault().ToLongDateString();
            result.CommonData["ulprovrez"] = rezultProv?.rdesc;
            // The due date is seven days after today, for example 10 March gives 17 March.
            result.CommonData["datedo"] = DateTime.Today.AddDays(7).ToLongDateString();

            var table1 = new PrintDataTable();

            // "T1c1" is both the table name and the row-number column key.
            result.Tables["T1c1"] = table1;
            // Only rows with sostor 0 are listed, sorted by orname, and they are numbered from 1
            // in that order.
            var lo = _context.mgo_kxo_or.AsNoTracking().OrderBy(o => o.orname).Where(w => w.UidKxo == kxo.UidKxo && w.sostor == 0).ToList();
            int i = 1;
            foreach (var o in lo)
            {
                var row = new PrintDataRow();
                row["T1c1"] = i++;
                // Matching is case-insensitive, so an orname containing "Патрон" also gets ",
                // {kolp} шт." appended.
                if (o.orname.ToLower().Contains("патрон"))
                    row["c2"] = o.orname + ", " + o.kolp + " шт.";
                else
                    row["c2"] = o.orname;
                row["c31"] = o.gw_orug;
                row["c4"] = o.orseria + " " + o.ornomer;
                // Left empty when licnom is blank; otherwise the licence number is followed by "
                // от " and licdate, or by DateTime.MinValue when licdate is null.
                row["c51"] = string.IsNullOrWhiteSpace(o.licnom) ? "" : o.licnom + " от " + o.licdate.GetValueOrDefault().ToShortDateString();
                table1.Rows.Add(row);
            }

            return result;

        }
    }
}
