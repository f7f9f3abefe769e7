using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Экзаменуемые (mgo_clients), результаты которых вошли в выбранный протокол
    /// </summary>
    public class ClientsViewModel : DetailsBaseViewModel<mgo_clients>
    {
        private IResultsRepository _resRepos;

        /// <summary>
        /// Выбранный документ (протокол)
        /// </summary>
        public mgo_doc ParentSelectedDoc { get; set; }

        public ClientsViewModel(IClientsRepository repository, IResultsRepository resRepos)
            : base(repository)
        {
            _resRepos = resRepos;
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            if (ParentSelectedDoc != null)
            {
                var protocolId = ParentSelectedDoc.uidoc;
                var listUidCli = _resRepos.Entities.Where(r => r.protocol_id == protocolId).Select(r => r.UidClient).Distinct().ToList();
                query = query.Where(c => listUidCli.Contains(c.UidClient));
            }
            else
            {
                query = query.Where(c => c == null);
            }

            if (filterByFields)
            {
                if (!string.IsNullOrWhiteSpace(MainFilter.f))
                    query = query.Where(c => c.f.StartsWith(MainFilter.f));
                if (!string.IsNullOrWhiteSpace(MainFilter.i))
                    query = query.Where(c => c.i.StartsWith(MainFilter.i));
                if (!string.IsNullOrWhiteSpace(MainFilter.o))
                    query = query.Where(c => c.o.StartsWith(MainFilter.o));
            }

            EntityItems = new ObservableCollection<mgo_clients>(query.OrderBy(c => c.f).ThenBy(c => c.i).ThenBy(c => c.o));
        }

        public override void SelectedEntitiesChanged()
        {
            base.SelectedEntitiesChanged();
            ((App)Application.Current).SelectedClients = SelectedEntities != null ? SelectedEntities.ToList() : null;
        }
    }
}
