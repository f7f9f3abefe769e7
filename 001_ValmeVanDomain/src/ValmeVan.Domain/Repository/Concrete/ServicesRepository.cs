namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

	using System;

	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a ServicesRepository repository.
    /// </summary>
    public class ServicesRepository : CrudRepository<mgo_services>, IServicesRepository
    {
        /// <summary>
        /// An existing UidServ is kept. Only an empty one is replaced, and that happens before the
        /// base save.
        /// </summary>
        public override void AddOrUpdateEntity(mgo_services entity)
        {
            // Добавить UidServ, если вдруг не пришел. Без него не работают лицензии.
            if (entity.UidServ == Guid.Empty)
            {
                entity.UidServ = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
