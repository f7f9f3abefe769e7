/*
 * Builds print data for the document found by uidoc, choosing the wording by its doc_status. Only
 * Refused and Terminated replace the default act texts. The organisation named by the document's
 * ParentUid, its uvd and that uvd's active EmployeeAuthor worker supply the name, INN, OGRN and
 * signer fields. Each missing link blanks the fields that depend on it.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
	public class T99DataSource : ITemplateDataSource
	{
		readonly BellatorContext _context;

		public T99DataSource(BellatorContext context)
		{
			this._context = context;
		}
		public PrintDataWithTables GetTempladeData(Guid uidoc)
		{
			PrintDataWithTables result = new PrintDataWithTables();

			mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
			// An unknown uidoc returns an empty result.
			if (doc == null)
			{
				return result;
			}

			mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
			// A missing organisation makes uvd null and workers empty, so NameFull falls back to
			// "ПРЕДПРИЯТИЕ", inn and ogrn are null and the Nach fields are "".
			mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
			var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
			mgo_workers ukravto = workers.FirstOrDefault(s => s.tip == (short)TypeWorker.EmployeeAuthor && s.arc != true);
			mgo_workers mstarshina = workers.FirstOrDefault(s => s.tip == (short)TypeWorker.Prapor && s.arc != true);


			string act1 = "Необходимо сначала перевести документ в статус Прекращено действие или Отказ";
			string act2 = "ДЕЙСТВИЕ2";
			string act3 = "ДЕЙСТВИЕ3";
			string actend = ".";


			// Only Terminated changes LicStop, which becomes the result of GetDocSNDateOt followed
			// by "г.". Every other status keeps ".".
			switch (doc.doc_status)
			{
				case (short)DocStatus.Refused:
					act1 = "Об отказе в выдаче лицензии на осуществление частной охраной деятельности";
					act2 = "Отказать в выдаче";
					act3 = "принятия решения об отказе в выдаче";
					break;
				case (short)DocStatus.Terminated:
					act1 = "О прекращении действия лицензии на осуществление частной охраной деятельности";
					act2 = "Прекратить действие";
					act3 = "прекращения действия";
					actend = doc.GetDocSNDateOt() + "г.";
					break;
			}

			result.CommonData["act1"] = act1;
			result.CommonData["act2"] = act2;
			result.CommonData["act3"] = act3;

			// The printed date is two days after datedoc, so a datedoc on the last day of a month
			// prints a date in the next month. A missing datedoc prints the date two days after
			// DateTime.MinValue.
			result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().AddDays(2).ToLongDateString();
			result.CommonData["LicNum"] = doc.nomdocstr;
			result.CommonData["NameFull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
			result.CommonData["inn"] = ul?.inn;
			result.CommonData["ogrn"] = ul?.ogrn;
			result.CommonData["LicStop"] = actend;
			result.CommonData["NachDolg"] = ukravto != null ? ukravto.dolg_dp : "";
			result.CommonData["NachZvan"] = ukravto != null ? ukravto.zvan : "";
			result.CommonData["NachFio"] = ukravto != null?  ukravto.GetIOFam() : "";

			return result;
		}
	}
}
