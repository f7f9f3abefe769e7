/*
 * Builds a payment register for a date range. It writes a period heading and the uvd's
 * name_bellator, then lists each mgo_plata_doc payment dated within the range as a row of table
 * T1c1. For each payment it looks up the paid document and the tariff in force on the payment
 * date. It takes the payer name from the document's parent: a client for DVU and DVUOsv payments,
 * or the ul record of a kxo for DVI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T58DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T58DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin,
            DateTime? dateEnd)
        {
            PrintDataWithTables result = new PrintDataWithTables();
            // A null uvd returns an empty result, with no heading keys and no table.
            if (uvd != null)
            {
                // A missing bound becomes DateTime.MinValue. With a null dateEnd, only payments
                // dated at that minimum fall in the range.
                DateTime dateb = dateBegin.GetValueOrDefault();
                DateTime datee = dateEnd.GetValueOrDefault();

                mgo_kli kli = null;
                mgo_kxo kxo = null;
                mgo_ul ul = null;

                string fullName = "";

                result.CommonData["period"] = "с " + dateb.ToShortDateString() + " по " + datee.ToShortDateString();

                result.CommonData["namelrr"] = uvd.name_bellator;

                PrintDataTable tT1c1 = new PrintDataTable();
                result.Tables["T1c1"] = tT1c1;

                // Both bounds are inclusive. Ordering by date_pay sets the row order and therefore
                // the numbering.
                var pays = _context.mgo_plata_doc
                    .AsNoTracking()
                    .OrderBy(o => o.date_pay)
                    .Where(w => w.date_pay >= dateb && w.date_pay <= datee)
                    .ToList();

                int n = 1;
                foreach (var pay in pays)
                {
                    var rtT1c1 = new PrintDataRow();
                    // fullName and ul are reset for each payment, so a name from the previous row
                    // cannot carry over. kli and kxo are reassigned inside their own branches.
                    fullName = "";
                    ul = null;

                    DateTime dtPay = pay.date_pay.GetValueOrDefault();
                    var doc = _context.mgo_doc
                        .AsNoTracking()
                        .FirstOrDefault(s => s.uidoc == pay.uidoc);

                    // The tariff must match the payment's tipdoc and pr_task, and its dt1 and dt2
                    // must enclose the payment date, both ends inclusive. The first match returned
                    // is used. A null date_pay is compared as DateTime.MinValue.
                    var tarif = _context.mgo_set_tarif
                        .AsNoTracking()
                        .FirstOrDefault(s => s.tipdoc == pay.tipdoc && s.pr_task == pay.pr_task &&
                                             dtPay >= s.dt1 && dtPay <= s.dt2);

                    if (pay.tipdoc == (int) TipDoc.DVU || pay.tipdoc == (int) TipDoc.DVUOsv)
                    {
                        kli = doc == null ? null : _context.mgo_kli
                            .AsNoTracking()
                            .FirstOrDefault(s => s.UidKli == doc.ParentUid);

                        if (kli != null)
                        {
                            fullName = kli.GetFIO();
                        }
                    }
                    else if (pay.tipdoc == (int) TipDoc.DVI)
                    {
                        kxo = doc == null ? null : _context.mgo_kxo
                            .AsNoTracking()
                            .FirstOrDefault(s => s.UidKxo == doc.ParentUid);

                        if (kxo != null)
                        {
                            ul = _context.mgo_ul
                                .AsNoTracking()
                                .FirstOrDefault(s => s.UidUl == kxo.UidUl);
                        }

                        if (ul != null)
                        {
                            fullName = ul.namekrat;
                        }
                    }

                    // Any other tipdoc, or a missing document or parent record, leaves the payer
                    // name empty. Row numbers start at 1 and rise by one for each payment. c5 and
                    // c7 both carry the tariff's r_sum, and both are blank when no tariff matched.
                    rtT1c1["T1c1"] = n++;
                    rtT1c1["c2"] = fullName;
                    rtT1c1["c3"] = pay.kvit_num;
                    rtT1c1["c4"] = pay.date_pay?.ToShortDateString() ?? "";
                    rtT1c1["c5"] = tarif != null ? tarif.r_sum.ToString() : "";
                    rtT1c1["c6"] = doc?.datedoc?.ToShortDateString() ?? "";
                    rtT1c1["c7"] = tarif != null ? tarif.r_sum.ToString() : "";

                    tT1c1.Rows.Add(rtT1c1);
                }
            }

            return result;
        }
    }
}
