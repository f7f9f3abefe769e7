/*
 * Builds two Excel reports from templates with Syncfusion XlsIO, saves each to a temporary file
 * and passes that file to Process.Start. PrintSecuredObjectsTipCount first stores the ids of the
 * selected organizations in _chop. It then writes, row by row, counts of active secured objects
 * whose type code starts with a given prefix. KolTipStarts and KolTip read _chop, so they depend
 * on PrintSecuredObjectsTipCount having set it on the same instance.
 * PrintStatisticsPpComissRegionMonth loads documents from the current and previous year joined
 * with client records, writes monthly and per-region counts, and reports progress through a
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
	public class SecuredObjectsTipCountFacade
	{
		/// <summary>
		/// Read only by PrintStatisticsPpComissRegionMonth; the type-count report goes through the
		/// two repositories.
		/// </summary>
		private BellatorContext _context;
		private IOrganizationsRepository _orgRepos;
		private ISecuredObjectsRepository _objRepos;
		/// <summary>
		/// Organization UidUl values, assigned only in PrintSecuredObjectsTipCount and filtered on
		/// by every count that follows.
		/// </summary>
		private List<Guid> _chop;

		public SecuredObjectsTipCountFacade(BellatorContext context, IOrganizationsRepository orgRepos, ISecuredObjectsRepository objRepos)
		{
			_context = context;
			_objRepos = objRepos;
			_orgRepos = orgRepos;
		}

		/// <summary>
		/// Every cell address in this method is fixed, so the rows of the template named by
		/// shablon.namefile must match this layout.
		/// </summary>
		public void PrintSecuredObjectsTipCount(mgo_uvd uvd, mgo_shablons shablon)
		{
			// Открываем шаблон
			var excelEngine = new ExcelEngine();
			var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
			// Looked up by sheet name, so the template must contain a sheet with exactly this
			// name.
			var sheet = workbook.Worksheets["Объекты по типам"];
			sheet.Activate();
			// Organizations of this uvd with pr_status 1 and tiporg 107. ToList runs the query
			// once, and each later count passes the resulting id list to Contains.
			_chop = _orgRepos.Entities.Where(k => k.UidUvd == uvd.UidUvd && k.pr_status == 1 && k.tiporg == 107).Select(k => k.UidUl).ToList();
			sheet.Range["A" + 2].Text = uvd.name_bellator;
			sheet.Range["A" + 4].Text = DateTime.Now.ToShortDateString();
			// Counts active objects of those organizations. The Select does not change the count,
			// because no Distinct follows it.
			var countAllObj = _objRepos.Entities.Where(k => _chop.Contains(k.UidUl) && k.pr_status == 1).Select(k => k.UidOhrobj).Count();
			// B6 is left blank when the count is zero, whereas the per-type rows below write "0".
			sheet.Range["B" + 6].Text = countAllObj > 0 ? countAllObj.ToString() : "";

			// Matching is by prefix, so a parent row includes its children. For example, an object
			// coded "Z001.Z001.Z011.Z002" is counted in rows 8, 19 and 21. Each call runs its own
			// database query.
			sheet.Range["B" + 8].Text = KolTipStarts("Z001.Z001");
			sheet.Range["B" + 9].Text = KolTipStarts("Z001.Z001.Z001");
			sheet.Range["B" + 10].Text = KolTipStarts("Z001.Z001.Z002");
			sheet.Range["B" + 11].Text = KolTipStarts("Z001.Z001.Z003");
			sheet.Range["B" + 12].Text = KolTipStarts("Z001.Z001.Z004");
			sheet.Range["B" + 13].Text = KolTipStarts("Z001.Z001.Z005");
			sheet.Range["B" + 14].Text = KolTipStarts("Z001.Z001.Z006");
			sheet.Range["B" + 15].Text = KolTipStarts("Z001.Z001.Z007");
			sheet.Range["B" + 16].Text = KolTipStarts("Z001.Z001.Z008");
			sheet.Range["B" + 17].Text = KolTipStarts("Z001.Z001.Z009");
			sheet.Range["B" + 18].Text = KolTipStarts("Z001.Z001.Z010");
			sheet.Range["B" + 19].Text = KolTipStarts("Z001.Z001.Z011");
			sheet.Range["B" + 20].Text = KolTipStarts("Z001.Z001.Z011.Z001");
			sheet.Range["B" + 21].Text = KolTipStarts("Z001.Z001.Z011.Z002");
			sheet.Range["B" + 22].Text = KolTipStarts("Z001.Z001.Z011.Z003");
			sheet.Range["B" + 23].Text = KolTipStarts("Z001.Z001.Z012");
			sheet.Range["B" + 24].Text = KolTipStarts("Z001.Z001.Z013");
			sheet.Range["B" + 25].Text = KolTipStarts("Z001.Z001.Z014");
			sheet.Range["B" + 26].Text = KolTipStarts("Z001.Z001.Z015");
			sheet.Range["B" + 27].Text = KolTipStarts("Z001.Z001.Z016");
			sheet.Range["B" + 28].Text = KolTipStarts("Z001.Z001.Z016.Z001");
			sheet.Range["B" + 29].Text = KolTipStarts("Z001.Z001.Z016.Z002");
			sheet.Range["B" + 30].Text = KolTipStarts("Z001.Z001.Z016.Z003");
			sheet.Range["B" + 31].Text = KolTipStarts("Z001.Z001.Z017");
			sheet.Range["B" + 32].Text = KolTipStarts("Z001.Z001.Z018");
			sheet.Range["B" + 33].Text = KolTipStarts("Z001.Z001.Z019");
			sheet.Range["B" + 34].Text = KolTipStarts("Z001.Z001.Z020");
			sheet.Range["B" + 35].Text = KolTipStarts("Z001.Z001.Z021");
			sheet.Range["B" + 36].Text = KolTipStarts("Z001.Z001.Z021.Z001");
			sheet.Range["B" + 37].Text = KolTipStarts("Z001.Z001.Z021.Z002");
			sheet.Range["B" + 38].Text = KolTipStarts("Z001.Z001.Z022");
			sheet.Range["B" + 39].Text = KolTipStarts("Z001.Z001.Z023");
			sheet.Range["B" + 40].Text = KolTipStarts("Z001.Z001.Z024");

			// Row 41, and the row after each later group, is not written, so whatever the template
			// has there stays as it is.
			sheet.Range["B" + 42].Text = KolTipStarts("Z001.Z002");
			sheet.Range["B" + 43].Text = KolTipStarts("Z001.Z002.Z001");
			sheet.Range["B" + 44].Text = KolTipStarts("Z001.Z002.Z002");
			sheet.Range["B" + 45].Text = KolTipStarts("Z001.Z002.Z003");
			sheet.Range["B" + 46].Text = KolTipStarts("Z001.Z002.Z004");
			sheet.Range["B" + 47].Text = KolTipStarts("Z001.Z002.Z005");
			sheet.Range["B" + 48].Text = KolTipStarts("Z001.Z002.Z006");
			sheet.Range["B" + 49].Text = KolTipStarts("Z001.Z002.Z007");
			sheet.Range["B" + 50].Text = KolTipStarts("Z001.Z002.Z008");
			sheet.Range["B" + 51].Text = KolTipStarts("Z001.Z002.Z009");
			sheet.Range["B" + 52].Text = KolTipStarts("Z001.Z002.Z010");

			sheet.Range["B" + 54].Text = KolTipStarts("Z001.Z003");
			sheet.Range["B" + 55].Text = KolTipStarts("Z001.Z003.Z001");
			sheet.Range["B" + 56].Text = KolTipStarts("Z001.Z003.Z002");
			sheet.Range["B" + 57].Text = KolTipStarts("Z001.Z003.Z003");
			sheet.Range["B" + 58].Text = KolTipStarts("Z001.Z003.Z004");
			sheet.Range["B" + 59].Text = KolTipStarts("Z001.Z003.Z005");
			sheet.Range["B" + 60].Text = KolTipStarts("Z001.Z003.Z006");
			sheet.Range["B" + 61].Text = KolTipStarts("Z001.Z003.Z007");
			sheet.Range["B" + 62].Text = KolTipStarts("Z001.Z003.Z008");
			sheet.Range["B" + 63].Text = KolTipStarts("Z001.Z003.Z009");
			sheet.Range["B" + 64].Text = KolTipStarts("Z001.Z003.Z010");

			sheet.Range["B" + 66].Text = KolTipStarts("Z001.Z004");
			sheet.Range["B" + 67].Text = KolTipStarts("Z001.Z004.Z001");
			sheet.Range["B" + 68].Text = KolTipStarts("Z001.Z004.Z002");
			sheet.Range["B" + 69].Text = KolTipStarts("Z001.Z004.Z003");
			sheet.Range["B" + 70].Text = KolTipStarts("Z001.Z004.Z004");
			sheet.Range["B" + 71].Text = KolTipStarts("Z001.Z004.Z005");
			sheet.Range["B" + 72].Text = KolTipStarts("Z001.Z004.Z006");
			sheet.Range["B" + 73].Text = KolTipStarts("Z001.Z004.Z007");
			sheet.Range["B" + 74].Text = KolTipStarts("Z001.Z004.Z008");
			sheet.Range["B" + 75].Text = KolTipStarts("Z001.Z004.Z009");
			sheet.Range["B" + 76].Text = KolTipStarts("Z001.Z004.Z010");
			sheet.Range["B" + 77].Text = KolTipStarts("Z001.Z004.Z011");
			sheet.Range["B" + 78].Text = KolTipStarts("Z001.Z004.Z012");

			sheet.Range["B" + 80].Text = KolTipStarts("Z001.Z005");
			sheet.Range["B" + 81].Text = KolTipStarts("Z001.Z005.Z001");
			sheet.Range["B" + 82].Text = KolTipStarts("Z001.Z005.Z002");
			sheet.Range["B" + 83].Text = KolTipStarts("Z001.Z005.Z003");
			sheet.Range["B" + 84].Text = KolTipStarts("Z001.Z005.Z004");
			sheet.Range["B" + 85].Text = KolTipStarts("Z001.Z005.Z005");
			sheet.Range["B" + 86].Text = KolTipStarts("Z001.Z005.Z006");

			sheet.Range["B" + 88].Text = KolTipStarts("Z001.Z006");

			sheet.Range["B" + 90].Text = KolTipStarts("Z001.Z007");

			sheet.Range["B" + 92].Text = KolTipStarts("Z001.Z008");
			sheet.Range["B" + 93].Text = KolTipStarts("Z001.Z008.Z001");
			sheet.Range["B" + 94].Text = KolTipStarts("Z001.Z008.Z002");
			sheet.Range["B" + 95].Text = KolTipStarts("Z001.Z008.Z003");
			sheet.Range["B" + 96].Text = KolTipStarts("Z001.Z008.Z004");
			sheet.Range["B" + 97].Text = KolTipStarts("Z001.Z008.Z005");
			sheet.Range["B" + 98].Text = KolTipStarts("Z001.Z008.Z006");
			sheet.Range["B" + 99].Text = KolTipStarts("Z001.Z008.Z007");
			sheet.Range["B" + 100].Text = KolTipStarts("Z001.Z008.Z008");
			sheet.Range["B" + 101].Text = KolTipStarts("Z001.Z008.Z009");
			sheet.Range["B" + 102].Text = KolTipStarts("Z001.Z008.Z010");
			sheet.Range["B" + 103].Text = KolTipStarts("Z001.Z008.Z011");
			sheet.Range["B" + 104].Text = KolTipStarts("Z001.Z008.Z012");
			sheet.Range["B" + 105].Text = KolTipStarts("Z001.Z008.Z013");

			sheet.Range["B" + 107].Text = KolTipStarts("Z001.Z009");

			sheet.Range["B" + 109].Text = KolTipStarts("Z001.Z010");
			sheet.Range["B" + 110].Text = KolTipStarts("Z001.Z010.Z001");
			sheet.Range["B" + 111].Text = KolTipStarts("Z001.Z010.Z002");
			sheet.Range["B" + 112].Text = KolTipStarts("Z001.Z010.Z003");
			sheet.Range["B" + 113].Text = KolTipStarts("Z001.Z010.Z004");
			sheet.Range["B" + 114].Text = KolTipStarts("Z001.Z010.Z005");
			sheet.Range["B" + 115].Text = KolTipStarts("Z001.Z010.Z006");
			sheet.Range["B" + 116].Text = KolTipStarts("Z001.Z010.Z007");
			sheet.Range["B" + 117].Text = KolTipStarts("Z001.Z010.Z007.Z001");
			sheet.Range["B" + 118].Text = KolTipStarts("Z001.Z010.Z007.Z002");
			sheet.Range["B" + 119].Text = KolTipStarts("Z001.Z010.Z008");
			sheet.Range["B" + 120].Text = KolTipStarts("Z001.Z010.Z009");
			sheet.Range["B" + 121].Text = KolTipStarts("Z001.Z010.Z010");
			sheet.Range["B" + 122].Text = KolTipStarts("Z001.Z010.Z011");
			sheet.Range["B" + 123].Text = KolTipStarts("Z001.Z010.Z012");
			sheet.Range["B" + 124].Text = KolTipStarts("Z001.Z010.Z013");

			sheet.Range["B" + 126].Text = KolTipStarts("Z001.Z011");
			sheet.Range["B" + 127].Text = KolTipStarts("Z001.Z011.Z001");
			sheet.Range["B" + 128].Text = KolTipStarts("Z001.Z011.Z002");
			sheet.Range["B" + 129].Text = KolTipStarts("Z001.Z011.Z003");
			sheet.Range["B" + 130].Text = KolTipStarts("Z001.Z011.Z004");
			sheet.Range["B" + 131].Text = KolTipStarts("Z001.Z011.Z005");
			sheet.Range["B" + 132].Text = KolTipStarts("Z001.Z011.Z006");
			sheet.Range["B" + 133].Text = KolTipStarts("Z001.Z011.Z007");
			sheet.Range["B" + 134].Text = KolTipStarts("Z001.Z011.Z008");
			sheet.Range["B" + 135].Text = KolTipStarts("Z001.Z011.Z009");
			sheet.Range["B" + 136].Text = KolTipStarts("Z001.Z011.Z010");
			sheet.Range["B" + 137].Text = KolTipStarts("Z001.Z011.Z011");
			sheet.Range["B" + 138].Text = KolTipStarts("Z001.Z011.Z012");
			sheet.Range["B" + 139].Text = KolTipStarts("Z001.Z011.Z013");
			sheet.Range["B" + 140].Text = KolTipStarts("Z001.Z011.Z014");

			sheet.Range["B" + 142].Text = KolTipStarts("Z001.Z012");
			sheet.Range["B" + 143].Text = KolTipStarts("Z001.Z012.Z001");
			sheet.Range["B" + 144].Text = KolTipStarts("Z001.Z012.Z002");
			sheet.Range["B" + 145].Text = KolTipStarts("Z001.Z012.Z003");
			sheet.Range["B" + 146].Text = KolTipStarts("Z001.Z012.Z004");

			sheet.Range["B" + 148].Text = KolTipStarts("Z001.Z013");
			sheet.Range["B" + 149].Text = KolTipStarts("Z001.Z013.Z001");
			sheet.Range["B" + 150].Text = KolTipStarts("Z001.Z013.Z002");
			sheet.Range["B" + 151].Text = KolTipStarts("Z001.Z013.Z003");

			sheet.Range["B" + 153].Text = KolTipStarts("Z001.Z014");
			sheet.Range["B" + 154].Text = KolTipStarts("Z001.Z014.Z001");
			sheet.Range["B" + 155].Text = KolTipStarts("Z001.Z014.Z002");
			sheet.Range["B" + 156].Text = KolTipStarts("Z001.Z014.Z003");
			sheet.Range["B" + 157].Text = KolTipStarts("Z001.Z014.Z004");

			sheet.Range["B" + 159].Text = KolTipStarts("Z001.Z015");

			sheet.Range["B" + 161].Text = KolTipStarts("Z001.Z016");
			sheet.Range["B" + 162].Text = KolTipStarts("Z001.Z016.Z001");
			sheet.Range["B" + 163].Text = KolTipStarts("Z001.Z016.Z002");
			sheet.Range["B" + 164].Text = KolTipStarts("Z001.Z016.Z003");
			sheet.Range["B" + 165].Text = KolTipStarts("Z001.Z016.Z004");

			sheet.Range["B" + 167].Text = KolTipStarts("Z001.Z017");
			// Under Z017 only the child code Z003 is written, in row 168.
			sheet.Range["B" + 168].Text = KolTipStarts("Z001.Z017.Z003");

			sheet.Range["B" + 170].Text = KolTipStarts("Z001.Z018");
			sheet.Range["B" + 171].Text = KolTipStarts("Z001.Z018.Z001");
			sheet.Range["B" + 172].Text = KolTipStarts("Z001.Z018.Z002");
			sheet.Range["B" + 173].Text = KolTipStarts("Z001.Z018.Z003");
			sheet.Range["B" + 174].Text = KolTipStarts("Z001.Z018.Z004");
			sheet.Range["B" + 175].Text = KolTipStarts("Z001.Z018.Z005");

			sheet.Range["B" + 177].Text = KolTipStarts("Z001.Z019");
			sheet.Range["B" + 178].Text = KolTipStarts("Z001.Z019.Z001");
			sheet.Range["B" + 179].Text = KolTipStarts("Z001.Z019.Z002");
			sheet.Range["B" + 180].Text = KolTipStarts("Z001.Z019.Z003");
			sheet.Range["B" + 181].Text = KolTipStarts("Z001.Z019.Z004");
			sheet.Range["B" + 182].Text = KolTipStarts("Z001.Z019.Z005");
			sheet.Range["B" + 183].Text = KolTipStarts("Z001.Z019.Z006");
			sheet.Range["B" + 184].Text = KolTipStarts("Z001.Z019.Z007");
			sheet.Range["B" + 185].Text = KolTipStarts("Z001.Z019.Z008");
			sheet.Range["B" + 186].Text = KolTipStarts("Z001.Z019.Z009");

			sheet.Range["B" + 188].Text = KolTipStarts("Z001.Z020");
			sheet.Range["B" + 189].Text = KolTipStarts("Z001.Z020.Z001");
			sheet.Range["B" + 190].Text = KolTipStarts("Z001.Z020.Z002");
			sheet.Range["B" + 191].Text = KolTipStarts("Z001.Z020.Z003");

			// Сохраняем
			var fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
			// The file name comes from TemplatesHelper, based on the template's file name.
			workbook.SaveAs(fileName);
			//Закрываем Excel
			workbook.Close();
			// The engine is disposed only after the workbook has been saved and closed. The file
			// on disk is what gets opened next.
			excelEngine.Dispose();
			//Запускаем программу Excel
			Process.Start(fileName);
		}

		/// <summary>
		/// Returns the count as text, so it writes "0" when nothing matches. The filter combines
		/// membership in _chop, pr_status 1 and a type code starting with inStr.
		/// </summary>
		public string KolTipStarts(string inStr)
		{
			return _objRepos.Entities.Where(k => _chop.Contains(k.UidUl) && k.pr_status == 1 && k.na_cd_tip_oh.StartsWith(inStr)).Select(k => k.UidOhrobj).Count().ToString();
		}
		/// <summary>
		/// Same as KolTipStarts but requires the type code to equal inStr exactly, so objects with
		/// child codes are not counted.
		/// </summary>
		public string KolTip(string inStr)
		{
			return _objRepos.Entities.Where(k => _chop.Contains(k.UidUl) && k.pr_status == 1 && k.na_cd_tip_oh == inStr).Select(k => k.UidOhrobj).Count().ToString();
		}
		/// <summary>
		/// Progress is reported as "50%", then "0.00%", then "80%". After that comes one increasing
		/// percentage per region, and finally "Выполнено". The uvds argument is not read in the
		/// body.
		/// </summary>
		public void PrintStatisticsPpComissRegionMonth(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
		{
			logAction("50%");
			// perorogress accumulates one currentPerc step per region. For example, with 4 regions
			// each step is 25, so the log shows 25.00%, 50.00%, 75.00% and 100.00%.
			var perorogress = 0.0;
			var currentPerc = 0.0;
			logAction($"{perorogress:F2}%");

			var excelEngine = new ExcelEngine();
			var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
			var sheet = workbook.Worksheets["ЧОО ПП Регионы Месяцы"];
			sheet.Activate();

			// тек год
			var curYear = DateTime.Today.Year;
			// The bounds run from Jan 1 to Dec 31 at midnight. The comparisons against them use >=
			// and <=.
			var dt1 = new DateTime(curYear, 1, 1);
			var dt2 = new DateTime(curYear, 12, 31);

			// предыд год
			var oldYear = curYear - 1;
			var dt1Old = new DateTime(oldYear, 1, 1);
			var dt2Old = new DateTime(oldYear, 12, 31);

			// The whole region list is loaded once without change tracking and is matched to codes
			// in memory.
			var fullListKodRegion = _context.mgo_slovkodregion.AsNoTracking().ToList();

			// Selects documents with tipdoc 24 and status 1 or 14, dated from Jan 1 of the
			// previous year through dt2. It excludes a missing vidana_code and the code "77". The
			// query is deferred until the ToList below.
			var npQuery = _context.mgo_doc.Where(
				w =>
					w.tipdoc == 24 &&
					(w.doc_status == 1 || w.doc_status == 14) &&
					w.datedoc >= dt1Old && w.datedoc <= dt2 &&
					w.vidana_code != null && w.vidana_code != "77");

			// Links each document to its client through ParentUid = UidKli. Distinct drops rows
			// that match in all six projected fields, so the same person with the same date and
			// region is counted once. ToList runs the database query a single time, and everything
			// below works in memory.
			var joinQ =
				npQuery
					.Join(_context.mgo_kli,
						doc => doc.ParentUid,
						kli => kli.UidKli,
						(doc, kli) => new
						{
							datedoc = doc.datedoc,
							vidana_code = doc.vidana_code,
							f = kli.f,
							i = kli.i,
							o = kli.o,
							birthday = kli.birthday
						})
					.Distinct()
					.ToList();

			// Groups by region code, ordered by code. This sequence is not materialized, so each
			// Count() call below regroups joinQ.
			var groupJoinQ = joinQ
				.GroupBy(g => g.vidana_code)
				.OrderBy(o => o.Key);

			// Each region's share of the progress bar. With no groups, double division by zero
			// gives infinity rather than throwing.
			currentPerc = 100.0 / groupJoinQ.Count();
			logAction("80%");

			sheet.Range["B" + 3].Text = $"{dt1.Year} год";
			sheet.Range["C" + 3].Text = $"{dt1Old.Year} год";
			// i is declared outside the loop so that after the loop it equals 16, the row for the
			// totals. Row r holds month r-4: row 4 counts [Jan 1, Feb 1) and row 15 counts [Dec 1,
			// Jan 1 of the next year). The lambda captures i, but Count runs immediately, so each
			// call uses the current row.
			var i = 4;
			for (; i < 16; i++)
			{
				sheet.Range["B" + i].Number = joinQ.Count(w => w.datedoc >= dt1.AddMonths(i - 4) && w.datedoc < dt1.AddMonths(i - 3));
				sheet.Range["C" + i].Number = joinQ.Count(w => w.datedoc >= dt1Old.AddMonths(i - 4) && w.datedoc < dt1Old.AddMonths(i - 3));
			}
			// A relative R1C1 range. In row 16, R[-12]C:R[-1]C sums rows 4 to 15 of the same
			// column.
			sheet.Range["B" + i].FormulaR1C1 = $"=SUM(R[-{12}]C:R[-1]C)";
			sheet.Range["C" + i].FormulaR1C1 = $"=SUM(R[-{12}]C:R[-1]C)";

			// The region table starts at row 20, with its year headers in row 19.
			var row = 20;
			sheet.Range["B" + (row - 1)].Text = $"{dt1.Year} год";
			sheet.Range["C" + (row - 1)].Text = $"{dt1Old.Year} год";

			foreach (var g in groupJoinQ)
			{
				// A code missing from the region list gives null, and the ?. leaves the name cell
				// with null text.
				var rgn = fullListKodRegion.FirstOrDefault(w => w.kodregion == g.Key);
				sheet.Range["A" + row].Text = rgn?.nameregion;

				// The current-year count uses dt1..dt2, and the previous-year count in column C
				// uses dt1Old..dt2Old.
				sheet.Range["B" + row].Number = g.Count(w => w.datedoc >= dt1 && w.datedoc <= dt2);
				sheet.Range["C" + row].Number = g.Count(w => w.datedoc >= dt1Old && w.datedoc <= dt2Old);
				row++;
				perorogress += currentPerc;
				logAction($"{perorogress:F2}%");
			}

			// A total row is added only for two or more regions. With 3 regions in rows 20 to 22,
			// row 23 gets =SUM(R[-3]C:R[-1]C).
			if (groupJoinQ.Count() > 1)
			{
				var numRow = groupJoinQ.Count().ToString();
				sheet.Range["A" + row].Text = "Итого";
				sheet.Range["B" + row].FormulaR1C1 = $"=SUM(R[-{numRow}]C:R[-1]C)";
				sheet.Range["C" + row].FormulaR1C1 = $"=SUM(R[-{numRow}]C:R[-1]C)";
			}
			logAction("Выполнено");

			// Сохраняем
			var fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
			// Saves, closes and opens the result in the same order as the type-count report.
			workbook.SaveAs(fileName);
			//Закрываем Excel
			workbook.Close();
			excelEngine.Dispose();
			//Запускаем программу Excel
			Process.Start(fileName);
		}
	}

}
