using System;
using System.Linq;
using ValmeVan.Domain.Entities;


namespace ValmeVan.Domain.Repository.Concrete
{
	public class DkDocumentsRepository : CrudRepository<mgo_dk>, IDkDocumentsRepository
	{

		/// <summary>
		/// Возвращает запись о принадлежности клиента к ведомости накотрой записи о документе. (по ключу документа)
		/// </summary>
		/// <param name="uid">Ключ документа</param>
		public mgo_dk GetDkByUid(Guid uid)
		{
			// Never returns null: when no link matches the document key, an empty mgo_dk is
			// returned, so callers cannot test for null.
			var res = new mgo_dk();
			var dk = Entities.FirstOrDefault(p => p.uidoc == uid);
			if (dk != null) res = dk;
			return res;
		}

		public override void AddOrUpdateEntity(mgo_dk entity)
		{
			if (GetEntityByEntity(entity) == null)
			{
				//Новая запись о принадлежности сотрудника к ведомости
				if (entity.uid == Guid.Empty)
				{
					entity.uid = Guid.NewGuid();
				}
				// A new link is saved only if no row pairs this document with this employee; a
				// duplicate is dropped without error.
				if (Entities.Count(p => p.uidoc == entity.uidoc && p.UidKli == entity.UidKli) == 0)
				{
					base.AddOrUpdateEntity(entity);
				}
			}
			else
			{
				base.AddOrUpdateEntity(entity);
			}
		}

		/// <summary>
		/// Удаление сотрудника из ведомости
		/// </summary>
		/// <param name="parentDocId">Ключ основного документа</param>
		/// <param name="keyKli">Ключ сотрудника</param>
		public string DeleteByDocumentIdAndEmployeeKey(Guid parentDocId, Guid keyKli)
		{
			// An empty string is returned when no such link exists.
			var res = "";
			var dk = Entities.FirstOrDefault(p => p.UidKli == keyKli && p.uidoc == parentDocId);
			if (dk != null)
			{
				res = DeleteEntityByKey(dk);
			}

			return res;

		}
	}
}
