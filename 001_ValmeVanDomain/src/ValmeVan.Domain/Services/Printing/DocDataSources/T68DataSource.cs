/*
 * Builds the print data for form T68 from a document id. It loads the document, its mgo_ul record
 * and, from that record, its address, head and department; the department's address and active
 * local boss are loaded in turn. Header fields go into CommonData by key, and two tables receive
 * identical item lines built from the document's mgo_kxo_or records. Missing records leave their
 * fields null or empty instead of stopping the build.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
	public class T68DataSource : ITemplateDataSource
	{
		private readonly BellatorContext _context;

		/// <summary>
		/// Every query reads through this context with AsNoTracking, so nothing loaded here is
		/// tracked for saving.
		/// </summary>
		public T68DataSource(BellatorContext context)
		{
			_context = context;
		}

		public Models.General.PrintDataWithTables GetTempladeData(Guid uidoc)
		{
			//Печатная форма Т68

			var data = new Models.General.PrintDataWithTables();

			mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
			// An unknown id returns an empty PrintDataWithTables, with no keys or tables, instead
			// of throwing.
			if (doc == null) return data;

			// Every later lookup depends on ul; when it is null, the address, head, department and
			// boss all stay null.
			mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

			//адрес юр лица
			mgo_address uladdress = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == (int)TipAdres.Correspondence || s.tip == (int)TipAdres.TipUl) && s.pr_status == (int)TipPrizStatus.Active);

			//руководитель
			mgo_kli emy = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

			// The department address below is the one with the latest dateot. The boss is the
			// first non-archived LocalBoss found after all of the department's workers are loaded
			// into memory.
			mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

			// адрес управления
			mgo_address uvdaddress = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

			//начальник
			mgo_workers workers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == (int)TipWorkers.LocalBoss && s.arc != true);

			// Missing records store null here, while the two head fields fall back to an empty
			// string.
			data.CommonData["uvdname"] = uvd?.name_uvd;
			data.CommonData["uvdadres"] = uvdaddress?.addr_full;
			data.CommonData["uvdfio"] = workers?.GetIOFam();
			data.CommonData["ulname"] = ul?.namekrat;
			data.CommonData["rukfio"] = emy != null ? emy.GetFIO() : "";
			data.CommonData["rukfamio"] = emy != null ? emy.GetFamIO() : "";
			data.CommonData["uladres"] = uladdress?.addr_full;
			// The executor name comes from the signed-in user in ProgramContext, not from the
			// document.
			data.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
			// A null datedoc becomes the default DateTime, so the day, month and year fields print
			// that date instead of failing.
			data.CommonData["dd"] = doc.datedoc.GetValueOrDefault().ToString("dd");
			data.CommonData["dm"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
			data.CommonData["dy"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

			// The second date has no day or year; only the month slot carries fixed text.
			data.CommonData["dd1"] = "";
			data.CommonData["dm1"] = "Бессрочно";
			data.CommonData["dy1"] = "";

			data.CommonData["znum"] = doc.GetOsnDocND();

			// Records with code_gun above 23 are printed one line each. Those with code_gun 1 are
			// merged below by orname.
			var mgoOrs = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();

			// Example: two code_gun 1 records named X, with kolp 2 and 3, form one group and print
			// as one line with count 5.
			var flOrs = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).GroupBy(o => o.orname).Select(g => new { OrName = g.Key, CurentGroup = g }).ToList();

			var bold = true; var count = 0;

			var rows1 = new PrintDataTable();
			var rows2 = new PrintDataTable();

			// The tables are registered before they are filled, and rows added later still appear
			// because the same objects are referenced.
			data.Tables["T1c1"] = rows1;
			data.Tables["T2c1"] = rows2;

			foreach (var o in mgoOrs)
			{
				var row1 = new PrintDataRow();
				var row2 = new PrintDataRow();

				// The line prefix is the lowercased rdesc of the mgo_slov entry with nomsl 7030
				// whose valsl equals this gun code's kindgun_code. With no such entry, the line
				// starts with a space.
				var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == o.code_gun);
				var kor = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && s.valsl == codeGun.kindgun_code);
				// count is printed as digits, then spelled out by RusSpelledOut with the bold
				// flag.
				count = o.kolp.Value;
				row1["T1c1"] = $"{kor?.rdesc.ToLower()} {o.orname} - {count} ({RusNumbers.RusSpelledOut(count, bold)}) ед.";
				row2["T2c1"] = $"{kor?.rdesc.ToLower()} {o.orname} - {count} ({RusNumbers.RusSpelledOut(count, bold)}) ед.";
				rows1.Rows.Add(row1);
				rows2.Rows.Add(row2);
			}

			// Grouped lines follow all individual lines in both tables.
			foreach (var o in flOrs)
			{
				var row1 = new PrintDataRow();
				var row2 = new PrintDataRow();
				count = o.CurentGroup.Sum(k => k.kolp).Value;
				row1["T1c1"] = $"{o.OrName} - {count} ({RusNumbers.RusSpelledOut(count, bold)}) ед.";
				row2["T2c1"] = $"{o.OrName} - {count} ({RusNumbers.RusSpelledOut(count, bold)}) ед.";
				rows1.Rows.Add(row1);
				rows2.Rows.Add(row2);
			}

			return data;
		}
	}
}
