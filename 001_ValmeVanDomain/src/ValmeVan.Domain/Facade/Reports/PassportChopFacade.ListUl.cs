/*
 * Fills the "Подробно" sheet of a template workbook with one row per organisation in orgs, then
 * saves the workbook to a temporary file and opens it. For each organisation it runs a series of
 * repository queries for addresses, documents, counts, heads, object types, kxo records and
 * checks, and writes the results into columns A through S of that row. Progress is reported
 * through logAction as a running percentage string. The repository fields are shared with the rest
 * of the partial class, and one of them has its Context reassigned here.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        public void PrintListUlExcel(mgo_uvd uvd, ObservableCollection<mgo_ul> orgs, mgo_shablons shablon, Action<string> logAction)
        {
            var excel = new ExcelEngine();
            // The template named by shablon.namefile is opened as the workbook, so its header rows
            // and formatting are kept and only cells are written.
            IWorkbook _wb = excel.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            IWorksheet sheet = _wb.Worksheets["Подробно"];
            sheet.Activate();
            // s is reused as the text buffer for several columns and is reset before each one, so
            // text never carries over between columns or organisations.
            string s = "";
            StringBuilder sb = new StringBuilder();
            double nzp = 0;
            double proc = 0;
            logAction.Invoke($"{nzp:F2}%");
            sheet.Range[$"B{2}"].Text = uvd.name_bellator;
            // Each organisation adds an equal share of 100. With 4 organisations the log reads
            // 0.00%, 25.00%, 50.00%, 75.00%, 100.00%. With no organisations the loop never runs,
            // so only 0.00% is logged.
            proc = 100.0 / orgs.Count();
            int n = 1;
            // Data starts at row 5 and n is the running number, so the third organisation lands in
            // row 7 with number 3.
            int str = 5;
            foreach (var org in orgs)
            {
                nzp += proc;
                logAction.Invoke($"{nzp:F2}%");
                var uvd1 = _uvdRepos.Entities.FirstOrDefault(s1 => s1.UidUvd == org.UidUvd);
                // Type 3 matches both this query and the next, so one address record of that type
                // can fill both column H and column I. The newest record by dateot wins.
                var address = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s1 => (s1.tip == 1 || s1.tip == 3) && s1.ParentUid == org.UidUl);
                var addr2 = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s1 => (s1.tip == 2 || s1.tip == 3) && s1.ParentUid == org.UidUl);
                var lic = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s1 => s1.tipdoc == 8 && s1.ParentUid == org.UidUl);
                var ukiz = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1).Count();
                var oh = _objRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1).Count();
                // This counts rows whose linked mgo_kxo belongs to the organisation, going through
                // the navigation property rather than a direct organisation key.
                var kxo = _orRepos.Entities.Where(k => k.mgo_kxo.UidUl == org.UidUl && k.sostor == 0 && k.code_gun > 23).Count();
                var rukov = _kliRepos.Entities.FirstOrDefault(s1 => s1.UidKli == org.NachUidKli);
                var ulprov = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s1 => s1.tipdoc == 23 && s1.ParentUid == org.UidUl);
                sheet.Range[$"A{str}"].Text = n.ToString();
                if (address != null && uvd1 != null)
                {
                    sheet.Range[$"B{str}"].Text = $"{address.obl}, {uvd1.name_ao}";
                }
                sheet.Range[$"C{str}"].Text = $"{org.namekrat}{Environment.NewLine}({ org.delo_num}, { org.ogrn}, { org.inn})";
                sheet.Range[$"D{str}"].Text = ukiz.ToString();
                sheet.Range[$"E{str}"].Text = oh.ToString();
                sheet.Range[$"F{str}"].Text = kxo.ToString();
                s = "";
                if (lic != null)
                {
                    var snds = lic.GetDocSNDS();
                    // A missing dateot becomes DateTime's default value and is printed as that
                    // date, not left blank.
                    s = $"{snds} ({lic.dateot.GetValueOrDefault().ToShortDateString()})";
                    if (lic.doc_status != 1)
                    {
                        // If no dictionary entry matches the status, FirstOrDefault yields null,
                        // which concatenates as empty text, so only " с " and the date remain.
                        s = s + $"\r\n" + _dicRepos.Entities.Where(r => (r.nomsl == 7008) && (int?)r.valsl == lic.doc_status).Select(r => r.rdesc).FirstOrDefault() + " с " + lic.dt_status.GetValueOrDefault().ToShortDateString();
                    }
                }
                sheet.Range[$"G{str}"].Text = s;
                if (address != null)
                {
                    sheet.Range[$"H{str}"].Text = $"{address.addr_full}{Environment.NewLine}{address.telefon}";
                }
                if (addr2 != null)
                {
                    sheet.Range[$"I{str}"].Text = $"{addr2.addr_full}{Environment.NewLine}{addr2.telefon}";
                }
                if (rukov != null)
                    sheet.Range[$"J{str}"].Text = rukov.GetFIO();
                s = "";

                // Active objects are grouped by type code in ascending code order, giving one
                // "name - count" line per type.
                var obj = _objRepos.Entities.Where(ob => ob.UidUl == org.UidUl && ob.pr_status == 1).
                    GroupBy(ob => ob.na_cd_tip_oh).OrderBy(g => g.Key).Select(g => new { ObjType = g.Key, CurentGroup = g });
                foreach (var ob in obj)
                {
                    var tip = _tipobjRepos.Entities.FirstOrDefault(s1 => s1.icode == ob.ObjType);
                    // If no type record matches, tip is null and the line starts with just " -
                    // count".
                    s += $"{tip?.namekrat} - {ob.CurentGroup.Count()}; {Environment.NewLine}";
                }
                sheet.Range[$"K{str}"].Text = s;
                s = "";
                // For each active kxo the text gets its name, the number of its newest active
                // type-19 document if there is one, then per-orname totals split into sostor 0 and
                // sostor above 0.
                foreach (var k in _kxoRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == 1))
                {
                    s += $"- {k.kxo_name};{Environment.NewLine}";
                    var doc = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s1 => s1.tipdoc == 19 && s1.ParentUid == k.UidKxo && s1.doc_status == 1);
                    if (doc != null)
                        s += doc.GetDocSNDS() + $";{Environment.NewLine}";

                    var ors = _orRepos.Entities.Where(or => or.UidKxo == k.UidKxo && or.sostor == 0).GroupBy(or => or.orname).OrderBy(g => g.Key).Select(g=>new { OrName = g.Key, CurentGroup = g });
                    s += "На учете:" + Environment.NewLine;
                    foreach (var or in ors)
                    {
                        // The sum of kolp is cast to int, so any fractional part is truncated.
                        s += $"{or.OrName} - {(int)or.CurentGroup.Sum(kol => kol.kolp)};{Environment.NewLine}";
                    }
                    var ors2 = _orRepos.Entities.Where(or => or.UidKxo == k.UidKxo && or.sostor > 0).GroupBy(or => or.orname).OrderBy(g => g.Key).Select(g => new { OrName = g.Key, CurentGroup = g });
                    s += "Снято с учета:" + Environment.NewLine;
                    foreach (var or in ors2)
                    {
                        s += $"{or.OrName} - {(int)or.CurentGroup.Sum(kol => kol.kolp)};{Environment.NewLine}";
                    }
                }
                sheet.Range[$"L{str}"].Text = s;
                s = "";
                foreach (var und in _uchRepos.Entities.Where(u => u.UidUl == org.UidUl && u.pr_status == 1))
                {
                    s += $"{und.rname};{Environment.NewLine}";
                }
                sheet.Range[$"M{str}"].Text = s;
                // The builder is shared across iterations and must be cleared, or column N would
                // accumulate every earlier organisation's text.
                sb.Clear();
                if (lic != null)
                {
                    if (lic.chodservice1 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 1)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice2 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 2)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice3 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 3)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice4 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 4)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice5 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 5)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice6 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 6)).Select(r => r.rdesc).FirstOrDefault());
                    sb.AppendLine();
                    if (lic.chodservice7 == true)
                        sb.Append(_dicRepos.Entities.Where(r => (r.arc == false) && (r.nomsl == 7050) && (r.valsl == 7)).Select(r => r.rdesc).FirstOrDefault());
                }
                sheet.Range[$"N{str}"].Text = sb.ToString();

                // Column O takes the date of the newest type-23 document whatever its result.
                // Column P is written only when that document has a linked po record and a
                // matching dictionary entry.
                if (ulprov != null)
                {
                    sheet.Range[$"O{str}"].Text = ulprov.datedoc.GetValueOrDefault().ToShortDateString();
                    var ulprovpo = _poRepos.Entities.FirstOrDefault(s1 => s1.uidoc == ulprov.uidoc);
                    if (ulprovpo != null)
                    {
                        var ulprovrezult = _dicRepos.Entities.FirstOrDefault(s1 => s1.nomsl == 7020 && (int?)s1.valsl == ulprovpo.po_target);
                        if (ulprovrezult != null)
                            sheet.Range[$"P{str}"].Text = ulprovrezult.rdesc;
                    }
                }
                sheet.Range[$"Q{str}"].Text = org.ogrn;
                sheet.Range[$"R{str}"].Text = org.inn;
                // This gives the document and po queries the same context, so the join below
                // combines queryables from a single source. The assignment stays in effect on
                // _docRepos for later iterations and for any use after this method.
                _docRepos.Context = _poRepos.Context;
                var doc1 = _docRepos.Entities.Where(s1 => s1.tipdoc == 23 && s1.ParentUid == org.UidUl);
                var po1 = _poRepos.Entities.Where(p => p.po_target == 1);
                // Only type-23 documents that have a po record with po_target 1 are kept. Column S
                // can therefore show an older date than column O, or none at all.
                var provDocs = doc1.Join(po1, doc => doc.uidoc, po => po.uidoc, (doc, po) => new { doc = doc }
                );
                var lastProv = provDocs.OrderByDescending(d1 => d1.doc.datedoc).FirstOrDefault();
                if (lastProv != null)
                    sheet.Range[$"S{str}"].Text = lastProv.doc.datedoc.GetValueOrDefault().ToShortDateString();
                n++;
                str++;
            }

            // The output path is derived from the template's file name, so the template itself is
            // not overwritten.
            var dest = TemplatesHelper.GetTmpFileName(shablon.namefile);
            _wb.SaveAs(dest);
            // The workbook is closed and the engine disposed before the file is started, so the
            // file is already written when it is opened.
            _wb.Close();
            excel.Dispose();
            // The saved path is handed to Process.Start to be opened.
            Process.Start(dest);
        }
    }
}
