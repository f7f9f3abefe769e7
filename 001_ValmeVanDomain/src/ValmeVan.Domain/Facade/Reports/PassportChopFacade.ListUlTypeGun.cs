/*
 * Builds an Excel report from a template workbook with one row per given organization, starting at
 * row 5. Each row holds the organization's area, addresses, head, tax identifiers, active employee
 * count, and counts of weapons in the InOk state split by gun type. For each organization the
 * method runs several repository queries. Progress is passed to logAction as a percentage string.
 * After the loop the workbook is saved to a temporary file, closed, and the file is then started.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        /// <summary>
        /// The template named by shablon.namefile must contain a worksheet called "Оружие по
        /// типам". Rows are written in the order of orgs.
        /// </summary>
        public void PrintListUlExcelTypeGun(mgo_uvd uvd, List<mgo_ul> orgs, mgo_shablons shablon, Action<String> logAction)
        {
            ExcelEngine _excelEngine = new ExcelEngine();
            IWorkbook _workbook = _excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            IWorksheet _worksheet = _workbook.Worksheets["Оружие по типам"];
            _worksheet.Activate();

            Double perc = 0;
            Double perc_for = 0;

            logAction.Invoke(perc.ToString("F2") + "%");
            _worksheet.Range["B" + 2].Text = uvd.name_bellator;                                        //ЛРР

            // Each organization adds an equal share of progress. For example, with 4 organizations
            // perc_for is 25, so the log shows 25.00%, 50.00%, 75.00% and 100.00%. With an empty
            // list the loop never runs, so the infinite share is never used.
            perc_for = (100d / orgs.Count());
            Int32 num = 1;
            // Data rows start at 5, below the template's header area. Cell B2 is filled separately
            // above.
            int rowposit = 5;
            foreach (var org in orgs)
            {
                perc += perc_for;
                logAction.Invoke(perc.ToString("F2") + "%");
                var uvdent = _uvdRepos.Entities.FirstOrDefault(s => s.UidUvd == org.UidUvd);
                // Both address lookups take the entry with the latest dateot. An address of kind
                // Both can fill column D and column E at the same time.
                var addrUr = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == (Byte)KindsAddr.Legal || s.tip == (Byte)KindsAddr.Both) && s.ParentUid == org.UidUl);
                var addrFact = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == (Byte)KindsAddr.Actual || s.tip == (Byte)KindsAddr.Both) && s.ParentUid == org.UidUl);
                var employesNum = _kliRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == (Byte)PrStatus.Active).Count();
                var director = _kliRepos.Entities.FirstOrDefault(s => s.UidKli == org.NachUidKli);

                _worksheet.Range["A" + rowposit].Text = num.ToString();                                 //№
                if (uvdent != null) _worksheet.Range["B" + rowposit].Text = uvdent.name_ao;             //АО
                _worksheet.Range["C" + rowposit].Text = org.namekrat;                                   //Организация
                if (addrUr != null) _worksheet.Range["D" + rowposit].Text = addrUr.addr_full + Environment.NewLine + addrUr.telefon;                              //Юридический адрес
                if (addrFact != null) _worksheet.Range["E" + rowposit].Text = addrFact.addr_full + Environment.NewLine + addrFact.telefon;                         //Фактический адрес
                if (director != null) _worksheet.Range["F" + rowposit].Text = director.GetFIO();                                //Руководитель
                _worksheet.Range["G" + rowposit].Text = org.inn;                                        //ИНН
                _worksheet.Range["H" + rowposit].Text = org.ogrn;                                       //ОГРН
                _worksheet.Range["I" + rowposit].Number = employesNum;                                   //Кол-во работников

                // The active kxo ids are materialized into a list so the weapon query can filter
                // on them with Contains.
                var listUidKxo = _kxoRepos.Entities.Where(k => k.UidUl == org.UidUl && k.pr_status == (Byte)PrStatus.Active).Select(k => k.UidKxo).ToList();
                // The gun-code repository is given the weapon repository's context, so the join
                // below combines two queries from one context.
                _guncRepos.Context = _orRepos.Context;
                // This is a left join of the selected weapons to gun codes, so gc is null when no
                // code row matches. A code_gun that matches several code rows yields one pair per
                // match, so that weapon is counted more than once.
                var opook = _orRepos.Entities.Where(or => listUidKxo.Contains(or.UidKxo) && or.sostor == (Byte)SostorOr.InOk && or.code_gun > 23).GroupJoin(_guncRepos.Entities, or => or.code_gun, guncode => guncode.code_gun,
                    (or, guncodes) => new { or = or, guncodes = guncodes }).SelectMany(h => h.guncodes.DefaultIfEmpty(), (or, gc) => new { or = or.or, gc = gc });
                // opook is deferred, so each Count below runs the whole join again. Column J
                // counts every pair, including those with no gun code or with a type outside K–R,
                // so K through R can sum to less than J.
                _worksheet.Range["J" + rowposit].Number = opook.Count();                                       //Кол-во оружия
                _worksheet.Range["K" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.GazoShockGun).Count();      //Кол-во оружия газовое
                _worksheet.Range["L" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.Obstrel).Count();
                _worksheet.Range["M" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.PneumoPistolPnevmooruzhe).Count();//Кол-во оружия пневматическое пистолет
                _worksheet.Range["N" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.RifleGun).Count();
                _worksheet.Range["O" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.ShockHandGun).Count();
                _worksheet.Range["P" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.ShockHandGunMissile).Count();
                _worksheet.Range["Q" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.PneumoRifleGunPnevmooruzhe).Count();//Кол-во оружия пневматическое винтовка
                _worksheet.Range["R" + rowposit].Number = opook.Where(w => w.gc.type_gun_code == (Byte)TypeGunCode.ShockGunSampleExperienced).Count();
                // num and rowposit advance together, so the row number in column A always equals
                // rowposit minus 4.
                num++;
                rowposit++;
            }

            String pathToBook = TemplatesHelper.GetTmpFileName(shablon.namefile);
            // The workbook is saved, closed and the engine disposed before Process.Start, so the
            // file is fully written before it is opened.
            _workbook.SaveAs(pathToBook);
            _workbook.Close();
            _excelEngine.Dispose();
            System.Diagnostics.Process.Start(pathToBook);
        }
    }
}
