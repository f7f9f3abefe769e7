/*
 * Edits mgo_uvd records on top of EditorBaseViewModel, adding lookup lists read from
 * BellatorContext. SetCurrentEntity first lets the base load or create the entity. It then gives
 * records with no selection a fresh UidUvd and decides NoHaveChildsInDb from the organization and
 * worker repositories. Next it reloads the OlrrCode list for the entity's region, and only then
 * starts change tracking. SetNameOlrr fills the entity's name and commission fields from the
 * chosen OlrrCode. Whether saving is allowed depends on ProgramContext.ProgramType, and saves of
 * several records go through UpdateMultipleEntities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using GalaSoft.MvvmLight.Command;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public class EditBellatorDivisionsViewModel : EditorBaseViewModel<mgo_uvd>
    {
        /// <summary>
        /// Работник БД.
        /// </summary>
        private IOrganizationsRepository _orgsRepos;
        private IWorkersRepository _workersRepos;
        private BellatorContext _context;

        public const string NoHaveChildsInDbPropertyName = "NoHaveChildsInDb";

        /// <summary>
        /// True when no organization or worker row refers to this record's UidUvd; records opened
        /// with no selection get true without a query.
        /// </summary>
        private bool _nohaveChildsInDb;

        public bool NoHaveChildsInDb
        {
            get
            {
                return _nohaveChildsInDb;
            }

            set
            {
                if (_nohaveChildsInDb == value)
                {
                    return;
                }

                _nohaveChildsInDb = value;
                RaisePropertyChanged(NoHaveChildsInDbPropertyName);
            }
        }

        /// <summary>
        /// Список словаря  RegionCode.
        /// </summary>
        public List<mgo_slov> SlovRegionCode
        {
            get
            {
                // Builds a new list on every read by querying the context again, skipping
                // kodregion "47" and sorting by NameRegionBellator; rdesc holds the code and
                // rdescf the display text.
                var rows = _context.mgo_slovkodregion.Where(w => w.kodregion != "47").OrderBy(o => o.NameRegionBellator);
                var list = new List<mgo_slov>();
                foreach (var row in rows)
                {
                    list.Add(new mgo_slov
                    {
                        rdesc = row.kodregion,
                        rdescf = row.NameRegionBellator,
                    });
                }
                return list;
            }
        }

        public const string SlovOlrrCodePropertyName = "SlovOlrrCode";

        /// <summary>
        /// Stays empty until SetCurrentEntity or FilterSlovOlrrCode calls SetFilterSlovOlrrCode.
        /// </summary>
        private ObservableCollection<mgo_slov> _slovOlrrCode = new ObservableCollection<mgo_slov>();

        public ObservableCollection<mgo_slov> SlovOlrrCode
        {
            get
            {
                return _slovOlrrCode;
            }

            set
            {
                if (_slovOlrrCode == value)
                {
                    return;
                }

                _slovOlrrCode = value;
                RaisePropertyChanged(SlovOlrrCodePropertyName);
            }
        }

        public RelayCommand FilterSlovOlrrCode { get; private set; }

        public RelayCommand SetNameOlrrCommand { get; private set; }

        public EditBellatorDivisionsViewModel(IUvdRepository repository, 
										 IWorkersRepository workersRepos, 
										 IOrganizationsRepository orgsRepos,
										 BellatorContext context)
            : base(repository)
        {
			_orgsRepos = orgsRepos;
			_workersRepos = workersRepos;
            _context = context;
            // The lambdas read CurrentEntity when the command runs, so they act on the entity
            // current at that moment, not the one present at construction.
            FilterSlovOlrrCode = new RelayCommand(() => SetFilterSlovOlrrCode(CurrentEntity.region));
            SetNameOlrrCommand = new RelayCommand(() => SetNameOlrr(CurrentEntity.OlrrCode));
        }

        /// <summary>
        /// Устанавливает словарь кодов ОЛРР по региону
        /// </summary>
        public void SetFilterSlovOlrrCode(string region)
        {
            // The collection is replaced rather than cleared, so the setter raises
            // SlovOlrrCodePropertyName and bound controls pick up the new instance.
            SlovOlrrCode = new ObservableCollection<mgo_slov>();
            // Only rows whose kodregion equals the region are kept, sorted by namekrat; with no
            // match the collection stays empty.
            var list = _context.mgo_slovkodolrr.Where(w => w.kodregion == region).OrderBy(w => w.namekrat);
            foreach (var row in list)
            {
                var item = new mgo_slov
                {
                    rdesc = row.kodolrr,
                    rdescf = row.namekrat,
                };
                SlovOlrrCode.Add(item);
            }
        }

        public void SetNameOlrr(string kodolrr)
        {
            // With several rows sharing a kodolrr, the first returned wins; with none, all four
            // fields become null, and CanExecuteSaveCommandMethod then rejects the record because
            // name_uvd, name_bellator and name_ao must be non-empty.
            mgo_slovkodolrr row = _context.mgo_slovkodolrr.FirstOrDefault(w => w.kodolrr == kodolrr);
            CurrentEntity.name_uvd = row == null ? null : row.namekrat;
            CurrentEntity.name_bellator = row == null ? null : row.namefull;
            CurrentEntity.name_ao = row == null ? null : row.okrug;
            CurrentEntity.ComissionCode = row == null ? null : row.ComissionCode;
        }

        protected override bool CanExecuteSaveCommandMethod()
        {
            // The base permission and license check must pass first; when editing several records,
            // the blank CurrentEntity cannot meet the field rules, so any tracked change is
            // enough.
            if (base.CanExecuteSaveCommandMethod())
            { if (IsMultipleEdit)
                    return ChangedProperties.Count > 0;

                // Under ProgramTypes.Uvd, OlrrCode and ComissionCode are optional; every other
                // program type also requires them. Example: region "77" with names filled but
                // OlrrCode empty saves only under Uvd.
                if (ProgramContext.ProgramType == Domain.Models.Enums.ProgramTypes.Uvd)
                {
                    // UidUvd is non-empty for records opened with no selection because
                    // SetCurrentEntity assigns Guid.NewGuid before this check can run.
                    return CurrentEntity.UidUvd != System.Guid.Empty
                      && !string.IsNullOrEmpty(CurrentEntity.region)
                      && !string.IsNullOrEmpty(CurrentEntity.name_uvd)
                      && !string.IsNullOrEmpty(CurrentEntity.name_bellator)
                      && !string.IsNullOrEmpty(CurrentEntity.name_ao);
                }

                return CurrentEntity.UidUvd != System.Guid.Empty
                 && !string.IsNullOrEmpty(CurrentEntity.region)
                 && !string.IsNullOrEmpty(CurrentEntity.OlrrCode)
                 && !string.IsNullOrEmpty(CurrentEntity.ComissionCode)
                 && !string.IsNullOrEmpty(CurrentEntity.name_uvd)
                 && !string.IsNullOrEmpty(CurrentEntity.name_bellator)
                 && !string.IsNullOrEmpty(CurrentEntity.name_ao);
            }
            return false;
        }

        protected override void SaveCommandMethod()
        {
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
            }
            else
            {
                base.SaveCommandMethod();
            }
        }

        public override void SetCurrentEntity(List<mgo_uvd> selectedKeys, object parentVm)
        {
            // The base call must come first because it replaces CurrentEntity; the key, region and
            // tracking below then apply to the new instance.
            base.SetCurrentEntity(selectedKeys, parentVm);
            if (selectedKeys.Count == 0)
            {
                // Copies also take this branch, so a copy never keeps the prototype's UidUvd.
                CurrentEntity.UidUvd = System.Guid.NewGuid();
                // Only Mode 0 gets region "77"; a copy (Mode 1) keeps the prototype's region.
                if (Mode == 0) //Новая запись
                {
                    CurrentEntity.region = "77";
                }
                NoHaveChildsInDb = true;
            }
            else
            {
				// Count <= 0 means no rows; both repositories must have none for the flag to be
				// true.
				NoHaveChildsInDb = _orgsRepos.Entities.Count(o => o.UidUvd == CurrentEntity.UidUvd) <= 0 &&
                                   _workersRepos.Entities.Count(w => w.UidUvd == CurrentEntity.UidUvd) <= 0;
            }
            SetFilterSlovOlrrCode(CurrentEntity.region);
            // Tracking starts last, so the defaults assigned above never appear in
            // ChangedProperties.
            StartTrackPropertiesChanges();
        }
    }
}
