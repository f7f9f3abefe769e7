/*
 * Serves a read-only list of mgo_add_history records. ApplyFilter takes the base query, narrows it
 * by the text, district, login and date filters when field filtering is requested, then sorts
 * newest first. Two lookup lists turn district and worker records into mgo_slov pairs, with the
 * key in rdesc and the display text in rdescf. Each list is built on its first read and then
 * cached. Creating, deleting and editing are all refused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Documents.Serialization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ninject;
using Ninject.Syntax;
using ValmeVan.Domain.DTO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using atd_dkNorm;
using ExportToExcelTools;
using Gui.Controls;

namespace ValmeVan.Presentation.ViewModel.Details
{
	public class AddHistoryViewModel:DetailsBaseViewModel<mgo_add_history>
	{
		private readonly IAddHistoryRepository _repository;
		private readonly IOrganizationsRepository _organizationsRepository;
	    private readonly IWorkersRepository _workRepos;
	    private readonly IUvdRepository _uvdRepos;

	    private List<mgo_slov> _slovAo;
	    private List<mgo_slov> _slovInspector;

        public List<mgo_slov> SlovAo
	    {
	        get
	        {
                if (_slovAo == null)
                {
                    // Districts with an empty Guid are excluded. The key is the district Guid as a
                    // string. An empty query result is cached as an empty list and is not queried
                    // again.
                    var q = _uvdRepos.Entities.Where(u => u.UidUvd != Guid.Empty).OrderBy(u => u.name_ao);
                    var l = new List<mgo_slov>();
                    foreach (var r in q)
                    {
                        l.Add(new mgo_slov { rdesc = r.UidUvd.ToString(), rdescf = r.name_ao });
                    }
                    _slovAo = l;
                }
                return _slovAo;
	        }
	    }
        
        public List<mgo_slov> SlovInspector
        {
            get
            {
                if (_slovInspector == null)
                {
                    // Only workers with a login are listed, sorted by the f field. The login is
                    // the key and GetFIO gives the display text.
                    var q = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var l = new List<mgo_slov>();
                    foreach (var r in q)
                    {
                        l.Add(new mgo_slov { rdesc = r.login, rdescf = r.GetFIO() });
                    }
                    _slovInspector = l;
                }
                return _slovInspector;
            }
        }

        #region ChangeUserPasswordCommand

        public RelayCommand ChangeUserPasswordCommand { get; private set; }

        #endregion

        public AddHistoryViewModel(
			IAddHistoryRepository repository,
            IOrganizationsRepository organizationsRepository,
            IWorkersRepository workRepos,
            IUvdRepository uvdRepos
			)
			: base(repository)
		{
			_repository = repository;
			_organizationsRepository = organizationsRepository;
		    _workRepos = workRepos;
		    _uvdRepos = uvdRepos;
		}

		public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
		{
			// The base call always gets false, false, whatever the caller passed. The caller's
			// filterByFields is applied below instead.
			base.ApplyFilter(false, false);

			var entities = AllEntitiesQuery;

			if (filterByFields)
			{
                // Each clause passes when its filter value is empty: a null or empty string, or
                // Guid.Empty for the district. For example, Info "abc" with every other filter
                // empty keeps only records whose Info contains "abc".
                entities = entities.Where(i =>
                    (string.IsNullOrEmpty(MainFilter.Info) || i.Info.Contains(MainFilter.Info))
                    && (AdvancedFilter.UidUvd == Guid.Empty || i.UidUvd == AdvancedFilter.UidUvd)
                    && (string.IsNullOrEmpty(MainFilter.Login) || i.Login == MainFilter.Login)
                );
                // Both date bounds are inclusive and independent. With only DateFrom set, the
                // range has no upper end.
                if (AdvancedFilter.DateFrom.HasValue)
                {
                    entities = entities.Where(c => c.Date >= AdvancedFilter.DateFrom);
                }
                if (AdvancedFilter.DateTo.HasValue)
                {
                    entities = entities.Where(c => c.Date <= AdvancedFilter.DateTo);
                }
			}
            
			// Makes the organizations repository use the same context as this view model's
			// repository.
			_organizationsRepository.Context = Repository.Context;

            entities =
                entities.OrderByDescending(u => u.Date);

			// The query runs here and replaces the whole collection, so the previous items are
			// discarded.
			EntityItems = new ObservableCollection<mgo_add_history>(entities);
		}

		public class DataForView
		{
			public mgo_kli kli { get; set; }
			public mgo_doc d { get; set; }
			public string addr_full { get; set; }
			public mgo_dk dk { get; set; }
		}

        /// <summary>
        /// All three permission checks return false, so this list cannot be changed through the
        /// view.
        /// </summary>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            return false;
        }
        public override bool CanDeleteItem()
        {
            return false;
        }
        public override bool CanEditItem()
        {
            return false;
        }
	}
}
