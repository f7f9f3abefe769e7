/*
 * Builds the print data for one organisation found by uidUl: header fields in CommonData and a
 * numbered table "T1c1" with one row per person. If the organisation is missing, the result is
 * returned empty. The dictionary, the current responsible person and the signer are loaded once
 * before the loop. Each row then runs its own queries for the person's addresses and latest signed
 * document, so there are several queries per person.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
	public class T143DataSource : ITemplateDataSource
	{
		readonly BellatorContext _context;

		public T143DataSource(BellatorContext context)
		{
			this._context = context;
		}

		public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_kli> klients = null)
		{

			PrintDataWithTables result = new PrintDataWithTables();

			mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
			if (ul == null)
			{
				return result;
			}


			// Loaded once so that each row can match its klient.dolg to valsl in memory instead of
			// querying per person.
			List<mgo_slov> workers_dolg_slov = _context.mgo_slov.Where(w => w.nomsl == 7016).ToList();

			mgo_kli ceo = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
			// Takes the newest signed DocOrgOtv by datedoc; the person on its first mgo_dk link
			// becomes currOtv, or null if no such link exists.
			mgo_doc docotv = _context.mgo_doc.AsNoTracking()
				.Where(w => w.ParentUid == ul.UidUl && w.tipdoc == (int)TypeDoc.DocOrgOtv && w.doc_status == (short)DocStatus.Signed)
				.OrderByDescending(d => d.datedoc).FirstOrDefault();



			Guid? currOtv = null;
			if (docotv != null)
			{
				currOtv = _context.mgo_dk.AsNoTracking().FirstOrDefault(w => w.uidoc == docotv.uidoc)?.UidKli;
			}

			mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
			// With no uvd the list is empty, so ukravto is null: lrrdolg becomes "" while lrrzvan
			// and lrrfio become null.
			var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
			mgo_workers ukravto = workers.FirstOrDefault(s => s.tip == (short)TypeWorker.EmployeeAuthor && s.arc != true);

			result.CommonData["date"] = DateTime.Today.ToLongDateString();
			result.CommonData["ulname"] = ul.namekrat;
			result.CommonData["rukfio"] = ceo?.GetIOFam();

			result.CommonData["lrrdolg"] = ukravto != null ? ukravto.dolg + " " + uvd?.name_uvd : "";
			result.CommonData["lrrzvan"] = ukravto?.zvan;
			result.CommonData["lrrfio"] = ukravto?.GetIOFam();

			PrintDataTable T1c1 = new PrintDataTable();
			// Registered before filling, so the table is present even when no persons are listed.
			result.Tables["T1c1"] = T1c1;

			// A caller-supplied list, even an empty one, is used as given and skips this query.
			if (klients == null)
			{
				klients = _context.mgo_kli.AsNoTracking()
					.Where(w => w.UidUl == ul.UidUl && (w.pr_status == (int)OwnerStatus.Current || w.pr_status == (int)OwnerStatus.Tmp)
					&& w.kodkat == 53).OrderBy(o => o.f).ToList();
			}


			int rowCnt = 1;




			foreach (mgo_kli klient in klients)
			{
				PrintDataRow row = new PrintDataRow();
				// Numbering starts at 1 and follows list order, for example the third person gets
				// 3.
				row["T1c1"] = rowCnt++;
				row["c2"] = klient.GetFIO();

				mgo_address addr = _context.mgo_address.AsNoTracking().Where(w => w.ParentUid == klient.UidKli && w.tip == (int)AddrType.ProxyBellator).OrderByDescending(d => d.dateot).FirstOrDefault();

				// A missing birthday prints the short date of DateTime.MinValue, and a missing
				// ProxyBellator address leaves the text after the comma empty.
				row["c3"] = $"{klient.birthday.GetValueOrDefault().ToShortDateString()}, {addr?.addr_full}";
				row["c4"] = $"{workers_dolg_slov?.FirstOrDefault(w => w.valsl == (short?)klient.dolg)?.rdesc}, приказ №{klient.dateot_doc} от {klient.dateot.GetValueOrDefault().ToShortDateString()}";

				// This can only match when docotv was found, so GetDocSND is called on a non-null
				// document.
				if (currOtv == klient.UidKli)
				{
					row["c4"] += $" (ответственный за учёт оружия и патронов, приказ {docotv.GetDocSND()})";
				}

				row["c5"] = "";

				mgo_address addr_mr = _context.mgo_address.AsNoTracking().Where(w => w.ParentUid == klient.UidKli && w.tip == (int)AddrType.Born).OrderByDescending(d => d.dateot).FirstOrDefault();
				if (addr_mr != null)
				{
					row["c5"] = addr_mr.addr_full;
				}

				row["c6"] = "";

				// Uses the newest signed document with tipdoc 11; with none, c6 stays empty.
				mgo_doc doc_pass = _context.mgo_doc.AsNoTracking()
					.Where(w => w.ParentUid == klient.UidKli && w.tipdoc == 11 && w.doc_status == (short)DocStatus.Signed)
					.OrderByDescending(d => d.datedoc).FirstOrDefault();
				if (doc_pass != null)
				{
					row["c6"] = $"{doc_pass.seria} {doc_pass.nomdocstr} выдан {doc_pass.datedoc.GetValueOrDefault().ToShortDateString()} {doc_pass.vidana} {doc_pass.vidana_code}";
				}

				T1c1.Rows.Add(row);
			}


			return result;

		}

	}
}
