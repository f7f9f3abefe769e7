/*
 * Stores mgo_kli records through CrudRepository with extra key rules and status changes.
 * AddOrUpdateEntity requires UidUl and creates a UidKli when it is empty. ChangeStatus fills the
 * status audit fields from StatusData and ProgramContext, then saves through that same override.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
	public class EmployeesRepository : CrudRepository<mgo_kli>, IEmployeesRepository
	{
		public override void AddOrUpdateEntity(mgo_kli entity)
		{
			// This check comes before key generation, so a record without UidUl is rejected before
			// any UidKli is assigned.
			if (entity.UidUl == Guid.Empty)
			{
				throw new Exception("Не заполнен ключ родителя");
			}
			if (entity.UidKli == Guid.Empty)
			{
				entity.UidKli = Guid.NewGuid();
			}
			base.AddOrUpdateEntity(entity);
		}

		public void ChangeStatus(mgo_kli entity, StatusData data)
		{
			entity.pr_status = data.Status;
			entity.DateStatus = DateTime.Now;
			entity.LoginStatus = data.LoginStatus;
			entity.FioStatus = Services.ProgramContext.CurrentUser.GetFamIO();
			entity.ProgType = (short)Services.ProgramContext.ProgramType;


			// Only statuses 3 and 1 change the datedo fields; any other status leaves them
			// unchanged.
			if (data.Status == 3)
			{
				entity.datedo = data.StatusDateDo;
				entity.datedo_doc = data.OrderNumber;
			}
			else if (data.Status == 1)
			{
				//пришел кли с сервера уволен но нужно вернуть на работу - очищаем даты увольнения
				entity.datedo = null;
				entity.datedo_doc = null;
				entity.stop_cd = null;
				// dateot and dateot_doc change only when both a date and a non-blank order number
				// are given.
				if (data.StatusDateDo != null && !string.IsNullOrWhiteSpace(data.OrderNumber))
				{
					entity.dateot = data.StatusDateDo;
					entity.dateot_doc = data.OrderNumber;
				}
			}
			AddOrUpdateEntity(entity);
		}

		/// <summary>
		/// Получение списка сотрудников для документа
		/// </summary>
		/// <param name="docId">Ключ документа</param>
		public IQueryable<mgo_kli> GetClientsForDocument(Guid docId)
		{
			var dc = (BellatorContext)Context;
			// Joins mgo_dk to mgo_kli on UidKli for one document; AsNoTracking returns detached
			// records, and a duplicate link row yields a duplicate record.
			return (from dk in dc.mgo_dk
					from client in dc.mgo_kli
					where dk.UidKli == client.UidKli && dk.uidoc == docId
					select client).AsNoTracking();
		}

		public mgo_kli GetNameByKey(Guid key)
		{
			mgo_kli res = null;
			var model = Entities.FirstOrDefault(p => p.UidKli == key);
			if (model != null)
			{
				res = model;
			}
			return res;
		}
	}
}
