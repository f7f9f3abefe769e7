/*
 * Builds an Excel report from a template that lists, for each given municipal unit, the people of
 * active type-107 organisations whose record falls in the 2018 period, then saves it to a
 * temporary file and opens it. Two counting methods use the same client-to-organisation join with
 * a datepp window. The report writes into the shared workbook and workSheet fields, reads the
 * shared Slov lookup, and makes the client repository use the organisation repository's context
 * before querying.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;
using System.Diagnostics;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        /// <summary>
        /// Количество неявившихся по муниципалитету за период
        /// </summary>
        public int KolNeyavka(mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            // Joins clients to organisations on UidUl and counts distinct (f, i, o, birthday)
            // tuples, so one person with several matching records counts once; both date bounds
            // are inclusive.
            return _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new
                {
                    k,
                    o
                })
                .Where(h => h.o.UidUvd == uvd.UidUvd && 
                    h.o.pr_status == 1 && h.o.tiporg == 107 &&
                    (h.k.pr_status == 1 || h.k.pr_status == 2) &&
                    h.k.datepp.Value >= dt1 &&
                    h.k.datepp.Value <= dt2)
                .Select(h => new { h.k.f, h.k.i, h.k.o, h.k.birthday }).Distinct().Count();
        }

        /// <summary>
        /// Количество неявившихся по муниципалитету за период
        /// </summary>
        public int KolNeyavkaD(mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            // Same filter as KolNeyavka, but counts every matching row, so a person with three
            // records counts three times.
            return _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new
                {
                    k,
                    o
                })
                .Where(h => h.o.UidUvd == uvd.UidUvd && h.o.pr_status == 1 && h.o.tiporg == 107 &&
                    (h.k.pr_status == 1 || h.k.pr_status == 2) &&
                    h.k.datepp.Value >= dt1 &&
                    h.k.datepp.Value <= dt2)
                .Select(h => h.k.UidKli).Count();
        }

        public void PrintStatisticsAktPpHandFio1(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");
            
            // The 2018 calendar year filters date_rsla and is also the reference year for column
            // J.
            DateTime datebegin = new DateTime(2018, 1, 1),
                     dateend = new DateTime(2018, 12, 31);

            int tipdoc = 35;

            // Создаем excel движок
            var excelEngine = new ExcelEngine();
            // Создаем рабочую книгу
            var excel = excelEngine.Excel;
            // workbook and workSheet are class fields, not locals, so they stay set after this
            // method returns.
            workbook = excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            // Делаем активной страницу
            workSheet = workbook.Worksheets["МСК Акты ПП ФИО"];
            workSheet.Activate();


            // Both repositories must share one context before the nested queries below run.
            _kliRepos.Context = _orgRepos.Context;

            // Output starts at row 5 and dg never resets, so the units' rows follow one another
            // with no gaps.
            int dg = 5;
            foreach (var uvd in uvds)
            {
                logAction(uvd.name_ao + " - 50%");
                foreach (var ul in _orgRepos.Entities.Where(w => w.UidUvd == uvd.UidUvd && w.tiporg == 107 && w.pr_status == 1).ToList())
                {
                    // ToList loads each organisation's clients before any cells are written.
                    foreach (var kli in _kliRepos.Entities.Where(w => w.UidUl == ul.UidUl && w.pr_status != 8 && 
                                                                         w.date_rsla.Value >= datebegin && w.date_rsla.Value <= dateend && 
                                                                         w.TipDocPp == tipdoc &&
                                                                         w.komissname.Contains("москве")).ToList())
                    {
                        workSheet.Range["A" + dg].Text = uvd.name_ao;
                        workSheet.Range["B" + dg].Text = ul.namekrat;
                        workSheet.Range["C" + dg].Text = kli.f;
                        workSheet.Range["D" + dg].Text = kli.i;
                        workSheet.Range["E" + dg].Text = kli.o;
                        workSheet.Range["F" + dg].Text = kli.birthday.GetValueOrDefault().ToShortDateString();
                        // Takes the newest active type-11 document by datedoc; with none, column G
                        // stays empty.
                        mgo_doc doc = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1);
                        if (doc != null)
                        {
                            workSheet.Range["G" + dg].Text = doc.seria + " " + doc.nomdocstr + " " + doc.datedoc.GetValueOrDefault().ToShortDateString();
                        }
                        string metprosrok = "";
                        // Looks up the text for kodkat in list 7034 of Slov, falling back to an
                        // empty string.
                        mgo_slov met = Slov.FirstOrDefault(d => d.nomsl == 7034 && d.valsl == kli.kodkat);
                        if (met != null)
                        {
                            metprosrok = met.rdesc;
                        }
                        workSheet.Range["H" + dg].Text = metprosrok;
                        workSheet.Range["I" + dg].Text = kli.date_rsla.GetValueOrDefault().ToShortDateString();
                        // Example: datepp in 2019 with vidpp 2 gives "Сдано"; datepp in 2018, or
                        // null (year 1 via GetValueOrDefault), gives "Не сдано".
                        workSheet.Range["J" + dg].Text = (kli.datepp.GetValueOrDefault().Year > datebegin.Year && kli.vidpp == 2) ? "Сдано" : "Не сдано";
                        workSheet.Range["K" + dg].Text = kli.komissname;
                        dg++;
                    }
                }
            }

            logAction("Выполнено");
            // The workbook is saved and closed and the engine disposed before the file is opened
            // with the system's default handler.
            string tempFileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(tempFileName);
            workbook.Close();
            excelEngine.Dispose();
            Process.Start(tempFileName);
        }
    }
}
