/*
 * Shows a read-only list of notification records, newest first and grouped by type within each
 * date. ApplyFilter starts from the base query and can narrow it by text, unit, login and
 * notification type before it replaces EntityItems. The unit and inspector lists are read from
 * repositories on first access, and the notification-type list is a fixed set of keys. All three
 * are then cached. ExecuteTasksCommand runs ExchangeService.StartAllTasks, and NoRegionalDb
 * exposes the inverse of DatabaseHelper.IsRegionalDb for binding. Create, edit and delete are
 * always refused.
 */
using System;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using System.Linq;
using ValmeVan.Domain.Repository;
using System.Collections.Generic;
using ValmeVan.Domain.Helpers;
using ValmeVan.Presentation.Services;

namespace ValmeVan.Presentation.ViewModel.Details
{
    public class MgoNotificationsViewModel : DetailsBaseViewModel<mgo_notifications>
    {
        private IMgoNotificationsRepository _repository;
        private IWorkersRepository _workRepos;
        private IUvdRepository _uvdRepos;
        private RelayCommand _executeTasksCommand;
        /// <summary>
        /// Lazily filled caches; null means "not built yet", and once built a list is never
        /// refreshed for this instance.
        /// </summary>
        private List<mgo_slov> _slovAo;
        private List<mgo_slov> _slovInspector;
        private List<mgo_slov> _slovNotificationType;

        /// <summary>
        /// True when DatabaseHelper.IsRegionalDb is false; it is re-read on every get, so it
        /// follows the helper's current value.
        /// </summary>
        public bool NoRegionalDb => !DatabaseHelper.IsRegionalDb;

        /// <summary>
        /// Выполнить процесоры и формирование уведомилений и запросов
        /// </summary>
        public RelayCommand ExecuteTasksCommand =>
            _executeTasksCommand ?? (_executeTasksCommand = new RelayCommand(() => ExchangeService.StartAllTasks()));

        /// <summary>
        /// Справочник территориальных управлений
        /// </summary>
        public List<mgo_slov> SlovAo
        {
            get
            {
                if (_slovAo == null)
                {
                    // Units with an empty UidUvd are left out, so Guid.Empty can mean "any unit"
                    // in the filter.
                    var q = _uvdRepos.Entities.Where(u => u.UidUvd != Guid.Empty).OrderBy(u => u.name_ao);
                    var result = new List<mgo_slov>();
                    foreach (var e in q)
                    {
                        // The key is the unit Guid as text, and the display text is name_ao,
                        // sorted by name_ao.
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
                    // Only workers with a login are included, because login is the value matched
                    // against a notification's Login.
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
        /// Справочник видов пакетных оповещений
        /// </summary>
        public List<mgo_slov> SlovNotificationType
        {
            get
            {
                if (_slovNotificationType == null)
                {
                    // A fixed list in which rdesc is the key used by the NotificationType filter
                    // and rdescf is the text shown; its order here is the order shown.
                    var result = new List<mgo_slov>();
                    result.Add(new mgo_slov { rdesc = "!!!", rdescf = "!!! ИТОГОВАЯ информация по всем ЮЛ" });
                    result.Add(new mgo_slov { rdesc = "CheckCountGuns", rdescf = "Нарушены нормы обесп. служ. оружием (1 ед. на 2 охр.)" });
                    result.Add(new mgo_slov { rdesc = "CheckKontrOtstrel", rdescf = "Нарушен срок контрольного отстрела" });
                    result.Add(new mgo_slov { rdesc = "CheckEmploeesObjects", rdescf = "Нарушено соответствие: 1 объект - 2 охранника" });
                    result.Add(new mgo_slov { rdesc = "CheckRezultProvUl", rdescf = "Составлено 2 и более протокола об адм. нарушении" });
                    result.Add(new mgo_slov { rdesc = "CheckEmployeesNeyavka", rdescf = "Кол-во сотр. c истекшим сроком ПП (НЕЯВКА)" });
                    result.Add(new mgo_slov { rdesc = "CheckEmployeesPpOneMonth", rdescf = "Кол-во сотр. с окончанием срока ПП через 1 месяц" });
                    result.Add(new mgo_slov { rdesc = "CheckEmployeesRegistration", rdescf = "Кол-во сотр. в статусе Оформление" });
                    result.Add(new mgo_slov { rdesc = "CheckEmployeesNoRank", rdescf = "Кол-во сотр. без квалификации" });
                    result.Add(new mgo_slov { rdesc = "CheckPassport", rdescf = "Кол-во сотр. без паспорта" });
                    result.Add(new mgo_slov { rdesc = "CheckBackupSetup", rdescf = "Проверка настройки резервного копирования" });
                    _slovNotificationType = result;
                }
                return _slovNotificationType;
            }
        }

        /// <summary>
        /// Stores the dependencies only and does not run a query.
        /// </summary>
        public MgoNotificationsViewModel(IMgoNotificationsRepository repository, IWorkersRepository workRepos, IUvdRepository uvdRepos)
            : base(repository)
        {
            _repository = repository;
            _workRepos = workRepos;
            _uvdRepos = uvdRepos;
        }

        /// <summary>
        /// Примение фильтра
        /// </summary>
        /// <param name="filterAll">Если равен <b>true</b> - показываем все записи в текущем контексте</param>
        /// <param name="filterByFields">Фильтровать по полям фильтра или без фильтра</param>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // The base is called with both flags false regardless of the arguments, and
            // AllEntitiesQuery is taken after it.
            base.ApplyFilter(false, false);
            var selectItem = AllEntitiesQuery;

            if (filterByFields)
            {
                // Empty filter values disable their condition; a type key matches when it appears
                // in either the type name or the text, so choosing "CheckPassport" keeps
                // notifications whose NotificationTypeName or NotificationText contains
                // "CheckPassport".
                selectItem = selectItem.Where(
                       i =>
                                 (string.IsNullOrEmpty(MainFilter.NotificationText) || i.NotificationText.Contains(MainFilter.NotificationText))
                           && (AdvancedFilter.UidUvd == Guid.Empty || i.UidUvd == AdvancedFilter.UidUvd)
                           && (string.IsNullOrEmpty(MainFilter.Login) || i.Login == MainFilter.Login)
                           && (string.IsNullOrEmpty(AdvancedFilter.NotificationType) || i.NotificationTypeName.Contains(AdvancedFilter.NotificationType) || i.NotificationText.Contains(AdvancedFilter.NotificationType))
                  );
            }

            // Newest dates come first, and notifications with the same Date value are then ordered
            // by type name.
            selectItem = selectItem.OrderByDescending(n => n.Date).ThenBy(n => n.NotificationTypeName);
            // Running the query here materializes it into a new collection that replaces the old
            // one.
            EntityItems = new System.Collections.ObjectModel.ObservableCollection<mgo_notifications>(selectItem);
        }

        /// <summary>
        /// Определяет, можно ли создавать новый объект
        /// </summary>
        /// <returns></returns>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // Always false, even for an administrator.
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
