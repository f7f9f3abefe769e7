using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    /// <summary>
    /// Слушатели (клиенты НОУ)
    /// </summary>
    public class ClientsRepository : CrudRepository<mgo_clients>, IClientsRepository
    {
    }
}
