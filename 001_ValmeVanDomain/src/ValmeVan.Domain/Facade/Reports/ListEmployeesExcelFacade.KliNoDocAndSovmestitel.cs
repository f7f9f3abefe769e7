/*
 * Two report builders open an Excel template, fill its worksheet from repository queries and, in a
 * finally block, save the workbook to a temporary file and open it with the default program.
 * PrintKliNoDoc lists active records, for one mgo_uvd, that lack at least one of three document
 * flags. PrintKliSovmestitel groups active records across several mgo_uvd entries by full name and
 * birthday and lists only people who appear more than once. Both methods write through the
 * class-level workSheet field and make _kliRepos share _orgRepos's context before querying.
 */
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Facade.Reports
{
    //Экспорт списка охранников в EXCEL
    public partial class ListEmployeesExcelFacade
    {
        /// <summary>
        /// Writes one row per matching record, starting at row 5, and reports only "0%" and "100%"
        /// to logAction.
        /// </summary>
        public void PrintKliNoDoc(mgo_uvd uvd, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");
            var app = new ExcelEngine();
            IWorkbook workBook = app.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            //Лист
            workSheet = workBook.Worksheets["Без документов"];
            workSheet.Activate();

            // Makes both repositories share one context before their entity sets are combined in a
            // single join query.
            _kliRepos.Context = _orgRepos.Context;

            workSheet.Range[1, 1].Text = uvd.name_ao;
            workSheet.Range[3, 1].Text = "По состоянию на " + DateTime.Now.ToShortDateString();
           
            // Keeps pairs whose organisation belongs to this uvd, has pr_status 1 and tiporg 107,
            // and whose record has pr_status 1 with any of pr_svid, pr_udlo or pr_lko false. The
            // query runs only when the foreach enumerates it.
            var cis = _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new {k, o}).Where(h => h.o.UidUvd == uvd.UidUvd &&
                                                                                                (int?) h.o.pr_status == 1 &&
                                                                                                (int?) h.o.tiporg == 107 &&
                                                                                                (int?) h.k.pr_status == 1 &&
                                                                                                (h.k.pr_svid == false ||
                                                                                                 h.k.pr_udlo == false ||
                                                                                                 h.k.pr_lko == false)).Select(kli => new {kli.k, kli.o});
            // Rows 1 and 3 carry the header text, so data starts at row 5.
            int row = 5;
               
            try
            {
                foreach (var oki in cis)
                    {
                        workSheet.Range[row, 1].Text = oki.o.namekrat;
                        workSheet.Range[row, 2].Text = oki.k.f;
                        workSheet.Range[row, 3].Text = oki.k.i;
                        workSheet.Range[row, 4].Text = oki.k.o;
                        // Each missing flag puts "НЕТ" in its own column (5, 6 or 7); a flag that
                        // is not false leaves its cell untouched.
                        if (oki.k.pr_svid == false)
                        {
                            workSheet.Range[row, 5].Text = "НЕТ";
                        }
                        if (oki.k.pr_udlo == false)
                        {
                            workSheet.Range[row, 6].Text = "НЕТ";
                        }
                        if (oki.k.pr_lko == false)
                        {
                            workSheet.Range[row, 7].Text = "НЕТ";
                        }
                        row++;
                    }
                
             
            }
            finally
            {
                // Because this runs in finally, an exception during the loop still saves and opens
                // a workbook holding the rows written so far, and the exception then continues to
                // the caller.
                logAction("100%");

                //Save and close the document
                string tempFile = TemplatesHelper.GetTmpFileName(shablon.namefile);


                workBook.SaveAs(tempFile);
                workBook.Close();
                
                //No exception will be thrown if there is no unmanaged resources
                app.Dispose();

                //Launching the Excel file using the default Application.[MS Excel Or Free ExcelViewer]
                Process.Start(tempFile);
            }

        }

        /// <summary>
        /// Reports progress as a running percentage per name group, and writes only groups with
        /// more than one record.
        /// </summary>
        public void PrintKliSovmestitel(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");

            double ProgressFL = 0;
            double statFL = 0;

            logAction(ProgressFL.ToString("F2") + "% ФЛ");
            var app = new ExcelEngine();
            IWorkbook workBook = app.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            //Лист
            workSheet = workBook.Worksheets["Совместители"];
            workSheet.Activate();

            _kliRepos.Context = _orgRepos.Context;

            // Builds the A2 header, e.g. two entries "X" and "Y" give "X; Y; ".
            string strUVDs = "";
            foreach (var uvd in uvds)
            {
                strUVDs += uvd.name_ao + "; ";
            }


            workSheet.Range["A1"].Text = "Совместители действующих ЧОП";
            workSheet.Range["A2"].Text = strUVDs;
            var today = DateTime.Now;
            workSheet.Range["A3"].Text = today.ToShortDateString() + " " + today.ToShortTimeString();

            var listUidUvd = uvds.Select(a => (Guid?)a.UidUvd).ToList();
            // The organisation list is loaded into memory once and reused both as the filter for
            // records and, later, to find each record's organisation without another query.
            var listUl = _orgRepos.Entities.Where(w => listUidUvd.Contains(w.UidUvd) && w.tiporg == 107 && w.pr_status == 1).ToList();
            IEnumerable<Guid> listUidUl = listUl.Select(s => s.UidUl);

            var cis = _kliRepos.Entities.Where(k => k.pr_status == 1 && listUidUl.Contains(k.UidUl));

            // Records with the same f, i, o and birthday fall into one group, so the same person
            // registered at several organisations forms a group of several records.
            var kliGroups = cis.GroupBy(k => new {f = k.f, i = k.i, o = k.o, birthday = k.birthday}).Select(kliGroup => kliGroup);


            try
            {
                // Each group adds this share to the progress, e.g. 4 groups give 25 per group.
                // With no groups the value is positive infinity, but the loop body never runs.
                statFL = (100.0 / kliGroups.Count());

                int row = 5;
                foreach (var kliGroup in kliGroups)
                {

                    string strUl = "";
                    // Если сотрудник не единственный (по имени-фамилии-отчеству-дате рождения)
                    if (kliGroup.Count() > 1)
                    {
                        // ФИО + ДатаРождения
                        workSheet.Range["A" + row].Text = kliGroup.Key.f + " " + kliGroup.Key.i + " " + kliGroup.Key.o + " " + kliGroup.Key.birthday.Value.ToShortDateString();

                        // Цикл по одинаковым Ф.И.О.
                        foreach (var kli in kliGroup)
                        {
                            // По каждой КЛИ находим УЛ (Охранное предприятие со статусом действует)
                            // По каждой УЛ находим УВД
                            foreach (var ul in listUl.Where(w => w.UidUl == kli.UidUl)) {
                                // If no uvd in the list matches, uvd?.name_ao yields null and the
                                // entry reads "namekrat (); ".
                                var uvd = uvds.FirstOrDefault(f => f.UidUvd == ul.UidUvd);
                                strUl += ul.namekrat + " (" + uvd?.name_ao + "); ";
                            }
                        }
                        workSheet.Range["B" + row].Text = strUl;
                        row++;
                    }
                    // Progress advances for every group, including those skipped because they have
                    // only one record.
                    ProgressFL += statFL;

                    logAction(ProgressFL.ToString("F2") + "% ФЛ");

                }

            }
            finally
            {
                // Same save-and-open sequence as in PrintKliNoDoc, so a partial sheet is still
                // produced if grouping or writing fails.
                logAction("100%");

                //Save and close the document
                string tempFile = TemplatesHelper.GetTmpFileName(shablon.namefile);


                workBook.SaveAs(tempFile);
                workBook.Close();

                //No exception will be thrown if there is no unmanaged resources
                app.Dispose();

                //Launching the Excel file using the default Application.[MS Excel Or Free ExcelViewer]
                Process.Start(tempFile);
            }

        }


    }
}
