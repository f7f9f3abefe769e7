/*
 * Fills statistical report templates with the XlsIO spreadsheet library. A template workbook is
 * opened and a sheet is chosen, then for each month of a year a set of rows gets monthly counts in
 * columns B to M and the yearly sum in column N. The counts come from small query methods. These
 * either join organizations to their documents or filter organizations, employees, secured objects
 * and weapons, mostly over a half-open month window. A caller's callback receives percent text as
 * months complete. The workbook is saved under a path from TemplatesHelper and then passed to
 * Process.Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Syncfusion.XlsIO;
using Excel = Syncfusion.XlsIO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
	public partial class RS2_Razdel2_Facade
	{
		/// <summary>
		/// Repositories handed in by the constructor. The counting methods read their Entities
		/// sets. Several of them first point _docRepos or _kliRepos at _orgRepos.Context, so both
		/// sides of a join or filter come from one context.
		/// </summary>
		private readonly IPlataDocsRepository _payRepos;
		private readonly ISetTarifRepository _tarifRepos;
		private readonly IOrganizationsRepository _orgRepos;
		private readonly IDocumentsRepository _docRepos;
        private readonly IEmployeesRepository _kliRepos;
        private readonly IWeaponRoomsRepository _kxoRepos;
        private readonly ISecuredObjectsRepository _objRepos;
		private readonly IWeaponsRepository _orRepos;
        private readonly IDkDocumentsRepository _dkRepos;

        /// <summary>
        /// Only stores the nine repositories. The parameter order differs from the field order:
        /// dkRepos arrives third but is assigned last.
        /// </summary>
        public RS2_Razdel2_Facade(
            IPlataDocsRepository payRepos, ISetTarifRepository tarifRepos, IDkDocumentsRepository dkRepos,
            IOrganizationsRepository orgRepos, IDocumentsRepository docRepos, IEmployeesRepository kliRepos,
            IWeaponRoomsRepository kxoRepos, ISecuredObjectsRepository objRepos, IWeaponsRepository orRepos
            )
        {
            _payRepos = payRepos;
            _tarifRepos = tarifRepos;
            _orgRepos = orgRepos;
            _docRepos = docRepos;
            _kliRepos = kliRepos;
            _kxoRepos = kxoRepos;
            _objRepos = objRepos;
            _orRepos = orRepos;
            _dkRepos = dkRepos;
        }



        /// <summary>
        /// Builds the yearly document statistics for one unit. It opens the template named by
        /// shablon.namefile, chooses the sheet from shablon.tipshablon and writes uvd.name_bellator
        /// into B2. It then fills two blocks of rows, one column per month, before saving and
        /// opening the result. Any tipshablon other than 11, 12, 13 or 18 keeps the template's
        /// active sheet and writes only B2.
        /// </summary>
        public void PrintStatisticsDocuments(mgo_uvd uvd, Action<string> logAction, mgo_shablons shablon)
        {
            int curProc = 0;
            // Reports 0% before any query runs, so the caller sees progress begin.
            logAction.Invoke($"{curProc}%");
          
            // Start of the current calendar year. Month k (0 to 11) is the window from
            // monthDay2.AddMonths(k) up to monthDay2.AddMonths(k + 1). For example, k = 1 gives
            // the window from 1 February to 1 March.
            var monthDay2 = new DateTime(DateTime.Now.Year, 1, 1);
            // val holds the running year totals per row of the current block and val2 the current
            // month's values. Fifteen slots cover the largest block, which has 13 rows in case 18.
            var val = new int[15];
            var val2 = new int[15];

            ExcelEngine excelEngine = new ExcelEngine();
            // The template path comes from PathHelper.GetTemplatePath. The filled workbook is
            // later saved under a different path from TemplatesHelper.
            var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            var sheet = workbook.ActiveSheet;
            // Each supported template type names the worksheet that holds its layout. The lookup
            // is by name, so these strings must match the template's tab names exactly.
            switch (shablon.tipshablon)
            {
                case 11:
                    sheet = workbook.Worksheets["УДЧО (ФЛ, ЧОО)"];
                    break;
                case 12:
                    sheet = workbook.Worksheets["РСЛа, РХИ (ЧОО)"];
                    break;
                case 13:
                    sheet = workbook.Worksheets["РСЛа, РХИ (ОУЗ)"];
                    break;
                case 18:
                    sheet = workbook.Worksheets["ЛЧОД, ЛЧДД"];
                    break;
            }

            ((ITabSheet)sheet).Activate();
            // Range["B" + 2] is cell B2. It gets the unit's name on whichever sheet was selected
            // above.
            sheet.Range["B" + 2].Text = uvd.name_bellator;

            // Every case below follows one pattern. For i from 2 to 13, column i gets month i - 2,
            // so column B is January and column M is December. At i = 14 the accumulated totals go
            // into column N. Because the loop reaches 14 last, the totals already include all
            // twelve months.
            switch (shablon.tipshablon)
            {
                case 11:
                    // The first block of the tipshablon 11 sheet starts at row 5 and spans four
                    // rows, 5 to 8.
                    var m11 = 5;
                    // val is shared by every block, so it must be zeroed before each block starts
                    // accumulating.
                    Array.Clear(val, 0, val.Length);
                    curProc = 0;
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            // i = 14 is column N. val now holds the sum of the twelve monthly
                            // values already written in columns B to M.
                            sheet.Range[m11, i].Number = val[0];
                            sheet.Range[m11 + 1, i].Number = val[1];
                            sheet.Range[m11 + 2, i].Number = val[2];
                            sheet.Range[m11 + 3, i].Number = val[3];
                        }
                        else
                        {
                            // The month window runs from monthDay2 plus (i - 2) months to
                            // monthDay2 plus (i - 1) months. For i = 2 this is January of the
                            // current year; for i = 13 it is December.
                            val2[0] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 2, 2);
                            // Rows 6 and 7 of this block are written as constant zero every month,
                            // so their yearly total in column N is zero too.
                            val2[1] = 0; // Выдано требований об устранении 
                            val2[2] = 0; // Приостановлено
                            val2[3] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 8, 2); // Предъявлено уведомление о проведении ревизии
                            sheet.Range[m11, i].Number = val2[0];
                            sheet.Range[m11 + 1, i].Number = val2[1];
                            sheet.Range[m11 + 2, i].Number = val2[2];
                            sheet.Range[m11 + 3, i].Number = val2[3];
                            // Totals grow only in the month branch. The i = 14 pass reads them
                            // before the next block clears them.
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                        }
                        // Each of the thirteen steps, including the totals column, adds four
                        // percent and reports it.
                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }

                     // The second block of this sheet starts at row 12 and covers six rows, 12 to
                     // 17. Rows 9 to 11 keep whatever the template holds.
                     m11 = 12;
                    // Clearing here keeps the first block's sums out of the second block's totals
                    // column.
                    Array.Clear(val, 0, val.Length);
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m11, i].Number = val[0];
                            sheet.Range[m11 + 1, i].Number = val[1];
                            sheet.Range[m11 + 2, i].Number = val[2];
                            sheet.Range[m11 + 3, i].Number = val[3];
                            sheet.Range[m11 + 4, i].Number = val[4];
                            sheet.Range[m11 + 5, i].Number = val[5];
                        }
                        else
                        {
                            // Every counter here passes 107 as its last argument. The first block
                            // of this case passed 2.
                            val2[0] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 2, 107);  // Утверждено планов задач охраны по рег надзору в РСЛа, РХИ
                            val2[1] = 0; // Выдано требований об устранении 
                            val2[2] = 0; // Приостановлено
                            val2[3] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 8, 107); // Предъявлено уведомление о проведении ревизии
                            // Rows 16 and 17 use other counters than the first four rows. One is
                            // keyed on status code 16, the other has no task or status code.
                            val2[4] = KolDocPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 16, 107); // Приостановлена деятельность 
                            val2[5] = KolDocPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 17, 107); // Документы действующей лицензии с истекшим сроком
                            sheet.Range[m11, i].Number = val2[0];
                            sheet.Range[m11 + 1, i].Number = val2[1];
                            sheet.Range[m11 + 2, i].Number = val2[2];
                            sheet.Range[m11 + 3, i].Number = val2[3];
                            sheet.Range[m11 + 4, i].Number = val2[4];
                            sheet.Range[m11 + 5, i].Number = val2[5];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                        }

                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }
                    break;
                case 12: 
                    // tipshablon 12: the first block covers rows 5 to 10, with every counter given
                    // document type 16 and 107 as its last argument.
                    var m12 = 5;
                    Array.Clear(val, 0, val.Length);
                    curProc = 0;
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m12, i].Number = val[0];
                            sheet.Range[m12 + 1, i].Number = val[1];
                            sheet.Range[m12 + 2, i].Number = val[2];
                            sheet.Range[m12 + 3, i].Number = val[3];
                            sheet.Range[m12 + 4, i].Number = val[4];
                            sheet.Range[m12 + 5, i].Number = val[5];
                        }
                        else
                        {
                            // Rows 5 to 7 use task codes 2, 3 and 4, one counter call per row and
                            // month. This block therefore makes 6 × 12 = 72 counter calls.
                            val2[0] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 2, 107);  // Утверждено планов задач охраны по рег надзору в РСЛа, РХИ
                            val2[1] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 3, 107); // Выдано требований об устранении 
                            val2[2] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 4, 107); // Приостановлено
                        
                            // Rows 8 and 9 are counted by status codes 14 and 16 instead of task
                            // codes. Row 10 uses the Srok counter.
                            val2[3] = KolDocPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 14, 107); // Аннулировано свидетельство
                            val2[4] = KolDocPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 16, 107); // Приостановлена аккредитация
                            val2[5] = KolDocPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 107); // Документы с истекшим сроком действия

                            sheet.Range[m12 , i].Number = val2[0];
                            sheet.Range[m12 + 1, i].Number = val2[1];
                            sheet.Range[m12 + 2, i].Number = val2[2];
                            sheet.Range[m12 + 3, i].Number = val2[3];
                            sheet.Range[m12 + 4, i].Number = val2[4];
                            sheet.Range[m12 + 5, i].Number = val2[5];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                        }

                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }

                        // The second block of the tipshablon 12 sheet covers rows 14 to 19. It is
                        // filled from the KolDocUl counters with document type 19 and 107 as the
                        // last argument.
                        m12 = 14;
                    Array.Clear(val, 0, val.Length);
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m12, i].Number = val[0];
                            sheet.Range[m12 + 1, i].Number = val[1];
                            sheet.Range[m12 + 2, i].Number = val[2];
                            sheet.Range[m12 + 3, i].Number = val[3];
                            sheet.Range[m12 + 4, i].Number = val[4];
                            sheet.Range[m12 + 5, i].Number = val[5];
                        }
                        else
                        {
                            // Same row order as the first block: three task codes (2, 3, 4), then
                            // two status codes (14, 16), then the Srok counter.
                            val2[0] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 2, 107); // Создана комиссия по проведению проверки
                            val2[1] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 3, 107); // Выдано заключение
                            val2[2] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 4, 107); // Рассмотрено заключение
                            val2[3] = KolDocUlPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 14, 107); // Аннулированы свидетельства
                            val2[4] = KolDocUlPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 16, 107); // ОП приостановлена
                            val2[5] = KolDocUlPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 107); // Документы с истекшим сроком действия
                            sheet.Range[m12, i].Number = val2[0];
                            sheet.Range[m12+1, i].Number = val2[1];
                            sheet.Range[m12+2, i].Number = val2[2];
                            sheet.Range[m12+3, i].Number = val2[3];
                            sheet.Range[m12+4, i].Number = val2[4];
                            sheet.Range[m12+5, i].Number = val2[5];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                        }

                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }
                    break;
                case 13:
                     // tipshablon 13 repeats the tipshablon 12 rows and codes, but every counter
                     // gets 0 instead of 107 as its last argument.
                     var m13 = 5;
                     Array.Clear(val, 0, val.Length);
                     curProc = 0;
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m13, i].Number = val[0];
                            sheet.Range[m13 + 1, i].Number = val[1];
                            sheet.Range[m13 + 2, i].Number = val[2];
                            sheet.Range[m13 + 3, i].Number = val[3];
                            sheet.Range[m13 + 4, i].Number = val[4];
                            sheet.Range[m13 + 5, i].Number = val[5];
                        }
                        else
                        {
                            val2[0] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 2, 0);  // Утверждено планов задач охраны по рег надзору в РСЛа, РХИ
                            val2[1] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 3, 0); // Выдано требований об устранении 
                            val2[2] = KolDocPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 4, 0); // Приостановлено
                        
                            val2[3] = KolDocPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 14, 0); // Аннулировано свидетельство
                            val2[4] = KolDocPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 16, 0); // Приостановлена аккредитация
                            val2[5] = KolDocPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 16, 0); // Документы с истекшим сроком действия
                        
                            sheet.Range[m13 , i].Number = val2[0];
                            sheet.Range[m13 + 1, i].Number = val2[1];
                            sheet.Range[m13 + 2, i].Number = val2[2];
                            sheet.Range[m13 + 3, i].Number = val2[3];
                            sheet.Range[m13 + 4, i].Number = val2[4];
                            sheet.Range[m13 + 5, i].Number = val2[5];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                        }
                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }

                        // The second block of tipshablon 13 covers rows 14 to 19, with document
                        // type 19 as in case 12 and 0 as the last argument.
                        m13 = 14;
                    Array.Clear(val, 0, val.Length);
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m13, i].Number = val[0];
                            sheet.Range[m13 + 1, i].Number = val[1];
                            sheet.Range[m13 + 2, i].Number = val[2];
                            sheet.Range[m13 + 3, i].Number = val[3];
                            sheet.Range[m13 + 4, i].Number = val[4];
                            sheet.Range[m13 + 5, i].Number = val[5];
                        }
                        else
                        {
                            val2[0] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 2, 0); // Создана комиссия по проведению проверки
                            val2[1] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 3, 0); // Выдано заключение
                            val2[2] = KolDocUlPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 4, 0); // Рассмотрено заключение

                            val2[3] = KolDocUlPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 14, 0); // Аннулированы свидетельства
                            val2[4] = KolDocUlPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 16, 0); // ОП приостановлена
                            val2[5] = KolDocUlPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 19, 0); // Документы с истекшим сроком действия

                            sheet.Range[m13, i].Number = val2[0];
                            sheet.Range[m13+1, i].Number = val2[1];
                            sheet.Range[m13+2, i].Number = val2[2];
                            sheet.Range[m13+3, i].Number = val2[3];
                            sheet.Range[m13+4, i].Number = val2[4];
                            sheet.Range[m13+5, i].Number = val2[5];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                        }
                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }
                    break;
                case 18:
                    // tipshablon 18: the first block has thirteen rows, 5 to 17, filled from the
                    // KolLic counters with document type 8 and tiporg 0. With tiporg 0, those
                    // methods skip the organization-type test.
                    var m18 = 5;
                    Array.Clear(val, 0, val.Length);
                    // Progress starts at -4 here. Two loops of thirteen steps at 4 percent each
                    // then end at exactly -4 + 26 × 4 = 100.
                    curProc = -4;
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m18, i].Number = val[0];
                            sheet.Range[m18 + 1, i].Number = val[1];
                            sheet.Range[m18 + 2, i].Number = val[2];
                            sheet.Range[m18 + 3, i].Number = val[3];
                            sheet.Range[m18 + 4, i].Number = val[4];
                            sheet.Range[m18 + 5, i].Number = val[5];
                            sheet.Range[m18 + 6, i].Number = val[6];
                            sheet.Range[m18 + 7, i].Number = val[7];
                            sheet.Range[m18 + 8, i].Number = val[8];
                            sheet.Range[m18 + 9, i].Number = val[9];
                            sheet.Range[m18 + 10, i].Number = val[10];
                            sheet.Range[m18 + 11, i].Number = val[11];
                            sheet.Range[m18 + 12, i].Number = val[12];
                        }
                        else
                        {
                            // Each month makes 13 counter calls here, 156 over the year for this
                            // block alone.
                            val2[0] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 2, 0); // Утверждено планов задач охраны по рег надзору в РСЛа, РХИ
                            val2[1] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 3, 0); // Предоставлены платежные документы
                            // Rows 7 to 11 split the task 4 documents by reason values 0 through
                            // 4. Each row is a subset of what KolLicPeriodTask would count for
                            // task 4, since the only extra condition is the reason.
                            val2[2] = KolLicPeriodTaskReason(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 4, 0, 0); // Выдано лицензий
                            val2[3] = KolLicPeriodTaskReason(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 4, 0, 1); // Предоставлены документы о недостатках
                            val2[4] = KolLicPeriodTaskReason(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 4, 0, 2); // Выдано требований о недостатках
                            val2[5] = KolLicPeriodTaskReason(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 4, 0, 3); // Выдано требований о предоставлении документов по ревизии 
                            val2[6] = KolLicPeriodTaskReason(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 4, 0, 4); // Выдана спец. лицензия

                            val2[7] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 8, 0); // Предъявлено уведомление о проведении ревизии
                            // Rows 13, 15, 16 and 17 count by status codes 37, 11, 17 and 20,
                            // dated by dt_status. Row 14 is counted by datedo through
                            // KolLicPeriodSrok.
                            val2[8] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 37, 0); // Приостановлена деятельность
                            val2[9] = KolLicPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 0); // Документы с истекшим сроком действия спец лицензии
                            val2[10] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 11, 0); // Документы с истекшим сроком действия лицензии
                            val2[11] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 17, 0); // Аннулирована лицензия
                            val2[12] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 8, 20, 0); // Переоформлена спец. лицензия

                            sheet.Range[m18, i].Number = val2[0];
                            sheet.Range[m18 + 1, i].Number = val2[1];
                            sheet.Range[m18 + 2, i].Number = val2[2];
                            sheet.Range[m18 + 3, i].Number = val2[3];
                            sheet.Range[m18 + 4, i].Number = val2[4];
                            sheet.Range[m18 + 5, i].Number = val2[5];
                            sheet.Range[m18 + 6, i].Number = val2[6];
                            sheet.Range[m18 + 7, i].Number = val2[7];
                            sheet.Range[m18 + 8, i].Number = val2[8];
                            sheet.Range[m18 + 9, i].Number = val2[9];
                            sheet.Range[m18 + 10, i].Number = val2[10];
                            sheet.Range[m18 + 11, i].Number = val2[11];
                            sheet.Range[m18 + 12, i].Number = val2[12];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                            val[6] += val2[6];
                            val[7] += val2[7];
                            val[8] += val2[8];
                            val[9] += val2[9];
                            val[10] += val2[10];
                            val[11] += val2[11];
                            val[12] += val2[12];
                        }
                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }

                        // The second block of tipshablon 18 starts at row 21 and spans nine rows,
                        // 21 to 29. It uses document type 39 with the same task, status and Srok
                        // counters as the first block, but without the reason split.
                        m18 = 21;
                    Array.Clear(val, 0, val.Length);
                    for (var i = 2; i < 15; i++)
                    {
                        if (i == 14)
                        {
                            sheet.Range[m18, i].Number = val[0];
                            sheet.Range[m18 + 1, i].Number = val[1];
                            sheet.Range[m18 + 2, i].Number = val[2];
                            sheet.Range[m18 + 3, i].Number = val[3];
                            sheet.Range[m18 + 4, i].Number = val[4];
                            sheet.Range[m18 + 5, i].Number = val[5];
                            sheet.Range[m18 + 6, i].Number = val[6];
                            sheet.Range[m18 + 7, i].Number = val[7];
                            sheet.Range[m18 + 8, i].Number = val[8];
                        }
                        else
                        {
                            // Rows 22 and 23 count tasks 3 and 4 directly with KolLicPeriodTask.
                            // Document type 8 split task 4 by reason instead.
                            val2[0] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 2, 0);  // Рассмотрено заключений о проведении проверки ЮЛ Правоохранительным органом
                            val2[1] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 3, 0);
                            val2[2] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 4, 0);
                            val2[3] = KolLicPeriodTask(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 8, 0); // Предъявлено уведомление о проведении ревизии
                            val2[4] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 37, 0); // Приостановлена деятельность
                            val2[5] = KolLicPeriodSrok(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 0); // Документы с истекшим сроком действия спец лицензии
                            val2[6] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 11, 0); // Документы с истекшим сроком действия лицензии
                            val2[7] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 17, 0); // Аннулирована лицензия
                            val2[8] = KolLicPeriodStatus(uvd, monthDay2.AddMonths(i - 2), monthDay2.AddMonths(i - 1), 39, 20, 0); // Переоформлена спец. лицензия

                            sheet.Range[m18, i].Number = val2[0];
                            sheet.Range[m18 + 1, i].Number = val2[1];
                            sheet.Range[m18 + 2, i].Number = val2[2];
                            sheet.Range[m18 + 3, i].Number = val2[3];
                            sheet.Range[m18 + 4, i].Number = val2[4];
                            sheet.Range[m18 + 5, i].Number = val2[5];
                            sheet.Range[m18 + 6, i].Number = val2[6];
                            sheet.Range[m18 + 7, i].Number = val2[7];
                            sheet.Range[m18 + 8, i].Number = val2[8];
                            val[0] += val2[0];
                            val[1] += val2[1];
                            val[2] += val2[2];
                            val[3] += val2[3];
                            val[4] += val2[4];
                            val[5] += val2[5];
                            val[6] += val2[6];
                            val[7] += val2[7];
                            val[8] += val2[8];
                        }
                        curProc += 4;
                        logAction.Invoke($"{curProc}%");
                    }
                    break;
            }

            // Save, close and dispose run in this order, so the file is written and the engine
            // released before the path is handed to Process.Start.
            var saveLocationPath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(saveLocationPath);
            workbook.Close();
            excelEngine.Dispose();

            // Process.Start receives only the file path. Whether the workbook opens in the program
            // the system associates with its file type depends on shell execution being in effect.
            System.Diagnostics.Process.Start(saveLocationPath);
        }


        /// <summary>
        /// Counts payment rows joined to documents on uidoc. A row counts when its tipdoc and
        /// pr_task match and its date_pay lies between dt1 and dt2 with both ends included, unlike
        /// the half-open windows of the KolLic counters. Every filter reads payment fields; the
        /// document side only has to exist. The count is taken over joined rows, so a payment
        /// matching two document rows adds 2.
        /// </summary>
        public int KolDocPeriodTaskPay(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int task, int tiporg)
        {
            // Puts the documents repository on the payments context, so the join is composed from
            // one context.
            _docRepos.Context = _payRepos.Context;

            return _payRepos.Entities
                .Join(
                    _docRepos.Entities,
                    p => p.uidoc,
                    d => d.uidoc,
                    (p, d) =>
                        new {p, d})
                .Where(
                    h => h.p.tipdoc == tipdoc && h.p.pr_task == task &&
                         h.p.date_pay.Value >= dt1 && h.p.date_pay.Value <= dt2
                )
                .Select(h => h.p.uid)
                .Count();
        }



        /// <summary>
        /// Counts documents of type tipdoc with task code task whose datedoc falls in [dt1, dt2)
        /// and whose organization belongs to the given unit. Documents with doc_status 11 or 17 are
        /// left out. tiporg 0 drops the organization-type test; any other value requires o.tiporg
        /// to equal it. The count is over joined document rows, so an organization with three
        /// matching documents adds 3, not 1.
        /// </summary>
        public int KolLicPeriodTask(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int task, int tiporg)
        {
            // Organizations are joined to documents, so the documents repository is first pointed
            // at the organizations context. Every KolLic method does the same before querying.
            _docRepos.Context = _orgRepos.Context;
            var val = 0;
            // The two branches differ only in the h.o.tiporg test. The tiporg == 0 branch omits
            // it, so organizations of every type in the unit are counted.
            if (tiporg == 0)
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && h.d.pr_task == task &&
                            h.d.doc_status != 11 && h.d.doc_status != 17 &&
                            h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }
            else
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.tiporg == tiporg && h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && 
                             h.d.pr_task == task && h.d.doc_status != 11 && h.d.doc_status != 17 &&
                             h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }


            return val;
        }

       

       
        /// <summary>
        /// Same count as KolLicPeriodTask with one more condition, d.reason == reason. For example,
        /// tipdoc 8, task 4, reason 2 counts the task 4 documents of type 8 with reason 2 dated in
        /// the month, still excluding statuses 11 and 17.
        /// </summary>
        public int KolLicPeriodTaskReason(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int task, int tiporg, int reason)
        {
            _docRepos.Context = _orgRepos.Context;
            var val = 0;
            if (tiporg == 0)
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && h.d.pr_task == task && h.d.doc_status != 11 && h.d.doc_status != 17 &&
                             h.d.reason == reason &&
                            h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }
            else
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.tiporg == tiporg && h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && h.d.pr_task == task && h.d.doc_status != 11 && h.d.doc_status != 17 &&
                             h.d.reason == reason &&
                            h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }


            return val;
        }

        /// <summary>
        /// Counts documents of type tipdoc whose doc_status equals docstatus and whose dt_status
        /// falls in [dt1, dt2). There is no task filter and no status exclusion, so statuses 11 and
        /// 17 are counted here when they are asked for.
        /// </summary>
        public int KolLicPeriodStatus(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int docstatus, int tiporg)
        {
            _docRepos.Context = _orgRepos.Context;
            var val = 0;
            if (tiporg == 0)
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && h.d.doc_status == docstatus &&
                             h.d.dt_status.Value >= dt1 && h.d.dt_status.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }
            else
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.tiporg == tiporg && h.o.UidUvd == uvd.UidUvd && h.d.tipdoc == tipdoc && h.d.doc_status == docstatus &&
                             h.d.dt_status.Value >= dt1 && h.d.dt_status.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }


            return val;
        }
        /// <summary>
        /// Counts documents of type tipdoc with doc_status 1 whose datedo falls in [dt1, dt2), in
        /// both branches only for organizations whose pr_status is 1. Rows are grouped into months
        /// by datedo, not by datedoc or dt_status.
        /// </summary>
        public int KolLicPeriodSrok(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int tiporg)
        {
            _docRepos.Context = _orgRepos.Context;
            var val = 0;
            if (tiporg == 0)
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.UidUvd == uvd.UidUvd && h.o.pr_status == 1 && h.d.tipdoc == tipdoc && h.d.doc_status == 1 &&
                             h.d.datedo.Value >= dt1 && h.d.datedo.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }
            else
            {
                val = _orgRepos.Entities
                    .Join(
                        _docRepos.Entities,
                        o => o.UidUl,
                        d => d.ParentUid,
                        (o, d) =>
                            new {o, d})
                    .Where(
                        h => h.o.tiporg == tiporg && h.o.UidUvd == uvd.UidUvd && h.o.pr_status == 1 && h.d.tipdoc == tipdoc && h.d.doc_status == 1 &&
                             h.d.datedo.Value >= dt1 && h.d.datedo.Value < dt2
                    )
                    .Select(h => h.d.ParentUid)
                    .Count();
            }


            return val;
        }













        /// <summary>
        /// Builds the yearly movement sheet for one or more units. Rows 6–7 come from the
        /// organization repository, 11–12 from employees, 16–17 from secured objects and 21–22 from
        /// weapons. In each pair, the first row counts records by dateot and the second by datedo.
        /// Values go into columns B to M by month, with totals in column N. The year comes from
        /// datebegin1.
        /// </summary>
        public void PrintStatisticsMove(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? datebegin1, DateTime? dateend1)
        {
            ExcelEngine excelEngine = new ExcelEngine();
            var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            var sheet = workbook.ActiveSheet;
            
            
            // The sheet is always the template's "Движение" tab, replacing the active sheet taken
            // on the line above.
            sheet = workbook.Worksheets["Движение"];
            ((ITabSheet)sheet).Activate();

            // Progress starts at -4, and each of the 4 × 13 steps adds 2, so the last report is -4
            // + 52 × 2 = 100.
            var curProc = -4;
            logAction.Invoke($"{curProc}%");
            var val = new int[15];
            var val2 = new int[15];

            // Both month anchors are 1 January of datebegin1's year. If datebegin1 is null,
            // GetValueOrDefault yields DateTime.MinValue and every window falls in year 1.
            var monthDay1 = new DateTime(datebegin1.GetValueOrDefault().Year, 1, 1);
            var monthDay3 = new DateTime(datebegin1.GetValueOrDefault().Year, 1, 1);
            var uidsUvd = uvds.Select(u => u.UidUvd).ToList();
            _kliRepos.Context = _orgRepos.Context;


            // Header text. With several units it is their name_ao values joined by ", ", so units
            // named A and B give "A, B". With one unit it is just that name. With an empty list,
            // FirstOrDefault gives null.
            string tochl = "";
            if(uidsUvd.Count > 1)
            {
                foreach (var uvd in uvds)
                {
                    // The separator is added only once tochl is non-empty, so the first name has
                    // no leading comma. If the first name is null or empty, tochl stays empty and
                    // the next name also gets no comma.
                    tochl += (string.IsNullOrEmpty(tochl) ? uvd.name_ao : ", " + uvd.name_ao);
                }
            }
            else
            {
                tochl = uvds.Select(a => a.name_ao).FirstOrDefault();
            }




            sheet.Range[1, 1].Text = tochl;
            // Row 2 holds the report year and today's date, formatted by the current culture's
            // short date pattern.
            sheet.Range[2, 1].Text = $"Движение в {(monthDay1.Year)} году по состоянию на {DateTime.Now.ToShortDateString()}";

            // Keys of the organizations in these units with tiporg 107 and pr_status 1, taken at
            // run time. The employee, object and weapon blocks count only rows linked to these
            // keys. The organization block instead filters by unit.
            var ch = _orgRepos.Entities
                .Where(k => uidsUvd.Contains(k.UidUvd) && k.tiporg == 107 && k.pr_status == 1)
                .Select(k => k.UidUl).ToList();

            // Block 1, rows 6 and 7: monthly counts of type 107 organizations in the units, first
            // by dateot, then those with pr_status 3 by datedo.
            var m = 6;
/*1*/       Array.Clear(val, 0, val.Length);
            for (var i = 2; i < 15; i++)
            {
                if (i == 14)
                {
                    sheet.Range[m, i].Number = val[0];
                    sheet.Range[m + 1, i].Number = val[1];
                }
                else
                {
                    // Same month windows as in PrintStatisticsDocuments: i = 2 is January in
                    // column B, and i = 14 writes the totals in column N.
                    val2[0] = KolUlPeriodStatus(uidsUvd, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 1);
                    val2[1] = KolUlPeriodStatus(uidsUvd, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 3);
                    sheet.Range[m, i].Number = val2[0];
                    sheet.Range[m + 1, i].Number = val2[1];
                    val[0] += val2[0];
                    val[1] += val2[1];
                }
                // The expression curProc += 2 inside the interpolation both advances the counter
                // and reports the new value.
                logAction.Invoke($"{curProc += 2}%");
            }

            // Block 2, rows 11 and 12: counts employee rows whose UidUl is in ch.
            m = 11;
