/*
 * Builds print data listing an organisation's mgo_kli people whose pr_oruzh is true, with the
 * mgo_kxo_or items linked to each. GetTempladeData returns an empty result when the mgo_ul row is
 * missing. Otherwise it puts the organisation name, the person referenced by VoorUidKli and
 * today's date into the header. For each person it follows doc_status 1, tipdoc 16 documents to
 * mgo_dg rows and then to mgo_kxo_or rows, joining one line per item into a single cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T5DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T5DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// Подготавка данных
        /// </summary>
        /// <param name="uidUl">Основной УЛ</param>
        /// <param name="klients">Список клиентов для получения данных</param>
        /// <returns></returns>
        public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_kli> klients)
        {
            var result = new PrintDataWithTables();

            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (org == null)
            {
                return result;
            }

          

            // otvfio is null when VoorUidKli matches no person.
            var otv = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.VoorUidKli);




            result.CommonData["ulname"] = org.namekrat;
            result.CommonData["otvfio"] = otv?.GetFIO();
            result.CommonData["date"] = DateTime.Today.ToShortDateString();



            var table1 = new PrintDataTable();
            result.Tables["T1c1"] = table1;





            // The counter advances only for rows actually added, so skipped people leave no gap in
            // numbering.
            int lastidrow = 1;
            if (klients == null)
            {
                // Fallback list: pr_status 1 or 2 people with pr_oruzh true; ToList before OrderBy
                // makes the Fio sort run in memory.
                klients = _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == org.UidUl && (w.pr_status == 1 || w.pr_status == 2) && w.pr_oruzh == true).ToList().OrderBy(o => o.Fio).ToList();
            }
            foreach (var klient in klients)
            {
                // A caller-supplied list is filtered again here, so people without pr_oruzh true
                // get no row.
                if (klient.pr_oruzh == true)
                {
                    var row = new PrintDataRow();
                    row["T1c1"] = lastidrow++;
                    row["c2"] = klient.GetFIO();
                    string ruggw = "";
                    // Documents are not sorted, so their query order sets the order of lines in
                    // the cell.
                    var keys = _context.mgo_doc.AsNoTracking().Where(d => d.ParentUid == klient.UidKli && d.tipdoc == 16 && d.doc_status == 1).ToList();
                    foreach (var key in keys)
                    {
                        // Only the first mgo_dg row of a document is used. A document without one,
                        // or whose UidKxoor matches no item, adds nothing.
                        var keyor = _context.mgo_dg.AsNoTracking().FirstOrDefault(dg => dg.uidoc == key.uidoc);
                        if (keyor != null)
                        {
                            var oruj = _context.mgo_kxo_or.AsNoTracking().FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
                            if (oruj != null)
                            {
                                // The separator goes before every line but the first, so two items
                                // give two lines with no trailing newline.
                                if (ruggw != "")
                                {
                                    ruggw = ruggw + "\n";
                                }
                                ruggw = ruggw + oruj.orname + " " + oruj.orseria + " " + oruj.ornomer + " " + oruj.gw_orug;
                            }
                        }

                    }
                    // A person with no linked items still gets a row, with an empty c3.
                    row["c3"] = ruggw;
                    table1.Rows.Add(row);
                }              
            }
            return result;
        }
    }
}
