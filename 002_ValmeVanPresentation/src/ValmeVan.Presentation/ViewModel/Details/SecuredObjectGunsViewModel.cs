/*
 * Lists the mgo_ohrobj_or rows that belong to one secured object, chosen by ParentKey, and
 * supplies the gun-code and status lookup lists for editing them. After a row is deleted or its
 * status changes, the matching secured objects are passed to
 * SecuredObjectsFacade.RecalcWithGunFlag and the parent view model is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.ReportEntities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Presentation.Common.Attributes;
using System.Data;
using System.Data.Entity;
using System.Collections.ObjectModel;

namespace ValmeVan.Presentation.ViewModel.Details
{
	public class SecuredObjectGunsViewModel : DetailsBaseViewModel<mgo_ohrobj_or>
	{
		private ISecuredObjectGunsRepository _repository;
		private IWeaponsRepository _gunsRepos;
		private ISecuredObjectsRepository _soRepos;
		private IGunCodesRepository _gcRepos;
		private bool _isGroupView;

		public Guid ParentDocId { get; set; }

		public object ParentObject { get; set; }

		public string KeyKxo { get; set; }

		public Guid ParentKey { get; set; }

		private List<mgo_slov> _guns;
		/// <summary>
		/// Built once from every gun-code entity, with code_gun cast to short as the lookup value.
		/// Later repository changes are not picked up.
		/// </summary>
		public List<mgo_slov> Guns
		{
			get
			{
				return _guns ?? (_guns =
					(from g in _gcRepos.Entities.ToList()
					select new mgo_slov { valsl = (short)g.code_gun, rdesc = g.model_title })
						.ToList());
			}
		}

		private List<mgo_slov> _slovStatus;
		public List<mgo_slov> SlovStatus
		{
			// Cached dictionary entries with nomsl 7035, sorted by rdesc.
			get { return _slovStatus ?? (_slovStatus = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7035).ToList()); }
		}

		public SecuredObjectGunsViewModel(ISecuredObjectGunsRepository repository, IWeaponsRepository gunsRepos, ISecuredObjectsRepository soRepos, IGunCodesRepository gcRepos)
			: base(repository)
		{
			_repository = repository;
			_gunsRepos = gunsRepos;
			_soRepos = soRepos;
			_gcRepos = gcRepos;
		}

		public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
		{
			_isGroupView = false;
			// Base filtering runs with both flags off. EntityItems is then set from the query
			// below.
			base.ApplyFilter(filterAll: false, filterByFields: false);

			var filteredData = AllEntitiesQuery;

			// With an empty ParentKey, the i == null predicate matches no rows, so the list is
			// empty instead of showing every row.
			filteredData = ParentKey != Guid.Empty ? filteredData.Where(i => i.UidOhrobj == ParentKey) : filteredData.Where(i => i == null);

			EntityItems = new ObservableCollection<mgo_ohrobj_or>(filteredData);
		}

		public override void DeleteEntity()
		{
			// The parent key is read before the base delete, so it is still known for the
			// recalculation.
			var keyohrobj = SelectedEntity.UidOhrobj;
			base.DeleteEntity();
			var ohrFacade = InjectionKernelHelper.Get<SecuredObjectsFacade>();
			var result = _soRepos.Entities.Where(o => o.UidOhrobj == keyohrobj);
			ohrFacade.RecalcWithGunFlag(result.ToList());
			RefreshParentVm();
		}


		public override string StatusCommandExecute(ObservableCollection<mgo_ohrobj_or> items)
		{
			string r = "";
			// Read before the base status change, as in DeleteEntity, so the parent can be
			// recalculated afterwards.
			var keyohrobj = SelectedEntity.UidOhrobj;

			r = r + base.StatusCommandExecute(items);
			var ohrFacade = InjectionKernelHelper.Get<SecuredObjectsFacade>();
			var result = _soRepos.Entities.Where(o => o.UidOhrobj == keyohrobj);
			ohrFacade.RecalcWithGunFlag(result.ToList());
			RefreshParentVm();

			return r;
		}
	}
}
