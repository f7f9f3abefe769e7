/*
 * Shows the service records that belong to the parent key ParentKey, limited to the service types
 * found in dictionary group NomSl. ApplyFilter takes the allowed types from the cached SlovTip and
 * keeps records of those types that belong to ParentKey. It can then narrow them to the single
 * type chosen in MainFilter. With an empty ParentKey the list comes out empty, and editing items
 * is always refused here.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace ValmeVan.Presentation.ViewModel.Details {
    public class ServicesViewModel : DetailsBaseViewModel<mgo_services> {
        private IOrganizationsRepository _orgRepos;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;
        private IMainDictionary _dicRepos;
        private IUvdRepository _uvdRepos;
        private IEmployeesRepository _kliRepos;
        private IWorkersRepository _workRepos;
        private IServicesRepository _servicesRepos;

        public Guid ParentKey { get; set; }
        public object ParentObject { get; set; }
        public short SelectedNewAddrType { get; set; }

        private List<mgo_slov> _slovTip;

        public List<mgo_slov> SlovTip
        {
            get
            {
                // The dictionary is queried only on the first read; later reads return the same
                // list.
                return _slovTip ?? (_slovTip = MainDict.Entities.Where(r => r.nomsl == NomSl).ToList());
            }
        }

        /// <summary>
        /// NomSl selects the dictionary group for SlovTip. Changing it after the first read of
        /// SlovTip has no effect, because the list is already cached.
        /// </summary>
        private int NomSl = 7047;

        public ServicesViewModel(IOrganizationsRepository orgRepos,
                                 IAddressesRepository addrRepos,
                                 IDocumentsRepository docRepos,
                                 IMainDictionary dicRepos,
                                 IUvdRepository uvdRepos,
                                 IEmployeesRepository kliRepos,
                                 IWorkersRepository workRepos,
                                 IServicesRepository servicesRepos)
            : base(servicesRepos) {
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _dicRepos = dicRepos;
            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _workRepos = workRepos;
            _servicesRepos = servicesRepos;
        }


        /// <summary> Применить фильтр </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            base.ApplyFilter(false, false);
            // The allowed tip values are the valsl codes of the dictionary entries, so a record
            // whose tip is not in the dictionary group never appears.
            short[] types = SlovTip.Select(s => s.valsl).ToArray();
            var items = AllEntitiesQuery.Where(i => types.Contains(i.tip));
            if (ParentKey != Guid.Empty) {
                items = items.Where(i => i.UidOhrObj == ParentKey);
            } else {
                // The condition i == null matches no record, so the list is empty when no parent
                // key is set.
                items = items.Where(i => i == null);
            }
            // A MainFilter.tip of 0 means no type was chosen, so all allowed types stay in the
            // list.
            if (filterByFields && MainFilter.tip != 0) {
                items = items.Where(i => i.tip == MainFilter.tip);
            }
            EntityItems = new ObservableCollection<mgo_services>(items);
        }

        /// <summary> Формирование печатной формы </summary>
        public override mgo_shablons PrintCommandExecute() {
            return base.PrintCommandExecute();
        }

        /// <summary>
        /// Returning false disables editing for every service record in this view.
        /// </summary>
        public override bool CanEditItem() {
            return false;
        }
    }
}
