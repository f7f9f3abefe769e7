/*
 * Stores mgo_kxo_or records through CrudRepository. Saving requires UidKxo and assigns UidKxoor
 * when it is empty. ChangeStatus records the status and audit fields, then saves through the same
 * override.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository.Concrete
{
	/// <summary>
	/// Репозиторий хранилища оружий
	/// </summary>
	public class WeaponsRepository : CrudRepository<mgo_kxo_or>, IWeaponsRepository
	{
		public override void AddOrUpdateEntity(mgo_kxo_or entity)
		{
			if (entity.UidKxo == Guid.Empty)
			{
				throw new Exception("Не заполнен ключ родителя");
			}
			if (entity.UidKxoor == Guid.Empty)
			{
				entity.UidKxoor = Guid.NewGuid();
			}
			base.AddOrUpdateEntity(entity);
		}

		public IQueryable<mgo_kxo_or> GetWeaponsForDocument(Guid docId)
		{
			var dc = (BellatorContext)Context;
			// Joins mgo_dg rows to records on UidKxoor for one document; the results are
			// untracked.
			return (from dg in dc.mgo_dg
					from gun in dc.mgo_kxo_or
					where dg.UidKxoor == gun.UidKxoor && dg.uidoc == docId
					select gun).AsNoTracking();
		}

		public void ChangeStatus(mgo_kxo_or entity, StatusData data)
		{
			entity.datedo = data.StatusDateDo;
			entity.sostor = data.Status;
			entity.DateStatus = DateTime.Now;
			entity.LoginStatus = data.LoginStatus;
			entity.FioStatus = Services.ProgramContext.CurrentUser.GetFamIO();
			entity.ProgType = (short)Services.ProgramContext.ProgramType;

			// datedo was already set from StatusDateDo above, so status 0 overrides it with null.
			if (data.Status == 0)
			{
				entity.datedo = null;
			}
			AddOrUpdateEntity(entity);
		}
    }
}
