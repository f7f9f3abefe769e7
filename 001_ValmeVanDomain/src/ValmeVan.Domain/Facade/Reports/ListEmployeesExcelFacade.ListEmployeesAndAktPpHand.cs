/*
 * Builds Excel reports from templates with Syncfusion XlsIO. One path writes one employee-list
 * workbook per active organization into a per-unit uploads folder, then opens that folder. The
 * other path writes one statistics workbook with a row per unit and an optional totals row, then
 * opens the saved file. Both paths share the workSheet field, so only one report should be built
 * at a time. The statistics path reads the eight counter fields right after calling helper methods
 * that fill them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        /// <summary>
        /// Set only by PrintStatisticsAktPpHand; CreateListEmployeesExcel keeps its workbook in a
        /// local variable.
        /// </summary>
        private IWorkbook workbook;
        /// <summary>
        /// Current target sheet, reassigned by each report method and used by InsertRow, so
        /// InsertRow only works after a report method has opened a sheet.
        /// </summary>
        private IWorksheet workSheet;

        private BellatorContext _context;
        private IOrganizationsRepository _orgRepos;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;
        private IMainDictionary _dicRepos;
        private IEmployeesRepository _kliRepos;
        private IDkDocumentsRepository _dkRepos;
        private IWeaponsRepository _orRepos;
        private IDgDocumentsRepository _dgRepos;
        private IMainDictionary _slovRepos;

        /// <summary>
        /// Per-unit totals for the first block of the statistics sheet (columns B, C, E, F);
        /// PrintStatisticsAktPpHand reads them after StatisticsAktPpHandUvd returns.
        /// </summary>
        private int kolProtSdano = 0;
        private int kolProtNoSdano = 0;
        private int kolActSdano = 0;
        private int kolActNoSdano = 0;

        /// <summary>
        /// Counterparts of the fields above for the second block (columns L, M, O, P), read after
        /// StatisticsAktPpHandUvdD returns.
        /// </summary>
        private int kolProtSdanoD = 0;
        private int kolProtNoSdanoD = 0;
        private int kolActSdanoD = 0;
        private int kolActNoSdanoD = 0;

        private List<mgo_slov> _slov;
        /// <summary>
        /// Loads the whole dictionary on first access and then reuses that list; later dictionary
        /// changes are not seen.
        /// </summary>
        public List<mgo_slov> Slov { get { return _slov ?? (_slov = _dicRepos.Entities.ToList()); } }
        /// <summary>
        /// Output folder for the employee lists; it stays empty until PrintListEmployeesExcel sets
        /// it.
        /// </summary>
        private string fdir = "";
        private string fname = "";
        /// <summary>
        /// Taken from ProgramContext once, when the facade is created, and used to name the output
        /// folder and files.
        /// </summary>
        private mgo_uvd uvd = ProgramContext.CurrentUvd;

        public ListEmployeesExcelFacade(BellatorContext context, IOrganizationsRepository orgRepos, IAddressesRepository addrRepos, IDocumentsRepository docRepos, IMainDictionary dicRepos,
            IEmployeesRepository kliRepos, IDkDocumentsRepository dkRepos, IWeaponsRepository orRepos, IDgDocumentsRepository dgRepos)
        {
            _context = context;
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _dicRepos = dicRepos;
            _kliRepos = kliRepos;
            _dkRepos = dkRepos;
            _orRepos = orRepos;
            _dgRepos = dgRepos;
        }

        /// <summary>
        /// Inserts one default-formatted row at rowNum on the current sheet, pushing later template
        /// rows down.
        /// </summary>
        public void InsertRow(int rowNum)
        {
            workSheet.InsertRow(rowNum, 1, ExcelInsertOptions.FormatDefault);
        }

        /// <summary>
        /// Builds the folder from the unit's region and name_ao and creates it if missing. It then
        /// writes one workbook per organization whose pr_status is 1 and skips the rest. The folder
        /// is opened at the end even when no file was written.
        /// </summary>
        public void PrintListEmployeesExcel(ObservableCollection<mgo_ul> ul, mgo_shablons shablon)
        {

            fdir = Path.Combine(PathHelper.GetUploadsUserDirectory(), (uvd.region + "_" + uvd.name_ao));
            if (!Directory.Exists(fdir)) Directory.CreateDirectory(fdir);
            foreach (var org in ul)
            {
                if (org.pr_status == (short?)1)
                {
                    CreateListEmployeesExcel(org, shablon);
                }
            }

            Process.Start(fdir);
        }

        /// <summary>
        /// fdir must already be set by PrintListEmployeesExcel; with its initial empty value,
        /// Path.Combine yields a file name relative to the current directory.
        /// </summary>
        public void CreateListEmployeesExcel(mgo_ul org, mgo_shablons shablon)
        {
            // Sorted by surname-like fields f, i, o, then limited to this organization and
            // pr_status 1 or 2; the query is deferred, so Count and foreach each run it against
            // the repository.
            var employees = _kliRepos.Entities.OrderBy(k => k.f)
                .ThenBy(k => k.i)
                .ThenBy(k => k.o)
                .Where(k => k.UidUl == org.UidUl && (k.pr_status == 1 || k.pr_status == 2));

            // With no matching employees, no workbook is created and no file is saved for this
            // organization.
            if (employees.Count() > 0)
            {
                var excelEngine = new ExcelEngine();
                var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
                workSheet = workbook.Worksheets["Сотрудники ЮЛ"];
                workSheet.Activate();
                try
                {
                    

                    // Header cells: C2 gets the short name and C4 the newest address of tip 1 or
                    // 3, if there is one.
                    workSheet.Range["C" + 2].Text = org.namekrat;
                    var orgAddr =
                        _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => ((s.tip == 1) || (s.tip == 3)) && s.ParentUid == org.UidUl);
                    if (orgAddr != null) { workSheet.Range["C" + 4].Text = orgAddr.addr_full; }
                    int i = 1;
                    // Data rows start at row 7 on the template sheet; i is the running number in
                    // column A.
                    int rowNum = 7;
                    foreach (mgo_kli employee in employees)
                    {
                        workSheet.Range["A" + rowNum].Text = i.ToString(); // номер по порядку.
                        // Each dictionary and address lookup is a separate repository query per
                        // employee, and a missing match leaves that cell as the template has it.
                        var dol = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7016 && (int)d.valsl == employee.dolg);
                        if (dol != null) { workSheet.Range["B" + rowNum].Text = dol.rdesc; } // Должность
                        workSheet.Range["C" + rowNum].Text = employee.Fio + (!string.IsNullOrEmpty(employee.inn) ? ", " + employee.inn : ""); // Фио
                        // GetValueOrDefault turns a null date into DateTime.MinValue, so a missing
                        // date is printed as that minimum date, not as a blank cell.
                        workSheet.Range["D" + rowNum].Text = employee.birthday.GetValueOrDefault().ToShortDateString(); //дата рождения
                        workSheet.Range["E" + rowNum].Text = employee.dateot.GetValueOrDefault().ToShortDateString(); // дата приема на работу
                        workSheet.Range["F" + rowNum].Text = employee.datepp.GetValueOrDefault().ToShortDateString(); // дата регистрации в лрр
                        var kategory = "";
                        var dolkat = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7034 && (int)d.valsl == employee.kodkat);
                        if (dolkat != null) { kategory = dolkat.rdesc; }
                        workSheet.Range["G" + rowNum].Text = kategory;
                        var pribitieEmpLoy = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == employee.UidKli && s.tip == 8);
                        if (pribitieEmpLoy != null) { workSheet.Range["H" + rowNum].Text = pribitieEmpLoy.addr_full; } // Адрес регистрации 
                        var proghevanieEmpLoy = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == employee.UidKli && s.tip == 5);
                        if (proghevanieEmpLoy != null) { workSheet.Range["I" + rowNum].Text = proghevanieEmpLoy.addr_full; } //Адрес проживания
                        // Columns J to O each take only the newest document by datedoc that has
                        // the given tipdoc and doc_status 1, so older or inactive documents of the
                        // same type are ignored.
                        var document = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && (d.tipdoc == 11) && (d.doc_status == 1));
                        if (document != null) { workSheet.Range["J" + rowNum].Text = document.seria + " " + document.nomdocstr + " " + document.datedoc.GetValueOrDefault().ToShortDateString() + " " + document.vidana + " " + document.vidana_code; } //паспортные данные
                        var document2 = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && ((d.tipdoc == 17) || (d.tipdoc == 15)) && (d.doc_status == 1));
                        if (document2 != null) { workSheet.Range["K" + rowNum].Text = document2.seria + " № " + document2.nomdocstr + " " + document2.datedoc.GetValueOrDefault().ToShortDateString() + " " + document2.datedo.GetValueOrDefault().ToShortDateString() + " " + document2.vidana; } // разрешение
                        var document3 = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && (d.tipdoc == 14) && (d.doc_status == 1));
                        if (document3 != null) { workSheet.Range["L" + rowNum].Text = document3.seria + " № " + document3.nomdocstr + " " + document3.datedoc.GetValueOrDefault().ToShortDateString(); } // разрешение на оружие
                        var document4 = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && (d.tipdoc == 55) && (d.doc_status == 1));
                        if (document4 != null) { workSheet.Range["M" + rowNum].Text = document4.seria + " № " + document4.nomdocstr + " " + document4.datedoc.GetValueOrDefault().ToShortDateString() + " " + document4.osn_vidana; } //   аттестация
                        var document5 = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && (d.tipdoc == 40) && (d.doc_status == 1));
                        // Any '=' in vidana is removed before it is written; a null vidana gives
                        // an empty tail.
                        if (document5 != null) { string sos = ""; if (document5.vidana != null) { sos = (document5.vidana).Replace("=", ""); } workSheet.Range["N" + rowNum].Text = document5.seria + " № " + document5.nomdocstr + " " + document5.datedoc.GetValueOrDefault().ToShortDateString() + " " + sos; }// страх по риску смерти
                        var document6 = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == employee.UidKli && (d.tipdoc == 217) && (d.doc_status == 1));
                        if (document6 != null) { workSheet.Range["O" + rowNum].Text = document6.seria + " № " + document6.nomdocstr + " " + document6.datedoc.GetValueOrDefault().ToShortDateString() + " " + document6.vidana; } //центральное оружейное хранилище
                        string weapons = "";
                        // Unlike the columns before it, column P lists every active tipdoc 16
                        // document, in the order the repository returns them.
                        var document7 = _docRepos.Entities.Where(d => d.tipdoc == 16 && d.doc_status == 1 && d.ParentUid == employee.UidKli);
                        if (document7 != null)
                        {
                            foreach (mgo_doc doc in document7)
                            {
                                // Example: two documents give "N1 d1 e1, s1 n1 name1; N2 d2 e2; "
                                // when only the first has a linked weapon, so the text always ends
                                // with "; ".
                                weapons = weapons + doc.nomdocstr + " " + doc.datedoc.GetValueOrDefault().ToShortDateString() + " " + doc.datedo.GetValueOrDefault().ToShortDateString();

                                // The weapon is found in two steps: a _dgRepos record with the
                                // same uidoc gives UidKxoor, which selects the row in _orRepos.
                                var keyor = _dgRepos.Entities.FirstOrDefault(dg => dg.uidoc == doc.uidoc);

                                if (keyor != null)
                                {
                                    var orname = _orRepos.Entities.FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
                                    if (orname != null) weapons = weapons + ", " + orname.orseria + " " + orname.ornomer + " " + orname.orname;
                                }
                                weapons += "; ";
                            }
                        }
                        workSheet.Range["P" + rowNum].Text = weapons; //сведенио о договоре по обороту оружия
                        i++;
                        rowNum++;

                    }
                }
                finally
                {
                    // Runs even if filling rows throws, so a partial workbook is still saved and
                    // closed before the exception continues. The name joins region, name_ao, the
                    // short name after DeleteSpecSymbol, and UidUl; UidUl keeps two organizations
                    // with the same short name from overwriting one file.
                    fname = Path.Combine(fdir, uvd.region + "_" + uvd.name_ao + "_" + SpecSymbolAction.DeleteSpecSymbol(org.namekrat) + "_" + org.UidUl + ".xlsx");
                    workbook.SaveAs(fname);
                    workbook.Close();
                    excelEngine.Dispose();
                }
            }
        }

        /// <summary>
        /// logAction receives progress text for each unit and a final done message. Every counting
        /// helper gets the same period, set in the code and not taken from a parameter.
        /// </summary>
        public void PrintStatisticsAktPpHand(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");

            DateTime dateTime = new DateTime(2019, 1, 1);
            DateTime dateTime2 = new DateTime(2019, 12, 31);

            var excelEngine = new ExcelEngine();
            var application = excelEngine.Excel;
            
            workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            workSheet = workbook.Worksheets["МСК Акты ПП"];
            workSheet.Activate();
            // Gives the employee repository the same context object as the organization
            // repository, so queries through both run in one context.
            _kliRepos.Context = _orgRepos.Context;

            // Unit rows start at row 5. Each unit after the first inserts a new row at its
            // position, so the template rows below the data move down instead of being
            // overwritten.
            int rowNum = 5;
            var uidsUvds = uvds.Select(s => s.UidUvd).ToList();
            foreach (var uvd in uvds)
            {
                logAction(uvd.name_ao + " - 10%");
                if (rowNum > 5) InsertRow(rowNum);
                workSheet.Range["A" + rowNum].Text = uvd.name_ao;
                workSheet.Range["K" + rowNum].Text = uvd.name_ao;
               
                // Both helpers return their count directly. The two StatisticsAktPpHand calls
                // return nothing, so the counter fields read below must hold this unit's values
                // once they finish.
                var koll = KolNeyavka(uvd, dateTime, dateTime2);
                var kollD = KolNeyavkaD(uvd, dateTime, dateTime2);
                logAction(uvd.name_ao + " - 50%");
                StatisticsAktPpHandUvdD(uvd, dateTime, dateTime2);
                logAction(uvd.name_ao + " - 90%");
                StatisticsAktPpHandUvd(uvd, dateTime, dateTime2);
                workSheet.Range["B" + rowNum].Number = kolProtSdano;
                workSheet.Range["C" + rowNum].Number = kolProtNoSdano;
                var haSogl = kolProtSdano + kolProtNoSdano;
                workSheet.Range["D" + rowNum].Number = haSogl;
                logAction(uvd.name_ao + " - 40%");
                workSheet.Range["E" + rowNum].Number = kolActSdano;
                workSheet.Range["F" + rowNum].Number = kolActNoSdano;
                var whgetSogl = kolActSdano + kolActNoSdano;
                workSheet.Range["G" + rowNum].Number = whgetSogl;
                workSheet.Range["H" + rowNum].Number = koll;
                workSheet.Range["I" + rowNum].Number = haSogl + whgetSogl + koll;
                
                // The right-hand block K to S repeats the same layout using the D-suffixed
                // counters and kollD.
                workSheet.Range["L" + rowNum].Number = kolProtSdanoD; 
                workSheet.Range["M" + rowNum].Number = kolProtNoSdanoD;
                var haSoglD = kolProtSdanoD + kolProtNoSdanoD;
                workSheet.Range["N" + rowNum].Number = haSoglD;
                workSheet.Range["O" + rowNum].Number = kolActSdanoD;
                workSheet.Range["P" + rowNum].Number = kolActNoSdanoD;
                var whgetSoglD = kolActSdanoD + kolActNoSdanoD;
                workSheet.Range["Q" + rowNum].Number = whgetSoglD;
                workSheet.Range["R" + rowNum].Number = kollD;
                workSheet.Range["S" + rowNum].Number = haSoglD + whgetSoglD + kollD;
                rowNum++;
            }

            // A totals row is added only for two or more units. With three units the data fill
            // rows 5 to 7 and the totals go in row 8; R[-3]C:R[-1]C then sums rows 5 to 7 in the
            // same column.
            if (uvds.Count > 1)
            {
                var inters = Convert.ToString(uvds.Count);
                workSheet.Range["A" + rowNum].Value = "ИТОГО";
                workSheet.Range["B" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["C" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["D" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["E" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["F" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["G" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["H" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["I" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";

                workSheet.Range["K" + rowNum].Value = "ИТОГО";
                workSheet.Range["L" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["M" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["N" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["O" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["P" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["Q" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["R" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
                workSheet.Range["S" + rowNum].FormulaR1C1 = "=SUM(R[-" + inters + "]C:R[-1]C)";
            }
           

            logAction("Выполнено");

            // The file goes to a temporary name made from the template name and is opened once
            // saving and disposal are finished.
            var fname = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fname);
            workbook.Close();
            excelEngine.Dispose();

            Process.Start(fname);
        }
    }
}
