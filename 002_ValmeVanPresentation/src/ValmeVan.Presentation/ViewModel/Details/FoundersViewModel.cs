/*
 * Supplies the founder records (mgo_uch) for a details view, along with lookup lists for its
 * fields, a check command and printing. ApplyFilter decides which founders EntityItems holds. The
 * lookup lists are built on first read from MainDict, the workers repository or the UVD
 * repository, then cached in fields, so later changes to those sources are not seen. The check
 * command first asks StatusFacade for a message about related tables, and runs FoundersFacade only
 * when that message is empty. Printing passes the chosen template to the print service stored at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Exports;
using ValmeVan.Domain.Exports.UchExport;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Presentation.ViewModel.Details {
    public class FoundersViewModel : DetailsBaseViewModel<mgo_uch>, IDetailsWithKey {

        /// <summary>
        /// Gives Guid.Empty when nothing is selected, so callers always get a key, even for an
        /// empty grid.
        /// </summary>
        public Guid CurrentKey {
            get { return SelectedEntity != null ? SelectedEntity.UidUch : Guid.Empty; }
        }

        public class DataForView {
            public mgo_uch uch { get; set; }

            public mgo_ul ul { get; set; }

            public mgo_uvd uvd { get; set; }

            public string addr_full { get; set; }

            public string addr_full1 { get; set; }
        }

        private static IUchPrintService _uchPrintService;

        private IAddressesRepository _addrRepos;
        private IUvdRepository _uvdRepos;
        private IWorkersRepository _workRepos;

        private List<mgo_slov> _progTypes;
        private List<mgo_slov> _slovInspectorAdd;
        private List<mgo_slov> _slovStatus;
        private List<mgo_slov> _slovTipUrStatus;
        private List<mgo_slov> _slovAO;
        /// <summary>
        /// Static, so the first instance that reads SlovTipOrg fills it, and every later instance
        /// reuses that same list.
        /// </summary>
        private static List<mgo_slov> _slovTipOrg; 

        public List<mgo_slov> SlovProgTypes
        {
            // A null field means the list is not loaded yet; the first read filters MainDict by
            // its nomsl code and keeps the result.
            get { return _progTypes ?? (_progTypes = MainDict.Entities.Where(r=>r.nomsl == 7053).ToList()); }
        }

        public List<mgo_slov> SlovInspectorAdd {
            get {
                if (_slovInspectorAdd == null) {
                    // Only workers with a login are listed; each entry carries the login in rdesc
                    // and the GetFamIO name in rdescf.
                    var logins = _workRepos.Entities.Where(w => w.login != null);
                    var sl_workers = new List<mgo_slov>();

                    foreach (var l in logins) {
                        sl_workers.Add(new mgo_slov { rdesc = l.login, rdescf = l.GetFamIO() });
                    }

                    _slovInspectorAdd = sl_workers;
                }

                return _slovInspectorAdd;
            }
        }

        public List<mgo_slov> SlovStatus {
            get { return _slovStatus ?? (_slovStatus = MainDict.Entities.Where(r => r.nomsl == 7035).ToList()); }
        }

        public List<mgo_slov> SlovTipUrStatus {
            get {
                // A fixed two-entry list, valsl 1 and 2, built once per instance.
                if (_slovTipUrStatus == null) {
                    var list = new List<mgo_slov>();
                    list.Add(new mgo_slov { valsl = 1, rdesc = "Юр. лицо" });
                    list.Add(new mgo_slov { valsl = 2, rdesc = "Физ. лицо" });
                    _slovTipUrStatus = list;
                }
                return _slovTipUrStatus;
            } 
        }

        public List<mgo_slov> SlovAO {
            get {
                if (_slovAO == null) {
                    // Skips UVD rows whose UidUvd is empty and orders by name_ao; the Guid goes
                    // into rdesc as a string.
                    var uvd = _uvdRepos.Entities.Where(w => w.UidUvd != Guid.Empty).OrderBy(w => w.name_ao);
                    var sl_ao = new List<mgo_slov>();

                    foreach (var u in uvd) {
                        sl_ao.Add(new mgo_slov { rdesc = u.UidUvd.ToString(), rdescf = u.name_ao });
                    }

                    _slovAO = sl_ao;
                }
                return _slovAO;
            }
        }

        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                if (_slovTipOrg == null) {
                    // Entries with arc set are excluded; sorting before the filter gives the same
                    // order as sorting after it.
                    _slovTipOrg =
                        MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.arc == false && r.nomsl == 7027).ToList();
                }
                return _slovTipOrg;

            }
        }

        public RelayCommand<ObservableCollection<mgo_uch>> CheckDataFromChopCommand { get; protected set; }

        public FoundersViewModel(
            IFoundersRepository repository,
            IAddressesRepository addrRepos,
            IUvdRepository uvdRepos,
            IUchPrintService uchPrintService,
            IWorkersRepository workRepos
            )
            : base(repository) {

            // The field is static, so each new instance overwrites it, and every instance prints
            // through the service passed most recently.
            _uchPrintService = uchPrintService;
            _addrRepos = addrRepos;
            _uvdRepos = uvdRepos;
            _workRepos = workRepos;

            // The command is enabled only when the program type is Unknown, the user has can_full,
            // is not admin, a license is present, and the collection is non-null and non-empty.
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_uch>>(
                (items) => {
                    if (((App)App.Current).WndManager.ShowQuestionMessage("Подтверждение проверки учредителей. Продолжить?")) {
                        // A non-empty result is shown to the user in place of running the check.
                        var copy_data = InjectionKernelHelper.Get<StatusFacade>().CheckDataFromChopInRelatedTables(items);

                        if (string.IsNullOrEmpty(copy_data)) {
                            // Every item was checked against related tables, but only items with
                            // ProgType 1 go to FoundersFacade.
                            InjectionKernelHelper.Get<FoundersFacade>().
                                CheckDataFromChop(items.Where(i => i.ProgType == 1).ToList());
                            ((App)App.Current).WndManager.ShowInfoMessage("Информация проверена.");

                            // Reloads the grid; with filterByFields false, whole-database mode
                            // yields an empty list.
                            ApplyFilter(true, false);
                        } else {
                            ((App)App.Current).WndManager.ShowInfoMessage(copy_data);
                        }
                    }
                },
                items => ProgramContext.ProgramType == ProgramTypes.Unknown && ProgramContext.CurrentUser.can_full &&
                         ProgramContext.CurrentUser.IsAdmin == false && ProgramContext.HaveLicense &&
                         items != null && items.Count > 0);
        }

        /// <summary>
        /// Учредители текущей организации; в режиме всей базы - только по фильтру полей
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false) {
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn) {
                var org = ((App)App.Current).CurrentOrganization;
                // With no current organization, Guid.Empty is passed as the parent key.
                query = ParentRowsQuery.Founders(query, org != null ? org.UidUl : Guid.Empty);
            } else if (!filterByFields) {
                // Режим всей базы: без фильтров по полям данные не выводятся
                query = query.Where(i => i == null);
            }

            // A new collection replaces the old one, so bindings get a fresh object.
            EntityItems = new ObservableCollection<mgo_uch>(query);
        }

        public override mgo_shablons PrintCommandExecute() {
            var shablon = base.PrintCommandExecute();

            if (shablon != null) {
                // Only template type 1 is printed here; for any other type the template is
                // returned without printing.
                switch (shablon.tipshablon) {
                    case 1:
                        _uchPrintService.DocPrint(SelectedEntity, shablon);
                        break;
                }
            }

            return shablon;
        }
    }
}
