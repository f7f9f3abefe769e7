/*
 * Builds an Excel staff list from a template and opens it. It loads the workbook named by the
 * template record, titles the sheet with the organisation's short name and today's date, then
 * writes one row per client from row 4 down. Each row holds the client's newest phone and address
 * records and the newest active document of several types. The workbook and sheet go into the
 * partial class's shared workbook and workSheet fields. The lookups use the shared _context and
 * _dicRepos, and the result is saved to a temporary file that is then opened.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;

#endregion

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        public void PrintKliKvartReport(List<mgo_kli> listKli, mgo_shablons shablon)
        {
            // The engine owns the workbook opened below, so it is disposed only after the workbook
            // has been saved and closed.
            var excelEngine = new ExcelEngine();
            var application = excelEngine.Excel;

            string path = PathHelper.GetTemplatePath(shablon.namefile);


            workbook = application.Workbooks.Add(path);

            //Get the first sheet.
            workSheet = workbook.Worksheets[@"Квартальный отчет"];
            workSheet.Activate();
            // The whole dictionary is loaded into memory once, so the category lookups inside the
            // loop run in memory rather than against the database.
            var slov = _dicRepos.Entities.ToList();
            // The list must not be empty, because FirstOrDefault would then return null and
            // reading UidUl would throw. The title uses the organisation of the first client only.
            Guid guid = listKli.FirstOrDefault().UidUl;
            var ul = _context.mgo_ul.FirstOrDefault(w => w.UidUl == guid);

            // iEmp is the 1-based number shown in column A, and iRow starts below the template's
            // header rows. Both advance together, so the third client lands on row 6.
            int iEmp = 1;
            int iRow = 4;
            workSheet.Range["A" + 1].Text = "Список сотрудников " + ul.namekrat + " по состоянию на " +
                                            DateTime.Today.ToLongDateString();
            foreach (var kli in listKli)
            {
                // The newest record by dateot is taken. If the client has none, the
                // null-conditional reads below write empty text.
                var address =
                    _context.mgo_address.OrderByDescending(d => d.dateot)
                        .FirstOrDefault(s => (s.ParentUid == kli.UidKli) && (s.tip == 8));

                var telefon =
                    _context.mgo_address.OrderByDescending(d => d.dateot)
                        .FirstOrDefault(s => (s.ParentUid == kli.UidKli) && (s.tip == 5));
                // Documents are sorted newest first, so each FirstOrDefault below picks the most
                // recent document with doc_status 1 for its type.
                var docs = _context.mgo_doc.Where(d => d.ParentUid == kli.UidKli).OrderByDescending(d => d.datedoc).ToList();
                workSheet.Range["A" + iRow].Text = iEmp.ToString();
                workSheet.Range["B" + iRow].Text = kli.Fio + ",\n" + telefon?.telefon; // ФИО + телефон 
                // A missing birthday becomes DateTime.MinValue through GetValueOrDefault, so a
                // date is still printed.
                workSheet.Range["C" + iRow].Text = kli.birthday.GetValueOrDefault().ToShortDateString() + "г.р.\n" +
                                                   address?.addr_full; //дата рождения 
                workSheet.Range["D" + iRow].Text = (telefon != null
                    ? telefon.dateot.ToShortDateString() + "г.\n" + telefon.addr_full
                    : ""); //телефон в карточке, с какой даты          

                //Паспорт РФ
                var passport = docs.FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1);
                workSheet.Range["E" + iRow].Text = passport?.GetPassportSNDVC();

                //СНИЛС
                var snils = docs.FirstOrDefault(d => d.tipdoc == 68 && d.doc_status == 1);
                workSheet.Range["F" + iRow].Text = snils?.GetDocSND();

                //полис ОМС                             
                var oms = docs.FirstOrDefault(d => d.tipdoc == 17 && d.doc_status == 1);
                workSheet.Range["G" + iRow].Text = oms?.GetDocSNDSVno();

                //Документы ДМС - льготный набор
                var dms = docs.FirstOrDefault(d => d.tipdoc == 40 && d.doc_status == 1);
                if (dms != null)
                {
                    var vidana = "";
                    if (dms.vidana != null)
                    {
                        // A null vidana leaves the text empty instead of failing on Replace.
                        vidana = dms.vidana.Replace("=", "");
                    }
                    workSheet.Range["H" + iRow].Text = dms.seria + " № " + dms.nomdocstr + " " + dms.datedoc.GetValueOrDefault().ToShortDateString() + " " + vidana;
                }
                // Свидетельство о рождении
                var svid = docs.FirstOrDefault(d => d.tipdoc == 55 && d.doc_status == 1);
                if (svid != null)
                {
                    // A category that isn't found gives null, which concatenates as empty text, so
                    // the cell then begins with ", ".
                    var katsem = slov.FirstOrDefault(d => ((d.nomsl == 7034) && (d.valsl == svid.kodkat)));
                    workSheet.Range["I" + iRow].Text = katsem?.rdesc + ", " + svid.seria + " № " + svid.nomdocstr + " " +
                                                       svid.datedoc.GetValueOrDefault().ToShortDateString() + " " +
                                                       svid.osn_vidana;
                }
                
                //2 справки форма 2 для школ
                var pp = docs.FirstOrDefault(d => ((d.tipdoc == 24 || d.tipdoc == 35) && (d.doc_status == 1)));
                mgo_doc form002 = null;
                // The second document must be dated exactly one calendar year before the newest
                // one. For example, if the newest is from 2023, one from 2022 is searched for.
                if (pp != null)               
                    form002 = docs.FirstOrDefault(d => (((d.tipdoc == 24) || (d.tipdoc == 35)) && (d.doc_status == 1) && d.datedoc.Value.Year == pp.datedoc.Value.Year - 1));
                
                

                // If neither document is found, the cell still receives the ";\n" separator.
                workSheet.Range["J" + iRow].Text = pp?.GetDocSNDV() + ";\n" + form002?.GetDocSNDV();

                // Documents of type 217 are split by MedForma: values 1 and 3 go to column K, and
                // value 2 goes to column L.
                var ped_obch =
                    docs.FirstOrDefault(d => d.tipdoc == 217 && d.doc_status == 1 && (d.MedForma == 1 || d.MedForma == 3));
                workSheet.Range["K" + iRow].Text = ped_obch?.GetDocSNDV();

                //ТФОМС
                var tfoms = docs.FirstOrDefault(d => d.tipdoc == 217 && d.doc_status == 1 && d.MedForma == 2);
                workSheet.Range["L" + iRow].Text = tfoms?.GetDocSNDV();

                //Серт ИН
                var inv = docs.FirstOrDefault(d => d.tipdoc == 58 && d.doc_status == 1);
                workSheet.Range["M" + iRow].Text = inv?.GetDocSNDV();

                //СНО
                var snos = docs.Where(d => d.tipdoc == 16 && d.doc_status == 1).ToList();
                string snotxt = "";
                // Every matching document is listed newest first, and each entry ends with ";\n",
                // so the text has a trailing separator.
                foreach (var sno in snos)
                {
                    snotxt += sno.GetDocSND();
                    snotxt += ";\n";
                }
                workSheet.Range["N" + iRow].Text = snotxt;

                iEmp++;
                iRow++;
            }
            //Saving the workbook to a file
            var fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fileName);

            workbook.Close();
            excelEngine.Dispose();
            // Process.Start opens the saved file with the application the system associates with
            // it.
            System.Diagnostics.Process.Start(fileName);


        }
    }
}
