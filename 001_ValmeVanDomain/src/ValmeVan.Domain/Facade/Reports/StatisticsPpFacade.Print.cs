/*
 * Builds an Excel statistics report from a template for a list of mgo_uvd items and opens the
 * result. The constructor stores the context and repositories for the class's other methods.
 * PrintStatisticsPP puts a new workbook into the shared workbook field and calls the report
 * writers in a fixed order, passing organization-type code groups with sheet labels. It then saves
 * the workbook to a temporary file, closes it and launches that file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        private readonly BellatorContext _context;
        private readonly IDocumentsRepository _docRepos;

        private readonly IEmployeesRepository _kliRepos;
        private IOrganizationsRepository _orgRepos;
        private short?[] tiporgChop = { 107};
        /// <summary>
        /// Organization-type codes for one group, passed as a filter to the writers; null elements
        /// are allowed by the array type.
        /// </summary>
        private short?[] tiporgOuz = { 115, 120, 124, 125, 126, 127, 128, 130, 131 };
        private short?[] tiporgPtb = { 132};

        private short?[] katOuzNoOr = { 4, 6, 8 };
        private short?[] katOuzOr = { 3, 5, 7, 9, 10 };

        private IUvdRepository _uvdRepos;
        #region Excel
        /// <summary>
        /// Shared sheet used by InsertRow, so it must be assigned before InsertRow is called.
        /// </summary>
        private IWorksheet workSheet;

        private IWorkbook workbook;

        public void InsertRow(int rowNum)
        {
            // Inserts exactly one row at rowNum, shifting the rows below it down.
            workSheet.InsertRow(rowNum, 1);
        }
        #endregion


        public StatisticsPpFacade(
            BellatorContext context,
            IOrganizationsRepository orgRepos,
            IUvdRepository uvdRepos,
            IEmployeesRepository kliRepos,
            IDocumentsRepository docRepos)
        {
            _context = context;
            _orgRepos = orgRepos;
            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _docRepos = docRepos;
        }

        public void PrintStatisticsPP<T>(List<T> items, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            // Only lists of mgo_uvd produce a report; for any other T the call does nothing.
            if (typeof(T) == typeof (mgo_uvd))
            {
                var items1 = items as List<mgo_uvd>;
                // создаем новый excel файл
                var excelEngine = new ExcelEngine();
                var application = excelEngine.Excel;
                // Открываем книгу
                workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
                //ПТБ
                PrintStatisticsPpCountEmpl(items1, logAction, dtbegin, dtend, tiporgPtb, "Кол-во сотрудников ПТБ");
                PrintStatisticsPpProc(items1, logAction, dtbegin, dtend, tiporgPtb, "ПП процент ПТБ");
                //ОУЗ
                PrintStatisticsPpCountEmpl(items1, logAction, dtbegin, dtend, tiporgOuz, "Кол-во сотрудников ОУЗ");
                PrintStatisticsPpProc(items1, logAction, dtbegin, dtend, tiporgOuz, "ПП процент ОУЗ");

                // Unlike the other writers, this call receives no type-code array.
                PrintStatisticsPpCountEmplChop(items1, logAction, dtbegin, dtend);
                PrintStatisticsPpProcChop(items1, logAction, dtbegin, dtend, tiporgChop);
                
                // сохраняем файл
                var tmpFile = TemplatesHelper.GetTmpFileName(shablon.namefile);
                // Saving must happen before Close, and the engine is disposed only after the
                // workbook is closed.
                workbook.SaveAs(tmpFile);
                workbook.Close();
                excelEngine.Dispose();
                // открываем файл
                System.Diagnostics.Process.Start(tmpFile);
            }
        }
    }
}
