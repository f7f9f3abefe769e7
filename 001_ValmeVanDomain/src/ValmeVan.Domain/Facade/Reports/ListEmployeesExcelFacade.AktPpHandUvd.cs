/*
 * Counts the people linked to one uvd's active organisations of type 107, grouped by the result of
 * each person's latest matching document in a date window, into four counters held on the class.
 * The counters are reset at the start, so callers read them after this call.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
	public partial class ListEmployeesExcelFacade
	{
        public void StatisticsAktPpHandUvd(mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            DateTime datebegin = dt1;
            DateTime dateend = dt2;
			kolProtSdano = 0;
			kolProtNoSdano = 0;
			kolActSdano = 0;
			kolActNoSdano = 0;
			var listUidUl = _orgRepos.Entities.Where(w => w.UidUvd == uvd.UidUvd 
			                                          && w.tiporg == 107 && w.pr_status == 1).Select(s=>s.UidUl).ToList();
			
			// Keeps records with pr_status other than 8 and date_rsla on or after dt1; date_rsla
			// has no upper bound.
			var alldays = _kliRepos.Entities.Where(w => listUidUl.Contains(w.UidUl)
			                                       && w.pr_status != 8
			                                       && w.date_rsla >= datebegin
			                                      );
			// Grouping by name and birthday counts each person once, using the first record's
			// UidKli, so documents attached to their other records are not looked at.
			var students = alldays
										.GroupBy(g=> new { g.f, g.i, g.o, g.birthday})
										.Select(s=>s.FirstOrDefault().UidKli).ToList();
			foreach (var uidKli in students) 
			{
				// Window is dt1 inclusive to dt2 exclusive; newest datedoc wins, and ties take the
				// lowest pr_hand.
				var lastDoc = _docRepos.Entities.OrderByDescending(d=>d.datedoc).ThenBy(r=>r.pr_hand)
					.Where(d=>d.ParentUid == uidKli 
					       && (d.tipdoc == 24 || d.tipdoc == 35)
				           && d.datedoc >= datebegin
				           && d.datedoc < dateend
				           && d.vidana.Contains("москве")
				           && d.doc_status == 1).FirstOrDefault();
				if (lastDoc != null) 
				{
					// Only "1" counts as an act; any other pr_hand, null included, counts as a
					// protocol, and only result 1 counts as submitted.
					if (lastDoc.pr_hand == "1") 
					{
						if (lastDoc.result == 1) 
						{
							kolActSdano++;
						}
						else
						{
							kolActNoSdano++;
						}
					}
					else
					{
						if (lastDoc.result == 1) 
						{
							kolProtSdano++;
						}
						else
						{
							kolProtNoSdano++;
						}
					}
				}
			}
        }
	}
}
