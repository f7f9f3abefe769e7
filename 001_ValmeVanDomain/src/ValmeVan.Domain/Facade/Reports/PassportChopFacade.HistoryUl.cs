/*
 * Builds an Excel history report for one legal entity from a template workbook, saves it to a
 * temporary file and opens that file. Only the first item of the passed collection is used. Its
 * ogrn selects every repository row with the same ogrn, and each of those rows becomes one sheet
 * row, starting at row 5. For each row the method pulls related addresses, documents, counts,
 * dictionary texts and grouped objects from the other repositories and writes them into columns A
 * through P. Progress goes to logAction as a percentage string before each row is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        public void PrintHistoryUlExcel(mgo_uvd uvd, ObservableCollection<mgo_ul> org, mgo_shablons shablon, Action<String> logAction)
        {
            ExcelEngine excelEngine = new ExcelEngine();
            // Adding a workbook from the template path starts from the template's layout, and the
            // template must contain a sheet named "История ЮЛ".
            Syncfusion.XlsIO.IWorkbook workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            Syncfusion.XlsIO.IWorksheet sheet = workbook.Worksheets["История ЮЛ"];
            sheet.Activate();
            String str = "";
            StringBuilder stringBuilder = new StringBuilder();
            Double preogress = 0;
            Double Maxprogress = 0;
            // The initial 0.00% is reported even when the method returns early below.
            logAction.Invoke(preogress.ToString("F2") + "%");
            // Only the first element matters; later elements of the collection are ignored.
            var ul_cnt = org.FirstOrDefault();
            if (ul_cnt != null)
            {
                // Header cell B2 gets the short name followed by the ogrn in parentheses.
                sheet.Range["B" + 2].Text = ul_cnt.namekrat + "(ОГРН: " + ul_cnt.ogrn + ")";
            }
            else
            {
                // With an empty collection, nothing is saved or opened; the workbook is closed and
                // the engine is disposed before returning.
                workbook.Close();
                excelEngine.Dispose();
                return;
            }
            // Data rows begin at row 5, and index advances once per entity row.
            var index = 5;
            // Each row adds an equal share of 100. With 4 matching rows the log shows 25.00%,
            // 50.00%, 75.00% and 100.00%, each reported before that row is written. With no
            // matches the division gives infinity, but the loop body never runs.
            Maxprogress = 100d / _orgRepos.Entities.Where(u => u.ogrn == ul_cnt.ogrn).Count();
            foreach (var ul in _orgRepos.Entities.Where(u => u.ogrn == ul_cnt.ogrn))
            {
                preogress = preogress + Maxprogress;
                logAction.Invoke(preogress.ToString("F2") + "%");
                var uvd_cnt = _uvdRepos.Entities.FirstOrDefault(s => s.UidUvd == ul.UidUvd);
                // This takes the newest address by dateot among types 2 and 3 for this entity, and
                // it feeds columns B and H.
                var addr_reg = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 2 || s.tip == 3) && s.ParentUid == ul.UidUl);
                // This takes the newest tipdoc 8 document by datedoc, and it feeds columns G and
                // M.
                var lic = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
                var kliList = _kliRepos.Entities.Where(k => k.UidUl == ul.UidUl && k.pr_status == 1).Count();
                var objList = _objRepos.Entities.Where(k => k.UidUl == ul.UidUl && k.pr_status == 1).Count();
                // These rows are counted through their linked kxo's UidUl, keeping only sostor 0
                // and code_gun above 23.
                var orList = _orRepos.Entities.Where(k => k.mgo_kxo.UidUl == ul.UidUl && k.sostor == 0 && k.code_gun > 23).Count();
                var kliStat = _kliRepos.Entities.FirstOrDefault(s => s.UidKli == ul.NachUidKli);
                var ulprov = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 23 && s.ParentUid == ul.UidUl);
                // Column A holds the dictionary 7035 text for pr_status; when datedo is set, its
                // short date is appended in parentheses.
                str = _dicRepos.Entities.FirstOrDefault(s => s.nomsl == 7035 && s.valsl == ul.pr_status).rdesc;
                if (ul.datedo != null)
                {
                    str = str + "(" + ul.datedo.GetValueOrDefault().ToShortDateString() + ")";
                }
                sheet.Range["A" + index].Text = str;

                // Column B is written only when both the uvd row and the address are found;
                // otherwise the cell keeps the template's content.
                if (uvd_cnt != null && addr_reg != null)
                {
                    sheet.Range["B" + index].Text = addr_reg.obl + ", " + uvd_cnt.name_ao;
                }
                sheet.Range["C" + index].Text = ul.namekrat + System.Environment.NewLine + "(" + ul.delo_num + ", " + ul.ogrn + ", " + ul.inn + ")";
                sheet.Range["D" + index].Text = kliList.ToString();
                sheet.Range["E" + index].Text = objList.ToString();
                sheet.Range["F" + index].Text = orList.ToString();
                // str is reset before each column so that text from the previous column does not
                // carry over.
                str = "";
                if (lic != null)
                {
                    str = lic.GetDocSNDS() + " (" + lic.dateot.GetValueOrDefault().ToShortDateString() + ")";
                    // For any status other than 1, a second line adds the dictionary 7008 text and
                    // the status date.
                    if (lic.doc_status != 01)
                    {
                        str = str + "\r\n" + _dicRepos.Entities.Where(r => r.nomsl == 7008 && r.valsl == lic.doc_status).Select(r => r.rdesc).FirstOrDefault() + " с " + lic.dt_status.GetValueOrDefault().ToShortDateString();
                    }
                }
                sheet.Range["G" + index].Text = str;
                if (addr_reg != null)
                {
                    sheet.Range["H" + index].Text = addr_reg.addr_full + ";" + System.Environment.NewLine + addr_reg.telefon;
                }
                if (kliStat != null)
                {
                    sheet.Range["I" + index].Text = kliStat.GetFIO();
                }

                str = "";
                // Column J groups active objects by na_cd_tip_oh in key order, one "name - count;"
                // line per group. When no tipobj row matches, ?. yields null and the line starts
                // with " - ".
                var GroupObj = _objRepos.Entities.Where(ob => ob.UidUl == ul.UidUl && ob.pr_status == 1).GroupBy(ob => ob.na_cd_tip_oh).OrderBy(g => g.Key).Select(g => new { ObjType = g.Key, CurentGroup = g });
                foreach (var obj in GroupObj)
                {
                    var sloj_mgo = _tipobjRepos.Entities.FirstOrDefault(s => s.icode == obj.ObjType);
                    str = str + sloj_mgo?.namekrat + " - " + obj.CurentGroup.Count() + "; " + System.Environment.NewLine;
                }
                sheet.Range["J" + index].Text = str;
                str = "";
                // Column K lists each active kxo by name, then its newest active tipdoc 19
                // document if there is one, then one line per orname with kolp summed over rows
                // with sostor 0.
                foreach (var k in _kxoRepos.Entities.Where(k => k.UidUl == ul.UidUl && k.pr_status == 1))
                {
                    str = str + k.kxo_name + ";" + System.Environment.NewLine;
                    var kxo_lic = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 19 && s.doc_status == 1 && s.ParentUid == k.UidKxo);
                    if (kxo_lic != null)
                    {
                        str = str + kxo_lic.GetDocSNDS() + ";" + System.Environment.NewLine;
                    }
                    var kxo_or = _orRepos.Entities.Where(or => or.mgo_kxo.UidKxo == k.UidKxo && or.sostor == 0);
                    var doc = kxo_or.GroupBy(or => or.orname).OrderBy(g => g.Key).Select(g => new { OrName = g.Key, CurentGroup = g });
                    foreach (var or in doc)
                    {
                        str = str + or.OrName + " - " + or.CurentGroup.Sum(kol => kol.kolp) + ";" + System.Environment.NewLine;
                    }
                }
                sheet.Range["K" + index].Text = str;
                str = "";
                foreach (var uch in _uchRepos.Entities.Where(u => u.UidUl == ul.UidUl && u.pr_status == 1))
                {
                    str = str + uch.rname + ";" + System.Environment.NewLine;
                }
                sheet.Range["L" + index].Text = str;
                // The builder is shared across rows, so it is cleared first.
                stringBuilder.Clear();
                
                // Column M has seven fixed slots: a line break follows each of the first six
                // whether or not its flag is set, so a line's position shows which service it is.
                // If only chodservice3 is true, the cell holds two empty lines, the text, then
                // four more breaks. Without lic the cell is an empty string.
                if (lic != null)
                {
                    if (lic.chodservice1 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 1).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice2 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 2).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice3 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 3).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice4 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 4).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice5 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 5).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice6 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 6).Select(r => r.rdesc).FirstOrDefault());
                    }
                    stringBuilder.AppendLine();
                    if (lic.chodservice7 == true)
                    {
                        stringBuilder.Append(_dicRepos.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 7).Select(r => r.rdesc).FirstOrDefault());
                    }
                }
                sheet.Range["M" + index].Text = stringBuilder.ToString();
                // Column N shows the date of the newest tipdoc 23 document. Column O shows the
                // dictionary 7020 text for its po_target, but only when a po row with the same
                // uidoc exists.
                if (ulprov != null)
                {
                    sheet.Range["N" + index].Text = ulprov.datedoc.GetValueOrDefault().ToShortDateString();
                    var ulprovpo = _poRepos.Entities.FirstOrDefault(s => s.uidoc == ulprov.uidoc);
                    if (ulprovpo != null)
                    {
                        var mgo_slov = _dicRepos.Entities.FirstOrDefault(s => s.nomsl == 7020 && (int?)s.valsl == ulprovpo.po_target);
                        if (mgo_slov != null) sheet.Range["O" + index].Text = mgo_slov.rdesc;
                    }
                }
                
                // This points the document repository at the po repository's context, so both
                // queries in the join below come from one context.
                _docRepos.Context = _poRepos.Context;
                var dc_vips = _docRepos.Entities.Where(s => s.tipdoc == 23 && s.ParentUid == ul.UidUl);
                var po_vips = _poRepos.Entities.Where(p => p.po_target == 1);
                // For column P, only this entity's tipdoc 23 documents that join by uidoc to a po
                // row with po_target 1 are considered, and the newest by datedoc supplies the
                // date.
                var ul_date = dc_vips.Join(po_vips, doc => doc.uidoc, po => po.uidoc, (doc, po) => new { doc }).OrderByDescending(d => d.doc.datedoc).FirstOrDefault();
                if(ul_date != null)
                {
                    sheet.Range["P" + index].Text = ul_date.doc.datedoc.GetValueOrDefault().ToShortDateString();
                }
                index++;
            }
            // The output name is derived from the template name. The workbook is saved, closed and
            // the engine disposed before Process.Start opens the saved file.
            String filePath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(filePath);
            workbook.Close();
            excelEngine.Dispose();
            System.Diagnostics.Process.Start(filePath);
        }
    }
}
