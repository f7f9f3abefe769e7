/*
 * Holds the detail list of mgo_kxo records, which are organizations' weapon rooms, and the lookup
 * lists used by their editor. The lookup lists are built from repositories and MainDict on first
 * access and then cached. ApplyFilter narrows AllEntitiesQuery by the current organization, the
 * filter fields and the selected grid tab. It then left-joins the employees repository to attach
 * the responsible person, the organization and its uvd before filling EntityItems. The check
 * command, creation, selection and printing all pass through dialogs, facades or services held by
 * App.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Presentation.ViewModel.Details
{
  /// <summary>
  /// Класс модели представления детальной информации о организациях, имеющих КХО(база/производство) 
  /// </summary>
    public class WeaponRoomsViewModel : DetailsBaseViewModel<mgo_kxo>, IDetailsWithKey
    {
        BellatorContext _context;
        IEmployeesRepository _kliRepos;
        IWorkersRepository _workRepos;
        IUvdRepository _uvdRepos;

        /// <summary>
        /// Filled from the dialog's valsl in CreateItem just before base.CreateItem runs.
        /// </summary>
        public short SelectedNewWeapRoomType { get; set; }
        public Guid CurrentKey
        {
            // Returns Guid.Empty while nothing is selected.
            get { return SelectedEntity == null ? Guid.Empty : SelectedEntity.UidKxo; }
        }
        #region Словари
        List<mgo_slov> _slovInspector;
        /// <summary>
        /// Словарь проверяющих
        /// </summary>
        public List<mgo_slov> SlovInspector
        {
            get {
                // Built once on first read and never refreshed. Only workers with a non-null login
                // are included, ordered by f. rdesc carries the login and rdescf the GetFamIO
                // display text.
                if (_slovInspector == null)
                {
                    var query = from w in _workRepos.Entities
                                where w.login != null
                                orderby w.f
                                select w;

                    var list = new List<mgo_slov>();
                    foreach (var w in query)
                    {
                        list.Add(new mgo_slov
                        {
                            rdesc = w.login,
                            rdescf = w.GetFamIO()
                        });
                    }

                    _slovInspector = list;
                }

                return _slovInspector;
            }
        }

        List<mgo_slov> _progTypes;
        /// <summary>
        /// Словарь программ учета
        /// </summary>
        public List<mgo_slov> SlovProgTypes
        {
            // Cached after the first read and filtered by dictionary number only, so archived
            // entries are kept.
            get { return _progTypes ?? (_progTypes = (from r in MainDict.Entities where r.nomsl == 7053 select r).ToList()); }
        }

        List<mgo_slov> _slovStatus;
        /// <summary>
        /// Словарь статусов
        /// </summary>
        public List<mgo_slov> SlovStatus
        {
            // Cached on first read and sorted by rdesc; archived entries are not excluded.
            get { return _slovStatus ?? (_slovStatus = (from s in MainDict.Entities orderby s.rdesc where s.nomsl == 7035 select s).ToList()); }
        }

        List<mgo_slov> _slovTipKxo;
        /// <summary>
        /// Словарь типов КХО
        /// </summary>
        public List<mgo_slov> SlovTipKxo
        {
            // Excludes archived entries, unlike the status and program lists.
            get { return _slovTipKxo ?? (_slovTipKxo = (from s in MainDict.Entities where !s.arc && s.nomsl == 7043 select s).ToList()); }
        }

        List<mgo_slov> _slovAo;
        /// <summary>
        /// Словарь ОУ
        /// </summary>
        public List<mgo_slov> SlovAo
        {
            get {
                // rdesc stores the uvd Guid as a string, so a selected value must be parsed back
                // to compare with UidUvd. Records with an empty Guid are skipped.
                if (_slovAo == null)
                {
                    var query = from u in _uvdRepos.Entities
                                where u.UidUvd != Guid.Empty
                                orderby u.name_ao
                                select u;

                    var list = new List<mgo_slov>();
                    foreach (var u in query)
                    {
                        list.Add(new mgo_slov
                        {
                            rdesc = u.UidUvd.ToString(),
                            rdescf = u.name_ao
                        });
                    }

                    _slovAo = list;
                }
                return _slovAo;
            }
        }

        /// <summary>
        /// The field is static, so the list loaded by the first instance is reused by every later
        /// instance for the life of the process.
        /// </summary>
        static List<mgo_slov> _slovTipOrg;
        /// <summary>
        /// Словарь типов организаций
        /// </summary>
        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                return _slovTipOrg ??
                       (_slovTipOrg =
                        (from o in MainDict.Entities orderby o.rdesc where !o.arc && o.nomsl == 7027 select o).ToList());
            }
        }
        #endregion

        /// <summary>
        /// Проверка данных из ЧОП
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_kxo>> CheckDataFromChopCommand { get; protected set; }

        /// <summary>
        /// Static, so each constructor call replaces the service used by all instances.
        /// </summary>
        static IKxoPrintService _kxoPrintService;

        public WeaponRoomsViewModel(IWeaponRoomsRepository repository, IEmployeesRepository kliRepos, IWorkersRepository workRepos,
            IKxoPrintService kxoPrintService, IUvdRepository uvdRepos, BellatorContext context)
            : base(repository)
        {
            _context = context;

            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _workRepos = workRepos;
            _kxoPrintService = kxoPrintService;

            // After confirmation, StatusFacade checks the related tables first. A non-empty
            // message is shown and nothing else happens. Otherwise WeaponRoomsFacade checks only
            // the items whose ProgType is 1, and the list is reloaded.
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_kxo>>(items =>
            {
                if (((App)Application.Current).WndManager.ShowQuestionMessage("Подтверждение проверки КХО. Продолжить?"))
                {
                    var mess = InjectionKernelHelper.Get<StatusFacade>().CheckDataFromChopInRelatedTables(items);
                    if (string.IsNullOrEmpty(mess))
                    {
                        InjectionKernelHelper.Get<WeaponRoomsFacade>().CheckDataFromChop(items.Where(i => i.ProgType == 1).ToList());
                        ((App) Application.Current).WndManager.ShowInfoMessage("Информация проверена.");
                        ApplyFilter(true, false);
                    }
                    else ((App) Application.Current).WndManager.ShowInfoMessage(mess);
                }
            }, items => ProgramContext.ProgramType == ProgramTypes.Bellator && ProgramContext.CurrentUser.can_full &&
                        !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense && items != null &&
                        items.Count > 0);

            _context = context;
        }

        public override void ClearFilters()
        {
            base.ClearFilters();
            // Both flags are reset after the base reset, so the field filter treats them as "do
            // not filter".
            MainFilter.PrNoBase = false;
            MainFilter.PrSafety = false;
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // The base filter runs first, with false. The list itself is then rebuilt here from
            // AllEntitiesQuery.
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
            {
                // Outside all-database mode, the list is limited to the current organization. When
                // no organization is set, the always-false i == null condition yields an empty
                // list.
                query = ((App)Application.Current).CurrentOrganization != null
                    ? query.Where(i => i.UidUl == ((App)Application.Current).CurrentOrganization.UidUl)
                    : query.Where(i => i == null);
            }
            else
            {
                // In all-database mode, the list stays empty unless a field search was requested.
                query = !filterByFields ? query.Where(i => i == null) : query;
            }
            if (filterByFields)
            {
                // A false flag disables its condition. PrBaseKxo set to true keeps only records
                // whose PrNoBase is false.
                query = query.Where(c => (MainFilter.PrSafety == false || c.PrSafety == MainFilter.PrSafety)
                                         && (MainFilter.PrNoBase == false || c.PrNoBase == MainFilter.PrNoBase)
                                         && (AdvancedFilter.PrBaseKxo == false || !c.PrNoBase));

                if (!string.IsNullOrWhiteSpace(MainFilter.kxo_name))
                {
                    // A leading marker picks the match mode. For example, "!=abc" keeps names that
                    // do not contain "abc", while "==abc" acts the same as plain "abc". Replace
                    // strips every occurrence of the marker, not only a leading one.
                    if (MainFilter.kxo_name.Contains("!="))
                        query = query.Where(i => !i.kxo_name.Contains(MainFilter.kxo_name.Replace("!=", "")));
                    else if (MainFilter.kxo_name.Contains("=="))
                        query = query.Where(i => i.kxo_name.Contains(MainFilter.kxo_name.Replace("==", "")));
                    else query = query.Where(i => i.kxo_name.Contains(MainFilter.kxo_name));
                }

                if (!string.IsNullOrWhiteSpace(AdvancedFilter.NameKrat))
                    query = query.Where(i => i.mgo_ul.namekrat.Contains(AdvancedFilter.NameKrat));

                // A null or 0 value means no filter on the organization type. The status filter
                // below works the same way.
                if (AdvancedFilter.TipOrg.GetValueOrDefault() != 0)
                    query = query.Where(i => i.mgo_ul.tiporg == AdvancedFilter.TipOrg);

                if (AdvancedFilter.StatusOrg.GetValueOrDefault() != 0)
                    query = query.Where(i => i.mgo_ul.pr_status == AdvancedFilter.StatusOrg);

                if (AdvancedFilter.UidUvd != Guid.Empty)
                    query = query.Where(i => i.mgo_ul.UidUvd == AdvancedFilter.UidUvd);

                if (MainFilter.pr_kxo != 0)
                    query = query.Where(i => i.pr_kxo == MainFilter.pr_kxo);
            }

            // Each grid tab maps to one status value: 1, 2 or 3. Any other tag leaves status
            // unfiltered.
            switch (SelectedSelectorTag)
            {
                case "DataGrid_Act":
                    query = query.Where(i => i.pr_status == 1);
                    break;
                case "DataGrid_Registration":
                    query = query.Where(i => i.pr_status == 2);
                    break;
                case "DataGrid_Arc":
                    query = query.Where(i => i.pr_status == 3);
                    break;
                default:
                    break;
            }

            // Points the employees repository at the main repository's context so both sides of
            // the join come from one context.
            _kliRepos.Context = Repository.Context;

            var resultList = new List<mgo_kxo>();
            // A left join, so a weapon room with no matching UidKli is still returned with otv
            // null. Projecting ul and uvd loads them in the same query.
            var joined=(from kxo in query
                    join otv in _kliRepos.Entities on kxo.UidKli equals otv.UidKli into klis
                    from  otv in klis.DefaultIfEmpty()
                    select new { kxo,otv,ul=kxo.mgo_ul,uvd=kxo.mgo_ul.mgo_uvd });

            foreach (var v in joined)
            {
                // The navigation properties are set by hand from the projection, and OtvHran stays
                // null when there is no match.
                v.kxo.OtvHran = v.otv;
                                        v.kxo.mgo_ul = v.ul;
                                        v.kxo.mgo_ul.mgo_uvd = v.uvd;
                resultList.Add(v.kxo);
            }
            // The list is already in memory; wrapping it as a queryable only feeds the
            // ObservableCollection.
            query = resultList.AsQueryable();
            EntityItems = new ObservableCollection<mgo_kxo>(query);
        }

        public override void SelectedEntityChanged()
        {
            // Publishes the selection to App after the base handling so other views can read
            // CurrentWeaponRoom.
            base.SelectedEntityChanged();
  			((App)Application.Current).CurrentWeaponRoom = SelectedEntity;
        }

        public override void CreateItem(int mode)
        {
            // A null result means the dialog was cancelled, and no item is created.
            var res = ((App)Application.Current).WndManager.ShowSelectCreateWeaponRoomDialog();
            if (res != null)
            {
                SelectedNewWeapRoomType = res.valsl;
                base.CreateItem(mode);
            }
        }

        public override mgo_shablons PrintCommandExecute()
        {
            // The base method returns the chosen template or null. Only templates of type 1 are
            // printed here for SelectedEntity, and the template is returned in every case.
            var templateDocx = base.PrintCommandExecute();
            if (templateDocx != null)
            {
                var type = templateDocx.tipshablon;
                const byte kxo = 1;
                if (type == kxo)
                {
                    _kxoPrintService.DocPrint(SelectedEntity, templateDocx);
                }
            }
            return templateDocx;
        }
    }
}
