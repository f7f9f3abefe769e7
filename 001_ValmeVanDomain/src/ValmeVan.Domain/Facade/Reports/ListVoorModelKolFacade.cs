/*
 * Builds an Excel report of weapons for one uvd, grouped by the orname field and split into
 * sections by organization type, starting from a named template file. PrintListVoorModelKol first
 * collects the ids of the uvd's active organizations, one list per section, by their tiporg codes.
 * It then runs the same grouped weapon query once per list and writes rows to a single worksheet,
 * with one shared row counter carried from section to section. Gun-code and dictionary lookups
 * fill the last two columns. The workbook is saved under a temporary name and then opened.
 */
#pragma warning disable CS1591
#pragma warning disable CS1573
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System.Diagnostics;
using System.Linq;
using Syncfusion.XlsIO;


namespace ValmeVan.Domain.Facade.Reports
{
    /// <summary>
    /// Report builder that is constructed with its repositories and then asked for one report per
    /// call to PrintListVoorModelKol.
    /// </summary>
    public class ListVoorModelKolFacade
    {
        private readonly BellatorContext _context;

        /// <summary>
        /// Repositories read by the report: organizations are filtered by uvd and type, weapons are
        /// grouped, and gun codes and the dictionary give the text for columns D and E.
        /// </summary>
        private IOrganizationsRepository _orgRepos;
        private IUvdRepository _uvdRepos;
        private IWeaponsRepository _orRepos;
        private IGunCodesRepository _gunRepos;
        private IMainDictionary _dicRepos;
        private IWeaponRoomsRepository _kxoRepos;

        /// <summary>
        /// These fields are separate from the local workbook in PrintListVoorModelKol, which
        /// declares its own variable of the same name; only InsertRow reads workSheet.
        /// </summary>
        private IWorkbook workbook;
        private IWorksheet workSheet;

        /// <summary>
        /// Stores each injected dependency as given, with no null checks.
        /// </summary>
        public ListVoorModelKolFacade(
               BellatorContext context,
               IOrganizationsRepository orgRepos,
               IUvdRepository uvdRepos,
               IWeaponsRepository orRepos,
               IGunCodesRepository gunRepos,
               IMainDictionary dicRepos,
               IWeaponRoomsRepository kxoRepos
        )
        {
            _context = context;
            _orgRepos = orgRepos;
            _uvdRepos = uvdRepos;
            _orRepos = orRepos;
            _gunRepos = gunRepos;
            _dicRepos = dicRepos;
            _kxoRepos = kxoRepos;
        }

        /// <summary>
        /// Inserts one row at rowNum in the workSheet field, using default formatting, so that
        /// later rows shift down by one.
        /// </summary>
        public void InsertRow(int rowNum)
        {
            workSheet.InsertRow(rowNum, 1, ExcelInsertOptions.FormatDefault);
        }

        /// <summary>
        /// Runs synchronously and reports progress through logAction as percentage strings from
        /// "0%" to "90%". No "100%" is sent; the method simply returns after the file has been
        /// opened.
        /// </summary>
        public void PrintListVoorModelKol(mgo_uvd uvd, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");
            // The ExcelEngine is disposed near the end, but only on the normal path; an exception
            // raised between here and there leaves it undisposed.
            var application = new ExcelEngine();
            // The template is found from shablon.namefile and must contain a worksheet with the
            // name used just below.
            var workbook = application.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));

