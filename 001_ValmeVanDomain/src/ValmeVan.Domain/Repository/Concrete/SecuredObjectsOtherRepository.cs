/*
 * Manages mgo_ohrobj_other rows. AddOrUpdateEntity rejects an empty parent UidUvd and assigns a
 * new UidOhrobj when it is empty before the base save. ChangeStatus copies status fields from
 * StatusData, stamps the time, user and program type from ProgramContext, and saves through that
 * same override, so the parent check also applies to status changes. GetNameByKey looks a row up
 * by UidOhrobj.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class SecuredObjectsOtherRepository : CrudRepository<mgo_ohrobj_other>, ISecuredObjectsOtherRepository
    {
        public override void AddOrUpdateEntity(mgo_ohrobj_other entity)
        {
            if (entity.UidUvd == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidOhrobj == Guid.Empty)
            {
                entity.UidOhrobj = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        public void ChangeStatus(mgo_ohrobj_other entity, StatusData data)
        {
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            // DateStatus is the local time of this call, while datedo comes from the caller's
            // StatusData.
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            // Reads ProgramContext.CurrentUser directly, so a current user must be set before
            // ChangeStatus is called.
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (short)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);

        }

        public mgo_ohrobj_other GetNameByKey(Guid key)
        {
            mgo_ohrobj_other otherSo = null;
            // Returns the first row whose UidOhrobj matches, or null when none does; the null
            // check and local copy do not change that result.
            var otherSoItem = Entities.FirstOrDefault(e => e.UidOhrobj == key);
            if (otherSoItem != null)
            {
                otherSo = otherSoItem;
            }
            return otherSo;
        }
    }
}
