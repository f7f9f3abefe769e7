/*
 * Builds print data for the document whose uidoc is given: header fields in CommonData and one
 * table "T1c1" with a row for each client linked to the document through mgo_dk. The header is
 * drawn from the document, its parent mgo_ul record, that record's head client (NachUidKli), its
 * mgo_uvd record and one worker of that uvd. Each row combines the client's own fields, mgo_slov
 * dictionary lookups and the newest matching child documents of that client. All queries use
 * AsNoTracking, so no entity is attached to the context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T28DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T28DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var returnData = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown uidoc yields an empty result with no header fields and no tables.
            if (doc == null)
                return returnData;
            //Основная инфа
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The worker list is loaded into memory before filtering, so `arc != true` is checked
            // in C#, where a null arc also counts as not archived; the first worker with tip 4 is
            // taken.
            var bellatorNameNachOgo = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            var kkList = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();

            returnData.CommonData["ishod"] = doc.GetDocSND();
            returnData.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            returnData.CommonData["lrrname"] = uvd?.name_bellator;
            returnData.CommonData["lrrdolgdp"] = bellatorNameNachOgo?.dolg_dp;
            returnData.CommonData["lrrfiodp"] = bellatorNameNachOgo?.GetIOFam_DP();
            returnData.CommonData["ulname"] = ul.namekrat;
            // The head's position comes from dictionary 7016; if either the head or the entry is
            // missing, this field gets an empty string, while the other header fields may be null.
            var rukdolg = ruk == null ? null : _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == ruk.dolg);
            returnData.CommonData["rukdolg"] = rukdolg != null ? rukdolg.rdesc : "";
            returnData.CommonData["rukfio"] = ruk?.GetIOFam();


            var t1c1 = new PrintDataTable();
            returnData.Tables["T1c1"] = t1c1;

            // abc is reused within each row: first it builds the c4 text, then the rank suffix for
            // c7.
            string abc = "";
            int index = 1;
            foreach (var dk in kkList)
            {
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == dk.UidKli);
                // Links to clients that are not in mgo_kli are skipped without using up a number,
                // so numbering stays continuous. For example, with three links and the second
                // client missing, the rows are numbered 1 and 2.
                if (kli != null)
                {
                    var row = new PrintDataRow();
                    row["T1c1"] = (index++);
                    row["c2"] = kli.GetFIO();

                    var prSpName = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7036 && d.valsl == kli.pr_sp);
                    row["c3"] = prSpName != null ? prSpName.rdescf : "";
                    
                    // With a position found in dictionary 7016, c4 reads like "№<dateot_doc> от
                    // <date>, <position>"; without one, the position part is left out.
                    abc = "№" + kli.dateot_doc + " от " + kli.dateot.GetValueOrDefault().ToShortDateString();
                    var dolgname = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == kli.dolg);
                    if (dolgname != null)
                    {
                        abc += ", " + dolgname.rdesc;
                    }
                    row["c4"] = abc;

                    // Takes the newest document, by datedoc, among the client's tipdoc 17 or 15
                    // documents with status 1. c5 joins its fields with single spaces, so a
                    // missing datedo leaves a double space.
                    var lD = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli
                                                                                                                   && (d.tipdoc == 17 || d.tipdoc == 15)
                                                                                                                   && d.doc_status == 1);
                    row["c5"] = lD != null ? 
                        lD.seria + " " + lD.nomdocstr + " " + lD.datedoc.GetValueOrDefault().ToShortDateString() + " " +
                        (lD.datedo.HasValue ? (lD.datedo.Value.ToShortDateString()) : "") + " " + lD.vidana  : "";

                    // Takes the newest tipdoc 40 document in status 1 or 14, in the same way but
                    // without an end date.
                    var osmotr = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli
                                                                                                                   && (d.tipdoc == 40)
                                                                                                                   && (d.doc_status == 1 || d.doc_status == 14));
                    row["c6"] = osmotr != null ?
                        osmotr.seria + " " + osmotr.nomdocstr + " " + osmotr.datedoc.GetValueOrDefault().ToShortDateString() + " "
                        + osmotr.vidana : "";

                    

                    var defda = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli
                                                                                                                   && (d.tipdoc == 55)
                                                                                                                   && (d.doc_status == 1 || d.doc_status == 14));
                    // If there is no tipdoc 55 document, c7 is not set on the row at all.
                    if (defda != null)
                    {
                        // abc is reset here so that kodkat values other than 51–53 add no rank
                        // text. For example, kodkat 52 adds ", 5 разряд" after the number.
                        abc = "";
                        switch (defda.kodkat)
                        {
                            case 51:
                                abc = ", 4 разряд";
                                break;
                            case 52:
                                abc = ", 5 разряд";
                                break;
                            case 53:
                                abc = ", 6 разряд";
                                break;
                        }
                        
                        row["c7"] = defda.seria + " №" + defda.nomdocstr + abc + ", " + defda.osn_vidana + ", " +
                                    defda.osn_seria + " №" + defda.osn_nomdocstr + " от " + defda.datedoc.GetValueOrDefault().ToShortDateString();
                    }

                    t1c1.Rows.Add(row);
                }
            }

            return returnData;
        }
    }
}
