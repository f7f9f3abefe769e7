/*
 * Builds data for a form about an entity and the people linked to a document. The form has header
 * fields and one numbered table. Unlike the other sources it stops early: with no entity it
 * returns nothing, and with no head it returns only an error text in rukfio. Otherwise it adds the
 * entity's own newest active address, a tip 4 department worker, and one row for each mgo_dk link
 * whose client exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T122DataSource:ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T122DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var newPrintData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return newPrintData;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            if (ul == null)
            {
                // Without an entity, no key is filled and the table is not created.
                return newPrintData;
            }

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            if (ruk == null)
            {
                // The only value returned on this path is the message, so the printed form shows
                // it in the head's name field.
                newPrintData.CommonData["rukfio"] = "Не указан Руководитель на форме предприятия!!!";
                return newPrintData;
            }
            // This address belongs to the entity itself, not to its head: the newest active one of
            // tip 1 or 3.
            var kom = _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status==1);
             
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var uidUvd = uvd?.UidUvd;
            // When there is no department, uidUvd is null and the condition is false for every
            // row, giving an empty list without a separate branch.
            var lrrwork = _context.mgo_workers.AsNoTracking().Where(s => uidUvd != null && s.UidUvd == uidUvd).ToList();
            var lrrwork2 = lrrwork.FirstOrDefault(s => s.tip == 4 && s.arc != true);  



            var vdoks = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();   

          
            newPrintData.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            newPrintData.CommonData["lrrname"] = uvd?.name_bellator;
            newPrintData.CommonData["lrrdolgdp"] = lrrwork2?.dolg_dp;
            newPrintData.CommonData["lrrfiodp"] =  lrrwork2?.GetIOFam_DP();
            newPrintData.CommonData["ulname"] = ul.namekrat;
            newPrintData.CommonData["uladres"] = kom?.addr_full;
            var fr = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            newPrintData.CommonData["rukfio"] = ruk?.Fio;
            newPrintData.CommonData["ziofam"] = ruk?.GetIOFam();
            var t1C1 = new PrintDataTable();
            // The table is registered before any rows, so the template gets an empty T1c1 when
            // nothing is linked.
            newPrintData.Tables["T1c1"] = t1C1;
            var i = 1;
            foreach (var vdok in vdoks)
            {
                // Each link needs its own client query. Links whose client is missing are skipped
                // and use no number, so three links with the middle client missing give rows 1 and
                // 2.
                var k = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == vdok.UidKli);
                if (k != null)
                {
                    var rr = new PrintDataRow();
                    rr["T1c1"] = i++;
                    rr["c2"] = k.GetFIO();
                    // Column c3 joins dateot_doc with the short date of dateot, and a null dateot
                    // shows as DateTime.MinValue.
                    rr["c3"] = $"№{k.dateot_doc} от {k.dateot.GetValueOrDefault().ToShortDateString()}";
                    t1C1.Rows.Add(rr);
                }
            }
            return newPrintData;
        }
    }
}
