using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Repository.Concrete
{
    /// <summary>
    /// Примечания
    /// </summary>
    public class AnnotationsRepository : CrudRepository<mgo_prim>, IAnnotationsRepository
    {
        public override void AddOrUpdateEntity(mgo_prim entity)
        {
            if (entity.UidPrim == Guid.Empty)
            {
                entity.UidPrim = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        /// <summary>
        /// Получить УВД, к которому относится примечание
        /// </summary>
        public mgo_uvd GetUvdByPrim(mgo_prim prim)
        {
            var result = default(mgo_uvd);
            var context = (BellatorContext)Context;
            if (prim.ParentType == (byte)AddrDocPrimParentTypes.mgo_uvd)
            {
                result = context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == prim.ParentUid);
            }
            else
            {
                var ul = GetUlByPrim(prim);
                if (ul != null)
                {
                    result = context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == ul.UidUvd);
                }
            }
            return result;
        }

        /// <summary>
        /// Получить юр.лицо, к которому относится примечание
        /// </summary>
        public mgo_ul GetUlByPrim(mgo_prim prim)
        {
            var result = default(mgo_ul);
            var context = (BellatorContext)Context;
            switch (prim.ParentType)
            {
                case (byte)AddrDocPrimParentTypes.mgo_kli:
                    result = context.mgo_kli.AsNoTracking().Where(k => k.UidKli == prim.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddrDocPrimParentTypes.mgo_kxo:
                    result = context.mgo_kxo.AsNoTracking().Where(k => k.UidKxo == prim.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddrDocPrimParentTypes.mgo_ohrobj:
                    result = context.mgo_ohrobj.AsNoTracking().Where(k => k.UidOhrobj == prim.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddrDocPrimParentTypes.mgo_uch:
                    result = context.mgo_uch.AsNoTracking().Where(k => k.UidUch == prim.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddrDocPrimParentTypes.mgo_ul:
                    result = context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == prim.ParentUid);
                    break;
            }
            return result;
        }
    }
}
