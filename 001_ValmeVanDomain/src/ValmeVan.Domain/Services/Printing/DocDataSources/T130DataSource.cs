/*
 * Fills the print-template data for an mgo_ul record and a list of clients. The header fields come
 * from the record, its head (NachUidKli), its address, its mgo_uvd unit and a worker of that unit.
 * The clients then become table rows, one per client, each with a document looked up for that
 * client. The result is returned empty when the list is null or the record is missing. When the
 * head is missing, only a warning under lrrdolgdp is returned.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T130DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T130DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl, string comissName, List<mgo_kli> klients)
        {
            var result = new PrintDataWithTables();
            // A null list stops the method before any query runs; an empty list still produces the
            // header and an empty table.
            if (klients == null) return result;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (ul == null) return result;
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            if (ruk == null)
            {
                // The warning goes under the key the template shows for the unit head's position,
                // so it appears on the printout.
                result.CommonData["lrrdolgdp"] = "!!! Не указан Руководитель предприятия !!!";
                return result;
            }
            // Takes the latest address by dateot with tip 1 or 3 and pr_status 1.
            var addr = _context.mgo_address.AsNoTracking().OrderByDescending(s=>s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var declarAddr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The unit's workers are loaded into memory and filtered there: the first with tip 4
            // whose arc is not true.
            var bld = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            result.CommonData["date"] = DateTime.Today.ToLongDateString();
            result.CommonData["comissname"] = comissName;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrdolgdp"] = bld?.dolg_dp;
            result.CommonData["lrrfiodp"] = bld?.GetIOFam_DP();
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["uladres"] = addr?.addr_full;
            result.CommonData["ultel"] = addr?.telefon;
            // Looks up the head's position text in mgo_slov list 7016 by its dolg value. When
            // nothing matches, both position keys get empty strings.
            var ruks = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            result.CommonData["rukdolgrp"] = ruks != null ? ruks.rdescf : "";
            result.CommonData["rukdolg"] = ruks != null ? ruks.rdesc : "";
            result.CommonData["rukfio"] = ruk?.GetFIO();
            result.CommonData["rukiofam"] = ruk?.GetIOFam();
            var firstKli = klients.FirstOrDefault();
            // The vidpp value is taken only from the first client. For an empty list no lookup
            // runs and the fixed default text is used.
            var vid  = firstKli == null ? null : _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7013 && d.valsl == firstKli.vidpp);
            result.CommonData["vidpp"] = vid != null ? vid.prim : "плановой";
            var tab1 = new PrintDataTable();
            // The table is stored under "T1c1", the same key as its first column.
            result.Tables["T1c1"] = tab1;
            int n = 1;
            foreach (var kli in klients)
            {
                var row = new PrintDataRow();
                // n starts at 1 and rises per row, so three clients get the numbers 1, 2 and 3 in
                // list order.
                row["T1c1"] = n++;
                row["c2"] = kli.GetFIO();
                // A null birthday prints as DateTime.MinValue.
                row["c3"] = kli.birthday.GetValueOrDefault().ToShortDateString();
                // Runs one query per client: the latest document by datedoc with tipdoc 17 and
                // doc_status 1. Column c4 gets seria, " №" and the number, or an empty string when
                // none is found.
                var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 17 && d.doc_status == (short?)1);
                row["c4"] = doc != null ? (doc.seria + " №" + doc.nomdocstr) : "";
                tab1.Rows.Add(row);
            }
            return result;
        }
    }
}