/*2*/       Array.Clear(val, 0, val.Length);
            for (var i = 2; i < 15; i++)
            {
                if (i == 14)
                {
                    sheet.Range[m, i].Number = val[0];
                    sheet.Range[m + 1, i].Number = val[1];
                }
                else
                {
                    val2[0] = KolKliPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 1);
                    val2[1] = KolKliPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 3);
                    sheet.Range[m, i].Number = val2[0];
                    sheet.Range[m + 1, i].Number = val2[1];
                    val[0] += val2[0];
                    val[1] += val2[1];
                }
                logAction.Invoke($"{curProc += 2}%");
            }

             // Block 3, rows 16 and 17: counts secured-object rows of the same organizations,
             // after the exclusions applied in KolObjPeriodStatus.
             m = 16;
/*3*/       Array.Clear(val, 0, val.Length);
            for (var i = 2; i < 15; i++)
            {
                if (i == 14)
                {
                    sheet.Range[m, i].Number = val[0];
                    sheet.Range[m + 1, i].Number = val[1];
                }
                else
                {
                    val2[0] = KolObjPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 1);
                    val2[1] = KolObjPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 3);
                    sheet.Range[m, i].Number = val2[0];
                    sheet.Range[m + 1, i].Number = val2[1];
                    val[0] += val2[0];
                    val[1] += val2[1];
                }
                logAction.Invoke($"{curProc += 2}%");
            }

            // Block 4, rows 21 and 22: counts weapon rows whose mgo_kxo record has a UidUl in ch.
            m = 21;
