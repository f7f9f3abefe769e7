/*
 * Serves a details view of worker records: it filters and orders them, supplies lookup lists, and
 * gates create, delete and password-change actions by the current user's login. ApplyFilter
 * narrows AllEntitiesQuery by MainFilter fields when asked and rebuilds EntityItems ordered by f,
 * i, o. It also copies ProgramContext.CurrentUvd into UidUvd, which CanCreateItem reads, so
 * creation stays blocked until UidUvd is set by a filter pass or from outside.
 */
namespace ValmeVan.Presentation.ViewModel.Details
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using GalaSoft.MvvmLight.Command;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Services;

    public class WorkersViewModel : DetailsBaseViewModel<mgo_workers>
    {
        private List<mgo_slov> _slovUvd;

        private IWorkersRepository _repository;
        
        private IUvdRepository _uvdRepos;

        private List<mgo_slov> _userTip;

        public Guid UidUvd { get; set; }

        /// <summary>
        /// Built once and cached, so later repository changes are not reflected; each entry carries
        /// the UidUvd as a string in rdesc and name_ao in rdescf, ordered by name_ao.
        /// </summary>
        public List<mgo_slov> SlovUvd
        {
            get
            {
                if (_slovUvd == null)
                {
                    var uvdList = _uvdRepos.Entities.OrderBy(w => w.name_ao);
                    var list = new List<mgo_slov>();
                    foreach (var progect in uvdList)
                    {
                        list.Add(
                            new mgo_slov
                                {
                                    rdesc = progect.UidUvd.ToString(), rdescf = progect.name_ao
                                });
                    }

                    _slovUvd = list;
                }

                return _slovUvd;
            }
        }

        public List<mgo_slov> SlovUserTip
        {
            get
            {
                // Cached on first read; only dictionary entries with nomsl 7002 are kept, ordered
                // by rdesc.
                return _userTip ?? (_userTip = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7002).ToList());
            }
        }

        public RelayCommand ChangeUserPasswordCommand { get; private set; }

        public WorkersViewModel(IWorkersRepository repository, IUvdRepository uvdRepos)
            : base(repository)
        {
            this._repository = repository;
            _uvdRepos = uvdRepos;
            AdminCanCreate = true;
            AdminCanEdit = true;
            NoLicenseNeeded = true;

            // Enabled only with a selected worker when the current login is "admin" or equals the
            // selected worker's login.
            ChangeUserPasswordCommand = new RelayCommand(
                () =>
                {
                    ((App)Application.Current).WndManager.ShowChangePasswordDialog(this.SelectedEntity);
                },
                () => SelectedEntity != null && (ProgramContext.CurrentUser.login == "admin" || ProgramContext.CurrentUser.login == this.SelectedEntity.login));
        }


        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // The base is always called with both flags false, so the caller's filterAll value has
            // no effect here.
            base.ApplyFilter(false, false);

            var query = AllEntitiesQuery;
            // With no current uvd, UidUvd keeps whatever value it had before.
            if (ProgramContext.CurrentUvd != null)
            {
                UidUvd = ProgramContext.CurrentUvd.UidUvd;
            }

            if (filterByFields)
            {
                // An empty f filter matches every row; otherwise it is a prefix match, so "Iv"
                // keeps "Ivanov".
                query = query.Where(c => string.IsNullOrEmpty(this.MainFilter.f) || c.f.StartsWith(this.MainFilter.f));

                if (MainFilter.tip.HasValue)
                {
                    query = query.Where(i => i.tip == this.MainFilter.tip);
                }

                if (this.MainFilter.UidUvd.HasValue)
                {
                    query = query.Where(i => i.UidUvd == MainFilter.UidUvd);
                }

            }

            

            // Both branches apply the same ordering.
            switch (this.SelectedSelectorTag)
            {
                case "FirstSelectedTag":
                    {
                        query = query.OrderBy(i => i.f).ThenBy(i => i.i).ThenBy(i => i.o);
                        this.EntityItems = new System.Collections.ObjectModel.ObservableCollection<mgo_workers>(query);
                        break;
                    }
                default:
                    {
                        query = query.OrderBy(i => i.f).ThenBy(i => i.i).ThenBy(i => i.o);
                        this.EntityItems = new System.Collections.ObjectModel.ObservableCollection<mgo_workers>(query);
                        break;
                    }
            }
        }

        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // The argument is ignored; only the "admin" login with a non-empty UidUvd may create.
            return ProgramContext.CurrentUser.login == "admin" && UidUvd != Guid.Empty;
        }

        public override bool CanDeleteItem()
        {
            // The "admin" login may delete any row; other users get the base rule.
            if (ProgramContext.CurrentUser.login == "admin")
            {
                return true;
            }

            return base.CanDeleteItem();
        }
    }
}
