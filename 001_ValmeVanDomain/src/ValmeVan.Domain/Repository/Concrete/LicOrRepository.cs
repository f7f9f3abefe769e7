/*
 * Saves mgo_lic_or rows only when the parent key UidDoc is set, and generates a Uid when none is
 * given.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

	using System;

	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a LicOrRepository repository.
    /// </summary>
    public class LicOrRepository : CrudRepository<mgo_lic_or>, ILicOrRepository
    {
        public override void AddOrUpdateEntity(mgo_lic_or entity)
        {
            // This check runs first, so a rejected entity is left without a generated Uid.
            if (entity.UidDoc == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.Uid == Guid.Empty)
            {
                entity.Uid = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
