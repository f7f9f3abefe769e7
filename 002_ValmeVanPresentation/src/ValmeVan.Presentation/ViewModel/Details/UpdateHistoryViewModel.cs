/*
 * Shows a read-only, newest-first list of update history records. ApplyFilter takes the base query
 * and can narrow it by info text, unit, login and an inclusive date range before it replaces
 * EntityItems. The SlovAo and SlovInspector lists are built from the unit and worker repositories
 * on first read and then cached. Creating, editing and deleting are all refused.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using System.Linq;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;
using System.Collections.Generic;

namespace ValmeVan.Presentation.ViewModel.Details
{


    /// <summary>
    /// Entity type is mgo_update_history, and the base class receives the same repository stored in
    /// _repository.
    /// </summary>
    public class UpdateHistoryViewModel : DetailsBaseViewModel<mgo_update_history>
    {
        private IUpdateHistoryRepository _repository;
        private IOrganizationsRepository _organizationsRepository;
        private IWorkersRepository _workRepos;
        private IUvdRepository _uvdRepos;
        /// <summary>
        /// Lazily built caches; null means "not yet built", and an empty result is kept as an empty
        /// list.
        /// </summary>
        private List<mgo_slov> _slovAo;
        private List<mgo_slov> _slovInspector;

        /// <summary>
        /// Справочник территориальных управлений
        /// </summary>
        public List<mgo_slov> SlovAo
        {
            get
            {
                if (_slovAo == null)
                {
                    // Empty UidUvd values are skipped, so Guid.Empty can act as "all units" in
                    // AdvancedFilter.UidUvd.
                    var q = _uvdRepos.Entities.Where(u => u.UidUvd != Guid.Empty).OrderBy(u => u.name_ao);
                    var result = new List<mgo_slov>();
                    foreach (var e in q)
                    {
                        // The unit Guid string is the key and name_ao is the display text, ordered
                        // alphabetically.
                        result.Add(new mgo_slov { rdesc = e.UidUvd.ToString(), rdescf = e.name_ao });
                    }
                    _slovAo = result;
                }
                return _slovAo;
            }
        }
        /// <summary>
        /// Справочник инспекторов областных ТУ
        /// </summary>
        public List<mgo_slov> SlovInspector
        {
            get
            {
                if (_slovInspector == null)
                {
                    // Workers without a login are skipped, because login is what a record's Login
                    // is compared with.
                    var q = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var result = new List<mgo_slov>();
                    foreach (var e in q)
                    {
                        result.Add(new mgo_slov { rdesc = e.login, rdescf = e.GetFIO() });
                    }
                    _slovInspector = result;
                }
                return _slovInspector;
            }
        }

        /// <summary>
        /// Команда изменения пароля пользователя
        /// </summary>
        public RelayCommand ChangeUserPasswordCommand
        { get; private set; }


        /// <summary>
        /// Only keeps references and performs no query.
        /// </summary>
        public UpdateHistoryViewModel(IUpdateHistoryRepository repository, IOrganizationsRepository organizationsRepository, IWorkersRepository workRepos, IUvdRepository uvdRepos)
            : base(repository)
        {
            _repository = repository;
            _organizationsRepository = organizationsRepository;
            _workRepos = workRepos;
            _uvdRepos = uvdRepos;
        }

        #region Inner class
        public class DataForView
        {
            public mgo_kli kli { get; set; }
            public mgo_doc d { get; set; }
            public string addr_full { get; set; }
            public mgo_dk dk { get; set; }
        }
        #endregion Inner class

        /// <summary>
        /// Примение фильтра
        /// </summary>
        /// <param name="filterAll">Если равен <b>true</b> - показываем все записи в текущем контексте</param>
        /// <param name="filterByFields">Фильтровать по полям фильтра или без фильтра</param>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // The base runs with both flags false regardless of the arguments passed, and
            // AllEntitiesQuery is read afterwards.
            base.ApplyFilter(false, false);
            var selectItem = AllEntitiesQuery;

            if (filterByFields)
            {
                // Each condition turns off when its filter value is empty or Guid.Empty; for
                // example, Info "address" with no unit or login keeps every record whose Info
                // contains "address".
                selectItem = selectItem.Where(
                       i =>
                                 (string.IsNullOrEmpty(MainFilter.Info) || i.Info.Contains(MainFilter.Info))
                           && (AdvancedFilter.UidUvd == Guid.Empty || i.UidUvd == AdvancedFilter.UidUvd)
                           && (string.IsNullOrEmpty(MainFilter.Login) || i.Login == MainFilter.Login)
                  );

                // The bounds are inclusive and independent, so setting only DateTo keeps
                // everything up to and including that date.
                if (AdvancedFilter.DateFrom != null)
                {
                    selectItem = selectItem.Where(c => c.Date >= AdvancedFilter.DateFrom);
                }

                if (AdvancedFilter.DateTo != null)
                {
                    selectItem = selectItem.Where(c => c.Date <= AdvancedFilter.DateTo);
                }
            }


            // Gives the organizations repository this repository's context, so both use the same
            // one.
            _organizationsRepository.Context = Repository.Context;

            selectItem = selectItem.OrderByDescending(i => i.Date);
            // The query runs here, and its results replace EntityItems with a fresh collection.
            EntityItems = new System.Collections.ObjectModel.ObservableCollection<mgo_update_history>(selectItem);
        }

        /// <summary>
        /// Определяет, можно ли создавать новый объект
        /// </summary>
        /// <returns></returns>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // Always false regardless of allowCreateForAdmin.
            return false;
        }

        /// <summary>
        /// Определяет, можно ли удалить выделенный объект
        /// </summary>
        /// <returns></returns>
        public override bool CanDeleteItem()
        {
            return false;
        }

        /// <summary>
        /// Определяет, можно ли отредактировать выделенный объект
        /// </summary>
        /// <returns></returns>
        public override bool CanEditItem()
        {
            return false;
        }

    }
}
