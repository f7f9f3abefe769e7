/*
 * Builds an Excel report of duplicate OGRNs from a template. Records with pr_status 1 are grouped
 * by OGRN, and only groups with more than one record are kept. Each record becomes a row showing
 * its unit, type, status, case number, latest licence document, head and latest address. The same
 * row-filling runs twice: first on the sheet for all organizations, then on a sheet limited to
 * tiporg 107. Progress goes to the caller's callback as a percentage string, and the finished
 * workbook is saved to a temporary file and opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {

        /// <summary>
        /// shablon gives the template file name, which is used both to open the workbook and to
        /// name the output. logAction receives progress text such as "12.50%".
        /// </summary>
        public void PrintUlDuobleOgrnExcel(mgo_shablons shablon, Action<string> logAction)
        {
            string docstr = "";

            ExcelEngine engine = new ExcelEngine();
            IWorkbook workbook = engine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            // Both worksheets are found by name, so the template must contain sheets with exactly
            // these names.
            IWorksheet worksheet = workbook.Worksheets["Дубль ОГРН Все"];
            worksheet.Activate();

            double procent = 0;
            double dProc = 0;

            logAction.Invoke(procent.ToString("F2") + "%");

            // The whole dictionary table is loaded once, so the per-row code lookups below run in
            // memory and not against the repository.
            List<mgo_slov> Dict = _dicRepos.Entities.ToList();
            // The query is deferred, so Count() below runs it once and the foreach runs it again.
            // Groups come out in ascending OGRN order.
            var query = from u in _orgRepos.Entities.Where(w => w.pr_status == 1)
                        group u by u.ogrn into g
                        select new { Ogrn = g.Key, uls = g } into o
                        where o.uls.Count() > 1
                        orderby o.Ogrn
                        select o;
            
            // Each group adds an equal share of progress. With 8 groups each step adds 12.5, so
            // the second group reports "25.00%".
            dProc = (double)100 / query.Count();

            // Rows start at 5, leaving the rows above for the template's header.
            int l = 5;
            foreach (var l_spr in query)
            {
                procent += dProc;
                logAction.Invoke(procent.ToString("F2") + "%");
                foreach (mgo_ul linkObject in l_spr.uls)
                {
                    // These lookups run against the repositories once per record, so each row
                    // issues several queries.
                    mgo_uvd uvd = _uvdRepos.Entities.FirstOrDefault(s => s.UidUvd == linkObject.UidUvd);
                    // Takes the type 2 or 3 address with the latest dateot for this organization.
                    // If there is none, the result is null and column J stays empty.
                    mgo_address mgoAddrKoll = _addrRepos.Entities.OrderByDescending(d => d.dateot)
                                              .FirstOrDefault(s => ((s.tip == 2) || (s.tip == 3)) &&
                                                  s.ParentUid == linkObject.UidUl);
                    // Picks the type 8 document with the latest datedoc. Its text goes to column
                    // H, which stays empty when no such document exists.
                    mgo_doc mgoDocLic = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                                              .FirstOrDefault(s => (s.tipdoc == 8) &&
                                                  s.ParentUid == linkObject.UidUl);
                    // Dictionaries are told apart by nomsl: 7027 maps tiporg to its description,
                    // 7035 maps pr_status, and 7008 below maps document status.
                    mgo_slov vid_upr_l = Dict.FirstOrDefault(s => s.nomsl == 7027 && s.valsl == linkObject.tiporg);
                    mgo_kli fio_upr = _kliRepos.Entities.FirstOrDefault(s => s.UidKli == linkObject.NachUidKli);

                    mgo_slov sost_check_l = Dict.FirstOrDefault(s => s.nomsl == 7035 && s.valsl == linkObject.pr_status);

                    worksheet.Range["A" + l].Text = linkObject.ogrn;
                    worksheet.Range["B" + l].Text = linkObject.inn;
                    worksheet.Range["C" + l].Text = linkObject.namekrat;
                    worksheet.Range["D" + l].Text = uvd?.name_ao;
                    worksheet.Range["E" + l].Text = vid_upr_l.rdesc;
                    // Column F holds the status description, followed by datedo in parentheses
                    // when it is set.
                    docstr = "";
                    docstr = sost_check_l.rdesc;
                    if (linkObject.datedo != null)
                        docstr += " (" + linkObject.datedo.GetValueOrDefault().ToShortDateString() + ")";
                    worksheet.Range["F" + l].Text = docstr;
                    worksheet.Range["G" + l].Text = linkObject.delo_num;
                    docstr = "";
                    if (mgoDocLic != null)
                    {
                        docstr = mgoDocLic.GetDocSNDS();
                        // When a document's status is not 1, a second line is added with the
                        // status description and dt_status. A missing dt_status prints as the date
                        // of DateTime.MinValue.
                        if (mgoDocLic.doc_status != 1)
                        {
                            var sost_chekl = Dict.Where(r => r.nomsl == 7008 && r.valsl == mgoDocLic.doc_status).Select(s => s.rdesc).FirstOrDefault();
                            docstr += "\r\n" + sost_chekl + " с " + mgoDocLic.dt_status.GetValueOrDefault().ToShortDateString();
                        }
                        worksheet.Range["H" + l].Text = docstr;
                    }
                    if (fio_upr != null)
                        worksheet.Range["I" + l].Text = fio_upr.GetFIO();
                    if (mgoAddrKoll != null)
                        worksheet.Range["J" + l].Text = mgoAddrKoll.addr_full + "; " + mgoAddrKoll.telefon;
                    l++;
                }
                // The two extra increments leave two blank rows after each group. For example, a
                // group of 2 starting at row 5 fills rows 5 and 6, leaves rows 7 and 8 empty, and
                // the next group starts at 9.
                l++;
                l++;
            }

            // The second sheet uses the same column layout. procent is not reset here, so its
            // steps continue from the value reached on the first sheet.
            worksheet = workbook.Worksheets["Дубль ОГРН ЧОО"];
            worksheet.Activate();

            // Same grouping as above with an extra tiporg 107 filter, so only duplicates among
            // those records are listed.
            query = from u in _orgRepos.Entities.Where(w => w.pr_status == 1 && w.tiporg == 107)
                    group u by u.ogrn into g
                    select new { Ogrn = g.Key, uls = g } into o
                    where o.uls.Count() > 1
                    orderby o.Ogrn
                    select o;

            dProc = (double)100 / query.Count();

            // Row numbering restarts at 5 for the new sheet.
            l = 5;
            foreach (var l_spr in query)
            {
                procent += dProc;
                logAction.Invoke(procent.ToString("F2") + "%");
                foreach (mgo_ul linkObject in l_spr.uls)
                {
                    mgo_uvd uvd = _uvdRepos.Entities.FirstOrDefault(s => s.UidUvd == linkObject.UidUvd);
                    mgo_address mgoAddrKoll = _addrRepos.Entities.OrderByDescending(d => d.dateot)
                                              .FirstOrDefault(s => ((s.tip == 2) || (s.tip == 3)) &&
                                                  s.ParentUid == linkObject.UidUl);
                    mgo_doc mgoDocLic = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                                              .FirstOrDefault(s => (s.tipdoc == 8) &&
                                                  s.ParentUid == linkObject.UidUl);
                    mgo_slov vid_upr_l = Dict.FirstOrDefault(s => s.nomsl == 7027 && s.valsl == linkObject.tiporg);
                    mgo_kli fio_upr = _kliRepos.Entities.FirstOrDefault(s => s.UidKli == linkObject.NachUidKli);

                    mgo_slov sost_check_l = Dict.FirstOrDefault(s => s.nomsl == 7035 && s.valsl == linkObject.pr_status);

                    worksheet.Range["A" + l].Text = linkObject.ogrn;
                    worksheet.Range["B" + l].Text = linkObject.inn;
                    worksheet.Range["C" + l].Text = linkObject.namekrat;
                    worksheet.Range["D" + l].Text = uvd?.name_ao;
                    worksheet.Range["E" + l].Text = vid_upr_l.rdesc;
                    docstr = "";
                    docstr = sost_check_l.rdesc;
                    if (linkObject.datedo != null)
                        docstr += " (" + linkObject.datedo.GetValueOrDefault().ToShortDateString() + ")";
                    worksheet.Range["F" + l].Text = docstr;
                    worksheet.Range["G" + l].Text = linkObject.delo_num;
                    docstr = "";
                    if (mgoDocLic != null)
                    {
                        docstr = mgoDocLic.GetDocSNDS();
                        if (mgoDocLic.doc_status != 1)
                        {
                            var sost_chekl = Dict.Where(r => r.nomsl == 7008 && r.valsl == mgoDocLic.doc_status).Select(s => s.rdesc).FirstOrDefault();
                            docstr += "\r\n" + sost_chekl + " с " + mgoDocLic.dt_status.GetValueOrDefault().ToShortDateString();
                        }
                        worksheet.Range["H" + l].Text = docstr;
                    }
                    if (fio_upr != null)
                        worksheet.Range["I" + l].Text = fio_upr.GetFIO();
                    if (mgoAddrKoll != null)
                        worksheet.Range["J" + l].Text = mgoAddrKoll.addr_full + "; " + mgoAddrKoll.telefon;
                    l++;
                }
                l++;
                l++;
            }

            // The output path comes from TemplatesHelper, based on the template's file name.
            string fName = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fName);

            workbook.Close();
            engine.Dispose();
            // The process is started on the saved path only after the workbook is closed and the
            // engine disposed.
            System.Diagnostics.Process.Start(fName);
        }
    }
}
