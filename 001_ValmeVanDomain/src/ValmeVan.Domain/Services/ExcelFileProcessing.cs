/*
 * Fills extra columns of an existing Excel report from the database. Each public method opens the
 * workbook at the given path and takes the named sheet. It writes header captions into the row
 * above startRow, then walks down the rows until column A is blank, writing results into columns
 * further right. The engine, workbook and sheet fields are reset and reused by every call, so
 * calls must not overlap on one instance. Whether or not a run stops early, the log gets a final
 * status, a loaded sheet is saved over the source file and opened, and the engine is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Repository;
using System.Globalization;
using Syncfusion.XlsIO;
using ValmeVan.Domain.Entities;
using System.Diagnostics;

namespace ValmeVan.Domain.Services
{
  /****************************************************************/
  /*              Класс работы с excel отчетами                   */
  /****************************************************************/
  public class ExcelFileProcessing
  {
    /// <summary>
    /// Shared by all three methods. Each call nulls them first and sets them one by one while
    /// loading, so the cleanup code can tell how far loading got.
    /// </summary>
    private ExcelEngine excelEngine;
    private IWorkbook workbook;
    private IWorksheet workSheet;

    /*  переменная, в которой живет коннект с базой */
    private BellatorContext _context;

    /*  Ниже перечислены переменные для работы с таблицами из базы   */
    private IOrganizationsRepository _orgRepos;               //        Юр лица
    private IEmployeesRepository _kliRepos;                   //        Сотрудники
    private IDocumentsRepository _docRepos;                   //        Документы
    private IUvdRepository _uvdRepos;                         //        Территориальные органы
    private IWorkersRepository _workRepos;                    //        Работники

    /// <summary>
    /// UpdateLastPpKli queries _context directly, LastDiplomOfClient goes through the repositories,
    /// and LoadObjectsFromExcel touches neither.
    /// </summary>
    public ExcelFileProcessing(BellatorContext context,
                               IOrganizationsRepository orgRepos,
                               IEmployeesRepository kliRepos,
                               IDocumentsRepository docRepos,
                               IUvdRepository uvdRepos,
                               IWorkersRepository workRepos)
    {
      _context = context;
      _orgRepos = orgRepos;
      _kliRepos = kliRepos;
      _docRepos = docRepos;
      _uvdRepos = uvdRepos;
      _workRepos = workRepos;
    }

    /*  ==================================================================================================================================  */
    /*                Обработка отчета Медсправки                                                                                           */
    /*  ==================================================================================================================================  */
    public void UpdateLastPpKli(Action<string> logAction, string pathReport, string sheetName, int startRow)
    {
      string LogInfo = "Обработка завершена.";
      string fam; string name; string otch; DateTime? dr;
      // The year is taken once, so every row is compared against the same year even if a run
      // crosses New Year.
      string p3; string p14; int thisYear = DateTime.Now.Year;
      // Reset so the cleanup code cannot save or close a workbook left over from an earlier call.
      excelEngine = null; workbook = null; workSheet = null;
      try
      {
        excelEngine = new ExcelEngine();
        IApplication application = excelEngine.Excel;
        // Opens the existing file; the same path is overwritten when the sheet is saved at the
        // end.
        workbook = application.Workbooks.Add(pathReport);
        logAction("Обработка выбранного файла...");
        // The cleanup code saves the file only if this assignment produced a sheet.
        workSheet = workbook.Worksheets[sheetName];

        int row = startRow;
        // Captions go one row above the first data row: with startRow 5 they land in I4 to L4.
        workSheet.Range["I" + (row - 1)].Text = "Уволен";
        workSheet.Range["J" + (row - 1)].Text = "Пригл.";
        workSheet.Range["K" + (row - 1)].Text = "Дата ПП";
        workSheet.Range["L" + (row - 1)].Text = "Комиссия";

        // Stops at the first row whose column A is empty or whitespace, so a gap in the data
        // leaves all later rows untouched.
        while (!String.IsNullOrWhiteSpace(workSheet.Range["A" + row].Text))
        {
          logAction(workSheet.Range["A" + row].Text);
          fam = workSheet.Range["A" + row].Text;
          name = workSheet.Range["B" + row].Text;
          otch = workSheet.Range["C" + row].Text;
          // Parsed with Russian culture, so "05.03.1980" is 5 March 1980. An unparsable date
          // throws and ends the whole run in the catch, but rows already written are still saved.
          dr = DateTime.Parse(workSheet.Range["D" + row].Text, new CultureInfo("ru-RU"));
          p3 = workSheet.Range["G" + row].Text;
          p14 = workSheet.Range["H" + row].Text;

          List<mgo_kli> klis = _context.mgo_kli.Where(w => w.f == fam && w.i == name && w.o == otch && w.birthday == dr).OrderByDescending(o => o.pr_status).ToList();
          foreach (mgo_kli kli in klis)
          {
            mgo_ul ul = _context.mgo_ul.FirstOrDefault(w => w.UidUl == kli.UidUl);
            if (ul == null) continue;
            mgo_uvd uvd = _context.mgo_uvd.FirstOrDefault(w => w.UidUvd == ul.UidUvd);
            if (uvd == null) continue;

            // Writes only when column G equals the short organisation name and column H equals the
            // name_ao of that organisation's territorial body.
            if (p3 == ul.namekrat && p14 == uvd.name_ao)
            {
              workSheet.Range["I" + row].Text = "";
              workSheet.Range["J" + row].Text = "";
              workSheet.Range["K" + row].Text = "";
              workSheet.Range["L" + row].Text = "";

              if (kli.datedo.GetValueOrDefault().Year == thisYear) workSheet.Range["I" + row].Text = kli.datedo.GetValueOrDefault().ToShortDateString();

              // Loads every document owned by the person, plus the organisation's documents of
              // tipdoc 1 or 7, newest first.
              List<mgo_doc> rsPrs = _context.mgo_doc.Where(d => d.ParentUid == kli.UidKli || d.ParentUid == kli.UidUl && (d.tipdoc == 1 || d.tipdoc == 7)).OrderByDescending(d => d.datedoc).ToList();
              List<mgo_dk> dks = _context.mgo_dk.Where(s => s.UidKli == kli.UidKli).ToList();
              // The join keeps tipdoc 1 or 7 documents linked through mgo_dk to this person with a
              // datepp equal to the person's own. Join keeps the order of rsPrs, so the first
              // result is the newest.
              var rsData = from d in rsPrs
                           join dk in dks on d.uidoc equals dk.uidoc
                           where (d.tipdoc == 1 || d.tipdoc == 7) && dk.UidKli == kli.UidKli && dk.datepp == kli.datepp
                           select d;

              var rsDataFirst = rsData.FirstOrDefault();
              if (rsDataFirst != null) workSheet.Range["J" + row].Text = rsDataFirst.datedoc.GetValueOrDefault().ToShortDateString();

              // Takes the newest document owned by the person with tipdoc 35 or 24 and doc_status
              // 1. Columns K and L are filled only when its date falls in the current year.
              mgo_doc rsDoc = rsPrs.OrderByDescending(o => o.datedoc).FirstOrDefault(w => w.ParentUid == kli.UidKli && (w.tipdoc == 35 || w.tipdoc == 24) && w.doc_status == 1);
              if (rsDoc != null)
              {
                if (rsDoc.datedoc.GetValueOrDefault().Year == thisYear)
                {
                  workSheet.Range["K" + row].Text = rsDoc.datedoc.GetValueOrDefault().ToShortDateString();
                  workSheet.Range["L" + row].Text = rsDoc.vidana;
                }
              }
            }
          }
          row++;
        }
      }
      catch (Exception e)
      {
        // Any exception ends the loop. Rows processed so far stay written and are saved if the
        // sheet was loaded, and the log reports the run as interrupted.
        LogInfo = "Обработка была прервана.";
      }
      logAction(LogInfo);
      if (workSheet != null)
      {
        // Overwrites the source file, then opens it with the application associated with its type.
        workbook.SaveAs(pathReport);
        workbook.Close();
        Process.Start(pathReport);
      }
      else if (workbook != null) workbook.Close();
      // Disposed last, after the workbook has been closed.
      if (excelEngine != null) excelEngine.Dispose();
      return;
    }
    /*  ==================================================================================================================================  */

    /*  ==================================================================================================================================  */
    /*                Обработка выписки из ГИАЦ ИЦ                                                                                          */
    /*  ==================================================================================================================================  */
    public void LastDiplomOfClient(Action<string> logAction, string pathReport, string sheetName, int startRow)
    {
      string LogInfo = "Обработка завершена.";
      string fam; string name; string otch; DateTime? dr;
      excelEngine = null; workbook = null; workSheet = null;
      try
      {
        excelEngine = new ExcelEngine();
        IApplication application = excelEngine.Excel;
        workbook = application.Workbooks.Add(pathReport);
        logAction("Обработка выбранного файла...");
        workSheet = workbook.Worksheets[sheetName];

        int row = startRow;
        workSheet.Range["H" + (row - 1)].Text = "Кем выдан Д";
        workSheet.Range["I" + (row - 1)].Text = "Дата выдачи Д";
        workSheet.Range["J" + (row - 1)].Text = "Округ";
        workSheet.Range["K" + (row - 1)].Text = "Инспектор";
        workSheet.Range["L" + (row - 1)].Text = "Дата УДЧО";
        workSheet.Range["M" + (row - 1)].Text = "Срок УДЧО";
        workSheet.Range["N" + (row - 1)].Text = "Номер УДЧО";
        workSheet.Range["O" + (row - 1)].Text = "Кем выдано УДЧО";
        while (!String.IsNullOrWhiteSpace(workSheet.Range["A" + row].Text))
        {
          logAction(workSheet.Range["A" + row].Text);
          fam = workSheet.Range["A" + row].Text;
          name = workSheet.Range["B" + row].Text;
          otch = workSheet.Range["C" + row].Text;
          dr = DateTime.Parse(workSheet.Range["D" + row].Text, new CultureInfo("ru-RU"));

          // The query runs only when the foreach below enumerates it.
          IQueryable<mgo_kli> klis = _kliRepos.Entities.Where(k => k.f == fam && k.i == name && k.o == otch && k.birthday == dr);
          mgo_doc lastDiplom = null;
          mgo_doc dudchoDoc = null;
          foreach (mgo_kli kli in klis)
          {
            // For each matching person this takes their newest tipdoc 40 document, and across
            // persons it keeps the one with the later datedoc. For example, if person A's is from
            // 2019 and person B's from 2021, B's is used. On a tie, or when either date is null,
            // the comparison is false and the earlier pick stays.
            var tmp = _docRepos.Entities.OrderByDescending(o => o.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 40);
            if (tmp != null)
            {
              if (lastDiplom == null)
              {
                lastDiplom = tmp;
              }
              else
              {
                if (lastDiplom.datedoc < tmp.datedoc)
                {
                  lastDiplom = tmp;
                }
              }
            }

            // The same selection for tipdoc 17 runs on its own, so the two documents can come from
            // different persons.
            var tmp2 = _docRepos.Entities.OrderByDescending(o => o.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 17);
            if (tmp2 != null)
            {
              if (dudchoDoc == null)
              {
                dudchoDoc = tmp2;
              }
              else
              {
                if (dudchoDoc.datedoc < tmp2.datedoc)
                {
                  dudchoDoc = tmp2;
                }
              }
            }
          }

          if (lastDiplom != null)
          {
            workSheet.Range["H" + row].Text = lastDiplom.vidana;
            workSheet.Range["I" + row].Text = lastDiplom.datedoc.GetValueOrDefault().ToShortDateString();
            // The owner is looked up again by ParentUid, and the district comes from the chain
            // owner, organisation, territorial body. A missing organisation or body leaves column
            // J blank.
            mgo_kli kli = _kliRepos.Entities.FirstOrDefault(k => k.UidKli == lastDiplom.ParentUid);
            mgo_ul ul = _orgRepos.Entities.FirstOrDefault(o => o.UidUl == kli.UidUl);
            mgo_uvd uvd = ul == null ? null : _uvdRepos.Entities.FirstOrDefault(u => u.UidUvd == ul.UidUvd);
            if (uvd != null) workSheet.Range["J" + row].Text = uvd.name_ao;
            // The inspector is matched by login to a worker, and column K gets that worker's
            // GetFamIO text.
            mgo_workers work = _workRepos.Entities.FirstOrDefault(w => w.login == lastDiplom.inspector);
            if (work != null) workSheet.Range["K" + row].Text = work.GetFamIO();
          }

          if (dudchoDoc != null)
          {
            workSheet.Range["L" + row].Text = dudchoDoc.datedoc.GetValueOrDefault().ToShortDateString();
            // Column L gets the issue date, M the datedo end date, N the number string and O the
            // issuer.
            workSheet.Range["M" + row].Text = dudchoDoc.datedo.GetValueOrDefault().ToShortDateString();
            workSheet.Range["N" + row].Text = dudchoDoc.nomdocstr;
            workSheet.Range["O" + row].Text = dudchoDoc.vidana;
          }

          row++;
        }
      }
      catch (Exception e)
      {
        LogInfo = "Обработка была прервана.";
      }
      logAction(LogInfo);
      if (workSheet != null)
      {
        workbook.SaveAs(pathReport);
        workbook.Close();
        Process.Start(pathReport);
      }
      else if (workbook != null) workbook.Close();
      if (excelEngine != null) excelEngine.Dispose();
      return;
    }
    /*  ==================================================================================================================================  */

    /*  ==================================================================================================================================  */
    /*                Обработка выписки из ЭФ ГУВД                                                                                          */
    /*  ==================================================================================================================================  */
    public void LoadObjectsFromExcel(Action<string> logAction, string pathReport, string sheetName, int startRow)
    {
      string LogInfo = "Обработка завершена.";
      string ul; string name; string adr;
      string strah; string traum; string cost;
      excelEngine = null; workbook = null; workSheet = null;
      try
      {
        excelEngine = new ExcelEngine();
        IApplication application = excelEngine.Excel;
        workbook = application.Workbooks.Add(pathReport);
        logAction("Обработка выбранного файла...");
        workSheet = workbook.Worksheets[sheetName];

        int row = startRow;
        // Only one result column is added, in H.
        workSheet.Range["H" + (row - 1)].Text = "Результат";
        while (!String.IsNullOrWhiteSpace(workSheet.Range["A" + row].Text))
        {
          logAction(workSheet.Range["A" + row].Text);
          ul = workSheet.Range["A" + row].Text;
          name = workSheet.Range["B" + row].Text;
          adr = workSheet.Range["C" + row].Text;
          strah = workSheet.Range["D" + row].Text;
          traum = workSheet.Range["E" + row].Text;
          cost = workSheet.Range["F" + row].Text;

          // Every row reached gets the same mark, so after a failed run the marked rows show how
          // far reading went.
          workSheet.Range["H" + row].Text = "прочитан";
          row++;
        }
      }
      catch (Exception e)
      {
        LogInfo = "Обработка была прервана.";
      }
      logAction(LogInfo);
      if (workSheet != null)
      {
        workbook.SaveAs(pathReport);
        workbook.Close();
        Process.Start(pathReport);
      }
      else if (workbook != null) workbook.Close();
      if (excelEngine != null) excelEngine.Dispose();
      return;
    }
    /*  ==================================================================================================================================  */

  } // ExcelFileProcessing
} // ValmeVan.Domain.Services
