using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Infrastructure;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// Common base of the repositories here. T is limited to classes, as DbContext sets require.
    /// </summary>
    public interface ICrudRepository<T> where T : class
    {
        /// <summary>
        /// доступность динамической загрузки связанных объектов, для TDocsRepository - DocsWithChilds
        /// </summary>
        bool LazyLoadingEnabled { get; set; }
        /// <summary>
        /// Для UsefulFunctions.TestDatabaseState(DbContext context)
        /// </summary>
        DbContext Context { get; set; }
        IQueryable<T> Entities { get; }
        IQueryable<T> EntitiesWithTracking { get; }
        void AddOrUpdateEntityNoHistory(T entity);
        void AddOrUpdateEntity(T entity);
        T GetEntityByEntity(T entity);
        /// <summary>
        /// key is typed as object, so keys of any type can be passed without a generic overload.
        /// </summary>
        T GetEntityByKey(object key);
        /// <summary>
        /// The result is a string. canDeleteChildItems is optional, so callers that omit it pass a
        /// null predicate.
        /// </summary>
        string DeleteEntityByKey(T entity, Predicate<string> canDeleteChildItems = null);

        /// <summary>
        /// Same as DeleteEntityByKey with an extra uidUl, which may be null.
        /// </summary>
        string DeleteEntityByKeyWitUidUl(Guid? uidUl, T entity, Predicate<string> canDeleteChildItems = null);

        /// <summary>
        /// Takes a ready mgo_delete_history record describing the deletion.
        /// </summary>
        void EntityDeleted(mgo_delete_history dh);
        
        #region Методы которые не вызывают Commit()
        /// <summary>
        /// Создает из существующего элемента - копию, без указания первичного ключа. Ключ указывается в БД при вызове Commit()
        /// </summary>
        /// <param name="originalEntity"></param>
        /// <returns></returns>
        T CopyEntity(T originalEntity);

        /// <summary>
        /// сохраняет данные, но не вызывает Commit()
        /// </summary>
        /// <param name="changedEntity"></param>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        T UpdateNoSave(T changedEntity, T dbEntity);

        /// <summary>
        /// Добавляет элемент в контекст, но не сохраняет изменения (вызвать Commit() или SaveChanges())
        /// </summary>
        T AddNoSave(T entity);
        #endregion

        #region обновление полей в БД
        /// <summary>
        /// Returns a bool, unlike the delete methods above, which return a string.
        /// </summary>
        bool DeleteForever(T entity);
        #endregion

    }
}