/*4*/       Array.Clear(val, 0, val.Length);
            for (var i = 2; i < 15; i++)
            {
                if (i == 14)
                {
                    sheet.Range[m, i].Number = val[0];
                    sheet.Range[m + 1, i].Number = val[1];
                }
                else
                {
                    val2[0] = KolOrPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 1);
                    val2[1] = KolOrPeriodStatus(ch, monthDay3.AddMonths(i - 2), monthDay3.AddMonths(i - 1), 3);
                    sheet.Range[m, i].Number = val2[0];
                    sheet.Range[m + 1, i].Number = val2[1];
                    val[0] += val2[0];
                    val[1] += val2[1];
                }
                logAction.Invoke($"{curProc += 2}%");
            }



            // Same save, close, dispose and Process.Start sequence as PrintStatisticsDocuments.
            var saveLocationPath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(saveLocationPath);
            workbook.Close();
            excelEngine.Dispose();

            System.Diagnostics.Process.Start(saveLocationPath);
        }







    

        /// <summary>
        /// Counts type 107 organizations in any of the given units. prstatus 1 counts those whose
        /// dateot lies in [dt1, dt2), whatever their current status. prstatus 3 counts those with
        /// pr_status 3 whose datedo lies in the window. Any other prstatus returns 0, because
        /// neither branch runs.
        /// </summary>
        public int KolUlPeriodStatus(List<Guid> uidsUvd, DateTime dt1, DateTime dt2, int prstatus)
        {
            var val = 0;
            if (prstatus == 1)
            {
                val = _orgRepos.Entities
                    .Where(
                        k => uidsUvd.Contains(k.UidUvd) && k.tiporg == 107 && k.dateot.Value >= dt1 && k.dateot.Value < dt2
                    )
                    .Select(k => k.UidUl)
                    .Count();
            }
            else if (prstatus == 3)
            {
                val = _orgRepos.Entities
                    .Where(
                        k => uidsUvd.Contains(k.UidUvd) && k.pr_status == prstatus && k.tiporg == 107 &&
                            k.datedo.Value >= dt1 && k.datedo.Value < dt2
                    )
                    .Select(k => k.UidUl)
                    .Count();
            }

            return val;
        }

        /// <summary>
        /// Two modes as in KolUlPeriodStatus, for employee rows whose UidUl is in chop. prstatus 1
        /// checks dateot in the window; prstatus 3 needs pr_status 3 plus datedo in the window; any
        /// other value gives 0. An empty chop list gives 0, since no row can match.
        /// </summary>
        public int KolKliPeriodStatus(List<Guid> chop, DateTime dt1, DateTime dt2, int prstatus)
        {
            var val = 0;
            if (prstatus == 1)
            {
                val = _kliRepos.Entities
                    .Where(
                        k => chop.Contains(k.UidUl) && k.dateot.Value >= dt1 && k.dateot.Value < dt2
                    )
                    .Select(k => k.UidKli)
                    .Count();
            }
            else if (prstatus == 3)
            {
                val = _kliRepos.Entities
                    .Where(
                        k => chop.Contains(k.UidUl) && k.pr_status == prstatus &&
                             k.datedo.Value >= dt1 && k.datedo.Value < dt2
                    )
                    .Select(k => k.UidKli)
                    .Count();
            }

            return val;
        }
        /// <summary>
        /// Two modes as in KolKliPeriodStatus, for secured-object rows of the organizations in
        /// chop, with three extra exclusions in both. Rows with pr_pultohr true are dropped; false
        /// and null stay, because the test is != true. Rows whose rejim contains either listed
        /// phrase are dropped, as are rows whose na_cd_tip_oh starts with the listed prefix.
        /// </summary>
        public int KolObjPeriodStatus(List<Guid> chop, DateTime dt1, DateTime dt2, int prstatus)
        {
            var val = 0;
            if (prstatus == 1)
            {
                val = _objRepos.Entities
                    .Where(
                        k => chop.Contains(k.UidUl) && k.dateot.Value >= dt1 && k.dateot.Value < dt2  && k.pr_pultohr != true && !k.rejim.Contains("По заявке") && !k.rejim.Contains("Субподряд") && !k.na_cd_tip_oh.StartsWith("Z001.Z018")
                    )
                    .Select(k => k.UidOhrobj)
                    .Count();
            }
            else if (prstatus == 3)
            {
                val = _objRepos.Entities
                    .Where(
                        k => chop.Contains(k.UidUl) && k.pr_status == prstatus &&
                             k.datedo.Value >= dt1 && k.datedo.Value < dt2 && k.pr_pultohr != true && !k.rejim.Contains("По заявке") && !k.rejim.Contains("Субподряд") && !k.na_cd_tip_oh.StartsWith("Z001.Z018")
                    )
                    .Select(k => k.UidOhrobj)
                    .Count();
            }

            return val;
        }
        /// <summary>
        /// Counts weapon rows reached through their mgo_kxo record's UidUl, keeping only code_gun
        /// above 23: 24 counts, 23 does not. prstatus 1 uses dateot. prstatus 3 uses datedo alone,
        /// with no pr_status test, unlike the other two-mode counters. Other values give 0.
        /// </summary>
        public int KolOrPeriodStatus(List<Guid> chop, DateTime dt1, DateTime dt2, int prstatus)
        {
            var val = 0;
            if (prstatus == 1)
            {
                val = _orRepos.Entities
                    .Where(
                        k => chop.Contains(k.mgo_kxo.UidUl) && k.code_gun > 23 && k.dateot.Value >= dt1 && k.dateot.Value < dt2
                    )
                    .Select(k => k.UidKxoor)
                    .Count();
            }
            else if (prstatus == 3)
            {
                val = _orRepos.Entities
                    .Where(
                        k => chop.Contains(k.mgo_kxo.UidUl) && k.code_gun > 23 &&
                             k.datedo.Value >= dt1 && k.datedo.Value < dt2
                    )
                    .Select(k => k.UidKxoor)
                    .Count();
            }

            return val;
        }
    }
}
