/*
 * Builds a 2019 report in an Excel workbook made from a template, covering the given organisations
 * and records with status 1 or 2 whose commission name lacks "москве". Each organisation with
 * matching records gets one row with per-category counts for 51, 52 and 53. Organisations without
 * matching records are skipped. Three summary rows follow: summed per-organisation counts,
 * distinct people by category, and distinct people overall. Progress percentages go to the
 * callback, and the saved file is passed to Process.Start.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;

#endregion

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        public void PrintListUlPpRegion(mgo_uvd uvd, 
            ObservableCollection<mgo_ul> orgs, 
            mgo_shablons shablon, 
            Action<string> logAction)
        {
            ExcelEngine excelEngine = new ExcelEngine();
            IWorkbook workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            IWorksheet sheet = workbook.Worksheets["ЮЛ ПП Регион"];
            sheet.Activate();
            var date1 = new DateTime(2019, 1, 1);
            var date2 = new DateTime(2019, 12, 31);

            var listUidUl = orgs.Select(s => s.UidUl).ToList();
            int iTotalMgd = 0;
            int iTotalMgd51 = 0;
            int iTotalMgd52 = 0;
            int iTotalMgd53 = 0;

            double percent = 0;
            logAction.Invoke($"{percent:F2}%");
            sheet.Range[$"A{2}"].Text = "2019 г. Сдавали не в Москве";

            // Progress step per organisation; with 4 organisations it is 25, so the callback
            // receives 25.00%, 50.00%, 75.00% and 100.00%. An empty collection skips the loop, so
            // the step is never added.
            var t = (100d / orgs.Count());
            // Data rows start at row 5, below the template's header area.
            int iCurrRow = 5;
            
            foreach (var org in orgs)
            {
                percent += t;
                logAction.Invoke($"{percent:F2}%");
                // If no matching entry is found for the organisation, column A of its row is left
                // as the template has it.
                var uvdUl = _uvdRepos.Entities.FirstOrDefault(s => s.UidUvd == org.UidUvd);

                var details = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl
                                                                  && (k.pr_status == 1 || k.pr_status == 2)
                                                                  && k.date_rsla >= date1 && k.date_rsla <= date2
                                                                  && !k.komissname.Contains("москве"))
                    .ToList();
                // A skipped organisation does not advance iCurrRow, so written rows stay
                // contiguous.
                if (!details.Any()) continue;

                // iMgd counts every matching record, including categories other than 51–53. With 3
                // records in category 51, 1 in category 53 and 1 in category 60, iMgd is 5 and
                // column F shows 4.
                int iMgd = details.Count();
                int iMgd51 = details.Where(w => w.kodkat == 51).Count();
                int iMgd52 = details.Where(w => w.kodkat == 52).Count();
                int iMgd53 = details.Where(w => w.kodkat == 53).Count();

                iTotalMgd += iMgd;
                iTotalMgd51 += iMgd51;
                iTotalMgd52 += iMgd52;
                iTotalMgd53 += iMgd53;

                //Выводим информацию по организации
                if (uvdUl != null)
                {
                    sheet.Range[$"A{iCurrRow}"].Text = uvdUl.name_ao;
                }
                sheet.Range[$"B{iCurrRow}"].Text = org.namekrat;
                sheet.Range[$"C{iCurrRow}"].Number = iMgd51;
                sheet.Range[$"D{iCurrRow}"].Number = iMgd52;
                sheet.Range[$"E{iCurrRow}"].Number = iMgd53;
                // Column F of an organisation row is only the sum of the three listed categories.
                // The "Итого" row's F instead uses iTotalMgd, the sum of all matching records.
                sheet.Range[$"F{iCurrRow}"].Text = (iMgd51 + iMgd52 + iMgd53).ToString();
                iCurrRow++;
            }
            //Выводим информацию по организации ИТОГО
            sheet.Range[$"B{iCurrRow}"].Text = "Итого";
            sheet.Range[$"C{iCurrRow}"].Number = iTotalMgd51;
            sheet.Range[$"D{iCurrRow}"].Number = iTotalMgd52;
            sheet.Range[$"E{iCurrRow}"].Number = iTotalMgd53;
            sheet.Range[$"F{iCurrRow}"].Number = iTotalMgd;

            iCurrRow++;
            var details2 = _kliRepos.Entities.Where(k => listUidUl.Contains(k.UidUl)
                                   && (k.pr_status == 1 || k.pr_status == 2)
                                   && k.date_rsla >= date1 && k.date_rsla <= date2
                                   && !k.komissname.Contains("москве"));

            // Records are deduplicated on name parts, birthday and category. A person with records
            // in two organisations under one category counts once. A person in two categories
            // counts once in each.
            var itogoChoppedWithoutBird = details2.Select(k => new {k.f, k.i, k.o, k.birthday, k.kodkat })
                .Distinct()
                .ToList();
            iTotalMgd = itogoChoppedWithoutBird.Count();
            iTotalMgd51 = itogoChoppedWithoutBird.Where(w => w.kodkat == 51).Count();
            iTotalMgd52 = itogoChoppedWithoutBird.Where(w => w.kodkat == 52).Count();
            iTotalMgd53 = itogoChoppedWithoutBird.Where(w => w.kodkat == 53).Count();

            sheet.Range[$"B{iCurrRow}"].Text = "Итого без  двойников по разрядам";
            sheet.Range[$"C{iCurrRow}"].Number = iTotalMgd51;
            sheet.Range[$"D{iCurrRow}"].Number = iTotalMgd52;
            sheet.Range[$"E{iCurrRow}"].Number = iTotalMgd53;
            sheet.Range[$"F{iCurrRow}"].Number = iTotalMgd;

            iCurrRow++;

            var details3 = _kliRepos.Entities.Where(k => listUidUl.Contains(k.UidUl) 
                                   && (k.pr_status == 1 || k.pr_status == 2)
                                   && k.date_rsla >= date1 && k.date_rsla <= date2
                                   && !k.komissname.Contains("москве"));

            // Deduplicating without category counts each person once, so this can be lower than
            // the previous row's F value.
            var itogoChoppedWithoutDistinct = details3.Select(k => new {k.f, k.i, k.o, k.birthday}).Distinct().ToList();
            iTotalMgd = itogoChoppedWithoutDistinct.Count();
            sheet.Range[$"B{iCurrRow}"].Text = "Итого без двойников";
            sheet.Range[$"F{iCurrRow}"].Number = iTotalMgd;
            // The workbook is saved before Close and Dispose, and the file is opened only after
            // the engine is released.
            string fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fileName);
            workbook.Close();
            excelEngine.Dispose();
            System.Diagnostics.Process.Start(fileName);
            
        }
    }
}
