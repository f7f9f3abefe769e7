/*
 * Serves the list of mgo_ohrobj_other records with cached lookup lists for program types,
 * statuses, districts, object types and inspectors. Each lookup list is built on its first read.
 * ApplyFilter first limits a parent view to the current district unless all-database mode is on.
 * It then applies the field filters and the selector tab, and sorts by object name. The
 * constructor takes the SelectSecuredObjType view model from the application's "Locator" resource,
 * and ClearFilters resets that view model's selection. Each selection change is copied into
 * App.SelectedSecuredObjectsOther.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gui.Controls;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using atd_dkNorm;
using Ninject;
using Ninject.Parameters;
using Ninject.Syntax;
using System;

namespace ValmeVan.Presentation.ViewModel.Details
{
    using ValmeVan.Presentation.ViewModel;
    using ValmeVan.Presentation.ViewModel.Document;
    using Send;	

    public class SecuredObjectsOtherViewModel :
        DetailsBaseViewModel<mgo_ohrobj_other>,
        IDetailsWithKey
    {
        IMainDictionary _dicRepos;
        private IUvdRepository _uvdRepos;
        ISecuredObjectsOtherRepository _objRepos;
        private IWorkersRepository _workRepos;
        private bool _isGroupView;

        public ISecuredObjectsOtherRepository SORepos
        {
            get
            {
                return this._objRepos;
            }
            set
            {
                this._objRepos = value;
            }
        }

        public SelectSecuredObjTypeViewModel SecObjTypeVM { get; private set; }

        /// <summary>
        /// Returns Guid.Empty when nothing is selected. Otherwise it returns the selected record's
        /// UidOhrobj.
        /// </summary>
        public Guid CurrentKey
        {
            get { return SelectedEntity != null ? SelectedEntity.UidOhrobj : Guid.Empty; }
        }

        private List<mgo_slov> _progTypes;
        public List<mgo_slov> SlovProgTypes
        {
            get
            {
                // Reads MainDict, not the _dicRepos field, and keeps only entries with nomsl 7053.
                // The ?? assignment caches the list after the first read, and an empty list is
                // cached too.
                return _progTypes ?? (_progTypes = MainDict.Entities
                    .Where(r => r.nomsl == 7053)
                    .ToList());
            }
        }

        private List<mgo_slov> _slovAO;
        public List<mgo_slov> SlovAO
        {
            get
            {
                if (_slovAO == null)
                {
                    // Same pattern as the other district lists. Districts with an empty Guid are
                    // dropped, the rest are sorted by name_ao, and the Guid string is the key.
                    var q = _uvdRepos.Entities.Where(w => w.UidUvd != Guid.Empty).OrderBy(w => w.name_ao);
                    var l = new List<mgo_slov>();
                    foreach (var r in q)
                    {
                        l.Add(new mgo_slov { rdesc = r.UidUvd.ToString(), rdescf = r.name_ao });
                    }
                    _slovAO = l;
                }
                return _slovAO;
            }
        }

        private List<mgo_slov> _slovOhrObjTip;
        public List<mgo_slov> SlovOhrObjTip
        {
            get
            {
                if (_slovOhrObjTip == null)
                {
                    // Takes every type record with no filter or ordering. icode is the key and
                    // namekrat is the display text.
                    var q = _soTypeRepository.Entities;
                    var l = new List<mgo_slov>();
                    foreach (var r in q)
                    {
                        l.Add(new mgo_slov { rdesc = r.icode, rdescf = r.namekrat });
                    }
                    _slovOhrObjTip = l;
                }
                return _slovOhrObjTip;
            }
        }

		#region Status

		private List<mgo_slov> _slovStatus;

		public List<mgo_slov> SlovStatus
		{
			get
			{
				// Sorts by rdesc before filtering to nomsl 7035, so the cached list is in rdesc
				// order.
				return _slovStatus ?? (_slovStatus = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7035).ToList());
			}
		}

		#endregion

		private List<mgo_slov> _slovInspector;
        public List<mgo_slov> SlovInspector
        {
            get
            {
                if (_slovInspector == null)
                {
                    // Lists only workers with a login, sorted by f. Here the display text comes
                    // from GetFamIO.
                    var q = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var l = new List<mgo_slov>();
                    foreach (var r in q)
                    {
                        l.Add(new mgo_slov { rdesc = r.login, rdescf = r.GetFamIO() });
                    }
                    _slovInspector = l;
                }
                return _slovInspector;
            }
        }

		ISecuredObjectsTipRepository _soTypeRepository;

        public SecuredObjectsOtherViewModel(
            ISecuredObjectsOtherRepository objRepos,
			IMainDictionary dicRepos,
            IUvdRepository uvdRepos,            
            IWorkersRepository workRepos,
			ISecuredObjectsTipRepository soTypeRepository
			)
            : base(objRepos)
        {


            _dicRepos = dicRepos;
            _uvdRepos = uvdRepos;
            this._objRepos = objRepos;
            _workRepos = workRepos;
			_soTypeRepository = soTypeRepository;
            
            // In design mode the locator is not looked up. If the "Locator" resource is missing or
            // is not a ViewModelLocator, SecObjTypeVM stays null, and ClearFilters checks for
            // that.
            if (!IsInDesignMode)
            {
                var locator = Application.Current.Resources["Locator"] as ViewModelLocator;
                if (locator != null)
                {
                    SecObjTypeVM = locator.SelectSecuredObjType;
                }
            }
        }

        public override void ClearFilters()
        {
            base.ClearFilters();
            // Setting these four flags to false makes ApplyFilter ignore them.
            MainFilter.pr_pultohr = false;
            MainFilter.proruzh = false;
            MainFilter.pr_video = false;
            MainFilter.pr_knopka = false;

            if (SecObjTypeVM != null)
            {
                SecObjTypeVM.SelectedItem = null;
            }
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            _isGroupView = false;
            // Only filterAll is passed to the base. The field filtering for this entity is done
            // below.
            base.ApplyFilter(false);

            var entities = AllEntitiesQuery;

            // The district restriction applies only to a parent view outside all-database mode. If
            // the app has no CurrentUvd, uidUvd stays Guid.Empty, so only records with an empty
            // UidUvd match.
            if (IsParentView)
            {
                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                {
                    // фильтр пока только по ао
                    // для суперадмина фильтр выключать
                    var uidUvd = Guid.Empty;
                    if (((App)Application.Current).CurrentUvd != null)
                    {
                        uidUvd = ((App)Application.Current).CurrentUvd.UidUvd;
                    }
                    entities = entities.Where(i => i.UidUvd == uidUvd);
                }
                else
                {
                    if (!filterByFields)
                    {
                        entities = entities.Where(i => i != null);
                    }
                }
            }

            if (filterByFields)
            {
                // Text filters match substrings, except oruzh and pr_finans, which need an exact
                // match. A flag filters only when it is true: pr_video true keeps records with
                // pr_video true, while false keeps every record.
                entities = entities.Where(i =>
                    (string.IsNullOrEmpty(MainFilter.nameobj) || i.nameobj.Contains(MainFilter.nameobj))
                    && (string.IsNullOrEmpty(MainFilter.AdresObj) || i.AdresObj.Contains(MainFilter.AdresObj))
                    && (string.IsNullOrEmpty(MainFilter.UlName) || i.UlName.Contains(MainFilter.UlName))
                    && (string.IsNullOrEmpty(MainFilter.UlOlrr) || i.UlOlrr.Contains(MainFilter.UlOlrr))
                    && (MainFilter.pr_pultohr == false || i.pr_pultohr == MainFilter.pr_pultohr)
                    && (MainFilter.pr_video == false || i.pr_video == MainFilter.pr_video)
                    && (MainFilter.pr_knopka == false || i.pr_knopka == MainFilter.pr_knopka)
                    && (MainFilter.proruzh == false || i.proruzh == MainFilter.proruzh)
                    && (string.IsNullOrEmpty(MainFilter.oruzh) || i.oruzh == MainFilter.oruzh)
                    && (string.IsNullOrEmpty(MainFilter.pr_finans) || i.pr_finans == MainFilter.pr_finans)
                    && (string.IsNullOrEmpty(MainFilter.rejim) || i.rejim.Contains(MainFilter.rejim))
                    && (string.IsNullOrEmpty(MainFilter.NumZay) || i.NumZay.Contains(MainFilter.NumZay))
                    && (string.IsNullOrEmpty(MainFilter.NumVhod) || i.NumVhod.Contains(MainFilter.NumVhod))
                );

                // A pr_status of 0 means no status filter.
                if (MainFilter.pr_status != 0)
                {
                    entities = entities.Where(i => i.pr_status == MainFilter.pr_status);
                }
                // Each date pair is inclusive and its bounds are independent. The pairs map as
                // follows: the Status pair checks DateStatus, Priem checks dateot, plain DateFrom
                // and DateTo check datedo, and DateAdd checks DateAdd.
                if (AdvancedFilter.DateFromStatus.HasValue)
                {
                    entities = entities.Where(c => c.DateStatus >= AdvancedFilter.DateFromStatus);
                }
                if (AdvancedFilter.DateToStatus.HasValue)
                {
                    entities = entities.Where(c => c.DateStatus <= AdvancedFilter.DateToStatus);
                }

                if (AdvancedFilter.DateFromPriem.HasValue)
                {
                    entities = entities.Where(c => c.dateot >= AdvancedFilter.DateFromPriem);
                }
                if (AdvancedFilter.DateToPriem.HasValue)
                {
                    entities = entities.Where(c => c.dateot <= AdvancedFilter.DateToPriem);
                }

                if (AdvancedFilter.DateFrom.HasValue)
                {
                    entities = entities.Where(c => c.datedo >= AdvancedFilter.DateFrom);
                }
                if (AdvancedFilter.DateTo.HasValue)
                {
                    entities = entities.Where(c => c.datedo <= AdvancedFilter.DateTo);
                }


                if (MainFilter.ProgType.HasValue)
                {
                    entities = entities.Where(i => i.ProgType == MainFilter.ProgType);
                }

                if (AdvancedFilter.DateAddFrom.HasValue)
                {
                    entities = entities.Where(c => c.DateAdd >= AdvancedFilter.DateAddFrom);
                }
                if (AdvancedFilter.DateAddTo.HasValue)
                {
                    entities = entities.Where(c => c.DateAdd <= AdvancedFilter.DateAddTo);
                }

            }

			// The tab filter is applied after the field filters. If they conflict, for example
			// pr_status 2 with "FirstSelectedTag", the result is empty. Any other tag leaves the
			// query unchanged.
			switch (SelectedSelectorTag)
			{
				case "FirstSelectedTag":
					// действующие
					entities = entities.Where(i => i.pr_status == 1);
					break;
				case "DataGrid_Arc":
					//проекты
					entities = entities.Where(i => i.pr_status == 3);
					break;
			}

            entities =
                entities.OrderBy(i => i.nameobj);

            // The query runs here, and its result replaces the whole collection.
            EntityItems = new ObservableCollection<mgo_ohrobj_other>(entities);
        }

        public override void DeleteEntity()
        {
            base.DeleteEntity();
        }

        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // Creating a record also requires a parent view, even when the base check allows it.
            return base.CanCreateItem(allowCreateForAdmin) && IsParentView;
        }

        public override void SelectedEntitiesChanged()
        {
            base.SelectedEntityChanged();

            // ToList stores a separate copy of the current selection on the App. A null selection
            // clears the stored value.
            if (SelectedEntities != null)
            {
                var app = ((App) Application.Current);
                app.SelectedSecuredObjectsOther = SelectedEntities.ToList();
            }
            else
            {
                ((App) Application.Current).SelectedSecuredObjectsOther = null;
            }
        }
    }


}
