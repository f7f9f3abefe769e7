using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Фасад для операций с клиентами (экзаменуемыми).
    /// </summary>
    public class ClientsFacade
    {
        /// <summary>
        /// Репозиторий клиентов.
        /// </summary>
        private IClientsRepository _clientsRepos;

        public ClientsFacade(IClientsRepository clientsRepos)
        {
            _clientsRepos = clientsRepos;
        }

        /// <summary>
        /// Сохраняет исправленные данные клиента
        /// </summary>
        /// <param name="client">Клиент</param>
        /// <param name="countChangedFields">Количество измененных полей ФИО</param>
        public void ChangeClient(mgo_clients client, int countChangedFields)
        {
            if (client == null || countChangedFields == 0) return;
            _clientsRepos.AddOrUpdateEntity(client);
        }
    }
}
