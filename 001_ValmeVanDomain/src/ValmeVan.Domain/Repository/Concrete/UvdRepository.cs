using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class UvdRepository : CrudRepository<mgo_uvd>, IUvdRepository
    {
        public override void AddOrUpdateEntity(mgo_uvd entity)
        {
            if (entity.UidUvd == Guid.Empty)
            {
                entity.UidUvd = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        public string GetNameByKey(Guid uid)
        {
            string result = "";
            var uvd = Entities.FirstOrDefault(e => e.UidUvd == uid);
            if (uvd != null)
            {
                result = uvd.name_uvd;
            }
            return result;
        }

        /// <summary>
        /// Подразделение по ключу (бывший keyovd заменён на UidUvd)
        /// </summary>
        public mgo_uvd GetUvdByKeyOvd(Guid keyOvd)
        {
            return Entities.FirstOrDefault(e => e.UidUvd == keyOvd);
        }
    }
}
