/*
 * Reads and saves address records, each tied to an owner row through ParentUid, with ParentType
 * naming the owner's table. Lookups cast the shared Context to BellatorContext and use
 * AsNoTracking, so the entities they return are not tracked by that context. The uvd for an
 * address is found either directly or through the owning ul's UidUvd. Saves assign a fresh Guid
 * key when the key is empty, and ChangeStatus saves through that same path.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class AddressesRepository : CrudRepository<mgo_address>, IAddressesRepository
    {
        /// <summary>
        /// Получить ответственного за обработку данного адреса УВД
        /// </summary>
        public mgo_uvd GetUvdByAddr(mgo_address addr)
        {
            var result = default(mgo_uvd);
            var context = (BellatorContext)Context;
            // A uvd-owned address holds the uvd key in ParentUid. Any other address goes through
            // GetUlByAddr, and the result stays null when no ul is found.
            if (addr.ParentType == (byte) AddressParent.Uvd)
            {
                result = context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == addr.ParentUid);
            }
            else
            {
                var ul = GetUlByAddr(addr);
                if (ul != null)
                {
                    result = context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == ul.UidUvd);
                }
            }
            return result;
        }

        /// <summary>
        /// Получить юр.лицо по адресу
        /// </summary>
        public mgo_ul GetUlByAddr(mgo_address addr)
        {
            var result = default(mgo_ul);
            var context = (BellatorContext) Context;
            // Kli, Kxo, Ohronnik and Uch owners reach their ul through the mgo_ul navigation
            // property. Any other ParentType, including Uvd, falls through the switch and returns
            // null.
            switch (addr.ParentType)
            {
                case (byte) AddressParent.Kli:
                    result = context.mgo_kli.AsNoTracking().Where(k => k.UidKli == addr.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddressParent.Kxo:
                    result = context.mgo_kxo.AsNoTracking().Where(k => k.UidKxo == addr.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte)AddressParent.Ohronnik:
                    result = context.mgo_ohrobj.AsNoTracking().Where(k => k.UidOhrobj == addr.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte) AddressParent.Uch:
                    result = context.mgo_uch.AsNoTracking().Where(k => k.UidUch == addr.ParentUid).Select(k => k.mgo_ul).FirstOrDefault();
                    break;
                case (byte) AddressParent.Ul:
                    result = context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == addr.ParentUid);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Получить адрес по уникальному ключу
        /// </summary>
        /// <param name="parentUid">гуид родителя</param>
        /// <param name="tip">тип адреса</param>
        /// <param name="dateOt">дата от когда действительный</param>
        /// <returns>адрес</returns>
        public mgo_address GetAddressByUniqueKey(Guid parentUid, short tip, DateTime dateOt)
        {
            // Searches the base Entities set and returns null when no row matches all three
            // fields. dateOt must equal dateot exactly, including the time part.
            return Entities.FirstOrDefault(a => a.ParentUid == parentUid && a.tip == tip && a.dateot == dateOt);
        }

        public override void AddOrUpdateEntity(mgo_address entity)
        {
            // Gives a keyless entity a new Guid before the base save, so callers may pass new
            // addresses without a key.
            if (entity.UidAddr == Guid.Empty)
            {
                entity.UidAddr = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        public void ChangeStatus(mgo_address entity, StatusData data)
        {
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            // Stamped with the local time of this call. The user name and program type come from
            // ProgramContext, not from data.
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (short)ProgramContext.ProgramType;
            // Calls the override above, so an address without a key still gets one here.
            AddOrUpdateEntity(entity);
        }

        /// <summary>
        /// Получить ВСЕ адреса для организации. Все - значит принадлежащие как юр.лицу, так и его объектам охраны, а также оборудованию
        /// </summary>
        public IQueryable<mgo_address> GetAllAdresForOrg(Guid uidUl)
        {
            var context = (BellatorContext) Context;
            // Addresses owned by the ul itself.
            var fromUl = context.mgo_address.Where(adr => adr.ParentUid == uidUl);
            // Each join matches ParentUid against an owner key (kli, ohrobj, kxo or uch) without
            // checking ParentType, and keeps only owners whose UidUl equals uidUl.
            var fromClients = context.mgo_address.Join(context.mgo_kli, adr => adr.ParentUid, kli => kli.UidKli, (adr, kli) => new {adr, kli}).Where(e => e.kli.UidUl == uidUl).Select(e => e.adr);
            var fromGuards = context.mgo_address.Join(context.mgo_ohrobj, adr => adr.ParentUid, oo => oo.UidOhrobj, (adr, oo) => new { adr, oo }).Where(e => e.oo.UidUl == uidUl).Select(e => e.adr);
            var fromPults = context.mgo_address.Join(context.mgo_kxo, adr => adr.ParentUid, kxo => kxo.UidKxo, (adr, kxo) => new { adr, kxo }).Where(e => e.kxo.UidUl == uidUl).Select(e => e.adr);
            var fromUch = context.mgo_address.Join(context.mgo_uch, adr => adr.ParentUid, uch => uch.UidUch, (adr, uch) => new { adr, uch }).Where(e => e.uch.UidUl == uidUl).Select(e => e.adr);
            // Union drops duplicate rows across the five sources. The result is still an
            // unexecuted query, so it runs only when enumerated.
            return fromUl.Union(fromClients).Union(fromGuards).Union(fromPults).Union(fromUch).AsNoTracking();
        }
    }
}