            {
                //Устанавливаем текущий лист
                IWorksheet sheet = workbook.Worksheets["Оружие по моделям"];
                // Every write below goes through the sheet reference, so activating it only
                // affects which tab is shown when the saved file is opened.
                sheet.Activate();

                // Lists every tiporg code that has a section of its own further down, so the
                // catch-all "drugie" list can exclude all of them at once.
                short?[] tipul = new short?[] { 107, 120, 124, 125, 114, 115, 104, 119, 117, 118, 129, 105, 110, 106 };

                // Active organizations (pr_status == 1) of this uvd of any type. The first section
                // is built from them, so it counts weapons of all types together before the
                // per-type sections.
                var ul = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1).Select(k => k.UidUl).ToList();
                var chop = _orgRepos.Entities.Where(c => c.UidUvd == uvd.UidUvd && c.pr_status == 1 && c.tiporg == 107).Select(c => c.UidUl).ToList();
                // Several tiporg codes are merged into the single "ouz" section. Every code here
                // also appears in tipul, so these organizations are not counted again under
                // "drugie".
                short?[] tipouz = new short?[] { 120, 124, 125, 114, 115, 104, 119, 117, 118 };
                var ouz = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && tipouz.Contains(k.tiporg)).Select(k => k.UidUl).ToList();
                var nou = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && k.tiporg == 129).Select(k => k.UidUl).ToList();
                var sport = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && k.tiporg == 105).Select(k => k.UidUl).ToList();
                var strelk = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && k.tiporg == 110).Select(k => k.UidUl).ToList();
                var museum = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && k.tiporg == 106).Select(k => k.UidUl).ToList();
                // Takes every active organization whose tiporg is not in tipul, so the sections
                // only cover the types that are listed.
                var drugie = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && !tipul.Contains(k.tiporg)).Select(k => k.UidUl).ToList();


                // Puts the uvd name in cell B2, above the data rows, which begin at row 5.
                sheet.Range["B" + 2].Text = uvd.name_bellator;

                logAction("10%");

                // Weapons with sostor == 0 whose mgo_kxo belongs to one of the ul organizations,
                // grouped by orname and sorted by it. Every later section repeats this query with
                // a different id list.
                var chopGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && ul.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };


                // j numbers the rows within a section and starts again at 1 for each section; i is
                // the sheet row and keeps growing across all sections.
                int j = 1;
                int i = 5;
                foreach (var or in chopGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    // Column C holds the total of kolp across all weapon records that share this
                    // orname.
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();
                    // Only the first record of the group supplies code_gun, so columns D and E
                    // describe that record even if others in the group carry a different code.
                    int? cg = or.CurentGroup != null ? or.CurentGroup.FirstOrDefault().code_gun : 0;
                    // Each group costs up to three more lookups: the gun code, then the two
                    // dictionary entries.
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();
                    // The dictionary entry with nomsl 7030 is matched on kindgun_code and the one
                    // with nomsl 7029 on type_gun_code. When the gun code is not found, both stay
                    // null.
                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;
                    // A missing dictionary entry leaves the cell empty rather than failing.
                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";

                    j++;
                    i++;
                }

                logAction("20%");

                // Two increments leave a blank row before the heading. For example, with three
                // groups above, data fills rows 5–7, i becomes 8, and the heading goes to row 10.
                i++;
                i++;
                sheet.Range["B" + i].Text = "ЧАСТНЫЕ ОХРАННЫЕ ОРГАНИЗАЦИИ";

                // Same query as the first section, limited to the organizations in chop.
                var pohrGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && chop.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                // Two more increments put the section's first data row two rows below its heading;
                // continuing the example above, that is row 12.
                i++;
                i++;
                foreach (var or in pohrGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    // Unlike the first section, this one reads the first record without a
                    // null-conditional fallback. Every group produced by GroupBy has at least one
                    // item, so FirstOrDefault returns a record here.
                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;

                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";

                    j++;
                    i++;
                }

                logAction("40%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "С ОСОБЫМИ УСТАВНЫМИ ЗАДАЧАМИ";
                // Section for the organizations in ouz; the heading is written at row i before i
                // moves on by two.
                var ouzGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && ouz.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                // The counter restarts, while i carries on from the heading row, keeping this
                // section's rows below the one before it.
                j = 1;
                i++;
                i++;
                foreach (var or in ouzGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;

                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";
                    j++;
                    i++;
                }

                logAction("50%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "НОУ";
                // Section for the organizations whose tiporg is 129, built with the same query and
                // row pattern as the others.
                var nouGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && nou.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                i++;
                i++;
                foreach (var or in nouGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;

                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";

                    j++;
                    i++;
                }

                logAction("60%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "СПОРТИВНЫЕ ОРГАНИЗАЦИИ";

                // Section for tiporg 105. If the list is empty, the heading is still written and
                // no data rows follow.
                var sportGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && sport.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                i++;
                i++;
                foreach (var or in sportGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;

                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";
                    j++;
                    i++;
                }
                logAction("70%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "СТРЕЛКОВЫЕ ОБЪЕКТЫ";
                // Section for tiporg 110. Each weapon's section is decided only by its
                // organization's type, through mgo_kxo.UidUl.
                var strelkGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && strelk.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                i++;
                i++;
                foreach (var or in strelkGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;
                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";
                    j++;
                    i++;
                }

                logAction("80%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "МУЗЕИ";

                // Section for tiporg 106.
                var museumGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && museum.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                i++;
                i++;
                foreach (var or in museumGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;
                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";
                    j++;
                    i++;
                }

                logAction("90%");

                i++;
                i++;
                sheet.Range["B" + i].Text = "ДРУГИЕ";
                // Final section, covering the organizations kept by the "not in tipul" filter.
                var drugieGrouped =
                    from item in _orRepos.Entities
                    where item.sostor == 0 && drugie.Contains(item.mgo_kxo.UidUl)
                    group item by item.orname
                        into grp
                        orderby grp.Key
                        select new
                        {
                            OrName = grp.Key,
                            CurentGroup = grp
                        };

                j = 1;
                i++;
                i++;
                // After the last section, i points one row past the final data row; nothing else
                // is written to the sheet.
                foreach (var or in drugieGrouped)
                {
                    sheet.Range["A" + i].Text = j.ToString();
                    sheet.Range["B" + i].Text = or.OrName;
                    sheet.Range["C" + i].Text = or.CurentGroup.Sum(k => k.kolp).ToString();

                    int? cg = or.CurentGroup.FirstOrDefault().code_gun;
                    var codegun = _gunRepos.Entities.Where(c => c.code_gun == cg).FirstOrDefault();

                    var m = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7030 && c.valsl == codegun.kindgun_code).FirstOrDefault() : null;
                    var n = codegun != null ? _dicRepos.Entities.Where(c => c.nomsl == 7029 && c.valsl == codegun.type_gun_code).FirstOrDefault() : null;
                    sheet.Range["D" + i].Text = m != null ? m.rdescf : "";
                    sheet.Range["E" + i].Text = n != null ? n.rdescf : "";
                    j++;
                    i++;
                }
            }

            // The output goes to a temporary path derived from the template file name, so the
            // template itself is never overwritten.
            var targetPath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(targetPath);
            // The workbook must be saved before Close, and the engine is disposed only afterwards,
            // because the workbook belongs to it.
            workbook.Close();
            application.Dispose();
            // Hands the saved file's path to Process.Start once it is closed and no longer held by
            // the engine.
            Process.Start(targetPath);
        }
    }
}
