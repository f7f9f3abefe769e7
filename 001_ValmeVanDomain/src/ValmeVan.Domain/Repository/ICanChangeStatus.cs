/*
 * Generic contract for applying a StatusData change to one entity.
 */
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface ICanChangeStatus<T>
    {
        void ChangeStatus(T entity, StatusData data);
    }
}
