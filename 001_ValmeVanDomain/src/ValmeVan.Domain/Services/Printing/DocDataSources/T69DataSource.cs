/*
 * Fills the header fields of form T69 for one document; no tables are produced. It loads the
 * document and its mgo_ul record, then through that record the newest
 * tdProverka_Vidacha_Razreshenie document for the same record, its address and its head. It also
 * loads the department, the department address and the active local boss. pr_task chooses the
 * action words and clause, and each missing record is replaced by a fixed capitalized placeholder
 * or left null.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
	public class T69DataSource : ITemplateDataSource
	{
		private readonly BellatorContext _context;
		public T69DataSource(BellatorContext context)
		{
			_context = context;
		}
		public Models.General.PrintDataWithTables GetTempladeData(Guid uidoc)
		{
			//Печатная форма Т69

			Models.General.PrintDataWithTables data = new Models.General.PrintDataWithTables();
			mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
			// An unknown id returns empty print data with no keys set.
			if (doc == null) return data;

			mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

			// lastdoc is the latest-dated document of this type under the same ul, and its date
			// fills dateprov.
			mgo_doc lastdoc = ul == null ? null : _context.mgo_doc
				.AsNoTracking()
				.OrderByDescending(d => d.datedoc)
				.FirstOrDefault(s => s.tipdoc == (int)TipDoc.tdProverka_Vidacha_Razreshenie && s.ParentUid == ul.UidUl);

			//адрес юр лица
			mgo_address uladdress = ul == null ? null : _context.mgo_address
				.AsNoTracking()
				.OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == (int)TipAdres.Registration || s.tip == (int)TipAdres.TipUl) && s.pr_status == (int)TipPrizStatus.Active);

			//руководитель
			mgo_kli emy = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

			// The department, its newest address and its first non-archived LocalBoss are found as
			// in T68, and all stay null without ul.
			mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

			// адрес управления
			mgo_address uvdaddress = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

			//начальник
			mgo_workers workers = uvd == null ? null : _context.mgo_workers
				.AsNoTracking()
				.Where(s => s.UidUvd == uvd.UidUvd)
				.ToList()
				.FirstOrDefault(s => s.tip == (int)TipWorkers.LocalBoss && s.arc != true);

			// описываем какой документ лежит в разделе заявление/основание
			string act1 = @"ДЕЙСТВИЕ1";
			string act2 = @"ДЕЙСТВИЕ2";

			// описываем какой пункт
			string taskpunkt = @"ПУНКТ";

			// A pr_task other than 2, 3 or 4, or no pr_task at all, keeps the capitalized
			// placeholder texts set above.
			if (doc.pr_task.HasValue)
			{
				switch (doc.pr_task)
				{
					//выдача
					case 2:
						// All three handled tasks use clause 30.3; only the two action words
						// differ.
						act1 = "выдаче";
						act2 = "Выдать";
						taskpunkt = @"30.3";
						break;

					//продление
					case 3:
						act1 = "продлении";
						act2 = "Продлить";
						taskpunkt = @"30.3";
						break;

					//переоформление
					case 4:
						act1 = "переоформлении";
						act2 = "Переоформить";
						taskpunkt = @"30.3";
						break;
				}
			}

			// This date is today's date at print time, not the document date, in the current
			// culture's short pattern.
			data.CommonData["date"] = DateTime.Today.ToShortDateString();
			// naspunkt takes the obl field of the department address.
			data.CommonData["naspunkt"] = uvdaddress != null ? uvdaddress.obl : "";
			data.CommonData["act1"] = act1;
			data.CommonData["act2"] = act2;
			data.CommonData["taskpunkt"] = taskpunkt;
			data.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
			data.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
			// Without uvd, the position text ends with a trailing space, because a null operand
			// concatenates as empty.
			data.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
			data.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
			data.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
			data.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
			data.CommonData["zfio"] = emy != null ? emy.GetFIO() : "ГРАЖДАНИН";
			// The phone number is appended after the full address; with no address, the whole
			// field is the placeholder.
			data.CommonData["zadres"] = uladdress != null ? uladdress.addr_full + ", тел. " + uladdress.telefon : "АДРЕС";
			// vhod1 is the raw osn_nomdocstr, while vhod2 is the value formatted by GetOsnDocND.
			data.CommonData["vhod1"] = doc.osn_nomdocstr;
			data.CommonData["vhod2"] = doc.GetOsnDocND();
			data.CommonData["dateprov"] = lastdoc == null ? "ДАТА ПРОВЕРКИ" : lastdoc.datedoc.GetValueOrDefault().ToShortDateString();
			// With no boss, lrrdolg still holds a leading space plus the department name, and the
			// rank and name fields are null.
			data.CommonData["lrrdolg"] = workers?.dolg + " " + uvd?.name_bellator;
			data.CommonData["lrrzvan"] = workers?.zvan;

			data.CommonData["lrrfio"] = workers?.GetIOFam();
			data.CommonData["LicNum"] = doc.GetDocSND();
			data.CommonData["rukfamio"] = emy != null ? emy.GetFamIO() : "ГРАЖДАНИН";

			return data;
		}
	}
}
