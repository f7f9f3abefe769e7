/*
 * Generic Entity Framework repository for one entity type T over a single DbContext; callers may
 * replace the context through Context, which keeps the context and its DbSet paired. Entities are
 * found by their key values via EntityKeyHelper and DbSet.Find. Adds and updates go through
 * AddNoSave and UpdateNoSave, which only stage changes, and the public AddOrUpdate methods then
 * call SaveChanges once. AddOrUpdateEntity also writes add or update history through repositories
 * resolved from InjectionKernelHelper, while AddOrUpdateEntityNoHistory skips that step. Deletion
 * checks availability through DeleteFacade, builds a history record from the still-present entity,
 * removes the entity and then stores the record.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository.Abstract;
using ValmeVan.Domain.Services;
using EntityState = System.Data.Entity.EntityState;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class CrudRepository<T> : ICrudRepository<T> where T : class
    {
        /// <summary>
        /// Context used by every query and save. It is assigned only through the Context setter, so
        /// _dbSet is always rebuilt with it.
        /// </summary>
        private DbContext _dc;

        private IDbSet<T> _dbSet;

        public IDbSet<T> DbSet
        {
            get { return _dbSet; }
        }

        public bool LazyLoadingEnabled
        {
            // Reads and writes the flag on the context's configuration, so the change is seen by
            // any code that shares this context.
            get { return _dc.Configuration.LazyLoadingEnabled; }
            set
            {
                _dc.Configuration.LazyLoadingEnabled = value;
            }
        }


        /// <summary>
        /// Loads the stored version of originalEntity by its keys and detaches it so the context
        /// stops tracking it. It then passes the result to EntityKeyHelper.ClearKeys. Lazy loading
        /// is switched off only around the fetch and detach, then restored to its previous value.
        /// </summary>
        public T CopyEntity(T originalEntity)
        {
            var currentLazyLoadingState = LazyLoadingEnabled;
            LazyLoadingEnabled = false;

            var entity= GetEntityByEntity(originalEntity);
            _dc.Entry(entity).State = EntityState.Detached;

            LazyLoadingEnabled = currentLazyLoadingState;

            
            EntityKeyHelper.ClearKeys(entity,_dc);           
            
            return entity;
        }

        public CrudRepository()
        {
            // Obtains a context from DatabaseHelper and assigns it through the setter, so the
            // DbSet exists as soon as the repository is built.
            Context = DatabaseHelper.GetDc("");
        }

        public DbContext Context
        {
            get { return _dc; }
            set
            {
                _dc = value;
                // Replacing the context also replaces _dbSet with the new context's set for T;
                // otherwise queries would keep going to the old context.
                _dbSet = _dc.Set<T>();
            }
        }

        /// <summary>
        /// Набор сущностей  с  Tracking
        /// </summary>
        public IQueryable<T> EntitiesWithTracking
        {
            // Returns the set itself, so entities read here are tracked and changes made to them
            // are picked up by the next SaveChanges.
            get { return _dbSet; }
        }

        /// <summary>
        /// Набор сущностей
        /// </summary>
        public IQueryable<T> Entities
        {
            // AsNoTracking leaves the results unattached. Changes to them persist only when they
            // are passed to a save method, which copies their values onto the tracked instance.
            get { return _dbSet.AsNoTracking(); }
        }

        #region Добавление и обновление

        /// <summary>
        /// Добавляет или обновляет сущность в БД
        /// </summary>
        /// <param name="entity">Сущность</param>
        public virtual void AddOrUpdateEntityNoHistory(T entity)
        {
            // Find checks entities the context already tracks before it queries. The key values
            // come from the passed entity, so an entity whose keys match no row is inserted.
            var existing = GetEntityByEntity(entity);

            if (existing != null)
            {
                //Обновляем
                UpdateNoSave(entity, existing);
            }
            else
            {
                //Добавляем
                AddNoSave(entity);
            }
            // One save covers either branch, because AddNoSave and UpdateNoSave only stage
            // changes.
            _dc.SaveChanges();
        }


        public virtual void AddOrUpdateEntity(T entity)
        {
            var existing = GetEntityByEntity(entity);

            var entType = EntityKeyHelper.GetEntityType(entity).Name;
            if (existing != null)
            {
                //Обновляем
                var updated = UpdateNoSave(entity, existing);
                // Called after UpdateNoSave has copied the new values onto the tracked entity.
                // Update history is written only when this returns at least one field.
                var updatedFields=new RepositoryHelper().GetUpdatedFields(existing, _dc);
                if (updatedFields.Any())
                {
                    var uhr = InjectionKernelHelper.Get<IUpdateHistoryRepository>();
                    uhr.Context = Context;
                    Guid? uidUl = EntityKeyHelper.GetOrganizationLinkKey(updated);
                    // A Guid.Empty link key is stored as null in the history rather than as a
                    // value.
                    if (uidUl==Guid.Empty) {
                        uidUl = null;
                    }
                    // Keys and key names are each joined with commas; for example, key values 5
                    // and 7 for key columns A and B give "5,7" and "A,B".
                    uhr.EntityUpdated(uidUl
                        , entType
                        , string.Join(",", EntityKeyHelper.GetKeys(updated, _dc))
                        , string.Join(",", EntityKeyHelper.GetKeyNames(updated.GetType(), _dc))
                        , updatedFields);
                }
            }
            else
            {
                //Добавляем
                var added = AddNoSave(entity);
                // History is built from the added instance, whose values were copied from entity,
                // so its keys are the ones the caller supplied.
                var ahr = InjectionKernelHelper.Get<IAddHistoryRepository>();
                ahr.Context = Context;
                Guid? uidUl = EntityKeyHelper.GetOrganizationLinkKey(added);
                if (uidUl == Guid.Empty)
                {
                    uidUl = null;
                }
                ahr.EntityAdded(uidUl
                    , entType
                    , string.Join(",", EntityKeyHelper.GetKeys(added, _dc))
                    , string.Join(",", EntityKeyHelper.GetKeyNames(added.GetType(), _dc)));
            }
            _dc.SaveChanges();
        }


        /// <summary>
        /// Обновление сущности в БД
        /// </summary>
        /// <param name="changedEntity">Сущность с измененными полями</param>
        /// <param name="dbEntity">Сущность из БД</param>
        /// <returns>Обновленная сущность</returns>
        public T UpdateNoSave(T changedEntity, T dbEntity)
        {
            // SetValues copies matching property values from changedEntity onto the tracked
            // dbEntity. The tracked instance, not changedEntity, is returned and later saved.
            _dc.Entry(dbEntity).CurrentValues.SetValues(changedEntity);
            return dbEntity;
        }

        /// <summary>
        /// Добавление сущности в БД
        /// </summary>
        /// <param name="entity">Сущность</param>
        /// <returns>Добавленная сущность</returns>
        public T AddNoSave(T entity)
        {
            //Создадим экземпляр для добавления залипух, настроек EF
            var added = DbSet.Create();
            // The new instance is added before values are copied onto it, because
            // Entry(...).CurrentValues is only available for entities the context tracks. The
            // caller's object itself stays unattached.
            _dbSet.Add(added);
            _dc.Entry(added).CurrentValues.SetValues(entity);
            return added;
        }

        #endregion


        #region Поиск сущности

        /// <summary>
        /// Возвращает сущность по Entity
        /// </summary>
        /// <param name="entity">Сущность</param>
        /// <returns>Сущность из БД</returns>
        public T GetEntityByEntity(T entity)
        {
            object result = null;
            // Null input returns null. Otherwise the entity's key values go to Find, which returns
            // null when no row matches.
            if (entity != null)
            {
                var keys = EntityKeyHelper.GetKeys(entity, _dc);
                result = _dbSet.Find(keys);
            }
            return result as T;
        }

        /// <summary>
        /// Возвращает сущность по ключу
        /// </summary>
        /// <param name="key">Ключ сущности</param>
        /// <returns>Сущность из БД</returns>
        public T GetEntityByKey(object key)
        {
            object result = null;
            // A null key returns null without any lookup.
            if (key != null)
            {
                result = _dbSet.Find(key);
            }
            return result as T;
        }

        #endregion

        #region Удаление сущности

        /// <summary>
        /// Удаляет сущность из БД
        /// </summary>
        /// <param name="uidUl">Сущность для удаления - но обязательно с ключем головной организации</param>
        /// <param name="canDeleteChildItems">функция проверяющая, можно ли удалять дочерние сущности</param>
        /// <returns>Результат удаления</returns>
        public string DeleteEntityByKeyWitUidUl(Guid? uidUl, T entity, Predicate<string> canDeleteChildItems = null)
        {
            // The check returns a message, where null or empty means deletion is allowed. That
            // same value is returned, so an empty result tells the caller the delete steps ran.
            var result = InjectionKernelHelper.Get<Facade.DeleteFacade>().CheckDeleteAvailability(entity, uidUl, canDeleteChildItems);
            if (string.IsNullOrEmpty(result))
            {
                // The history record is built before DeleteForever because it reads keys and
                // related names from the entity. It is stored only after the delete has been
                // saved.
                var dh = BeforeEntityDeleted(entity, uidUl);
                DeleteForever(entity);
                EntityDeleted(dh);
            }
            return result;
        }


        /// <summary>
        /// Удаляет сущность из БД
        /// </summary>
        /// <param name="entity">Сущность для удаления</param>
        /// <param name="canDeleteChildItems">функция проверяющая, можно ли удалять дочерние сущности</param>
        /// <returns>Результат удаления</returns>
        public string DeleteEntityByKey(T entity, Predicate<string> canDeleteChildItems = null)
        {
            Guid? uidUl = EntityKeyHelper.GetOrganizationLinkKey(entity);
            // Guid.Empty from GetOrganizationLinkKey is passed on as null, the same normalization
            // used for add and update history.
            return DeleteEntityByKeyWitUidUl(uidUl == Guid.Empty ? null : uidUl, entity, canDeleteChildItems);
        }



        /// <summary>
        /// Начинает удаление сущности. Формируется описание записи удаления и возвращается в виде объекта
        /// </summary>
        /// <param name="entity">Удаляемая сущность</param>
        /// <param name="uidUl">Ключ УЛ-Организации (для формирования исторических данных)</param>
        /// <returns>Запись удаления</returns>
        private mgo_delete_history BeforeEntityDeleted(T entity, Guid? uidUl)
        {
            var finder = new Services.InheritanceFinder();
            var dh = new mgo_delete_history();
            // Each delete record gets a fresh UId. The user and UidUvd fields are filled only when
            // ProgramContext has a current value for them.
            dh.UId = Guid.NewGuid();
            dh.EntityTypeName = EntityKeyHelper.GetEntityType(entity).Name;
            dh.EntityKeys = string.Join(",", EntityKeyHelper.GetKeys(entity, _dc));
            dh.EntityKeyColumns = string.Join(",", EntityKeyHelper.GetKeyNames(entity.GetType(), _dc));
            
            if (ProgramContext.CurrentUvd != null)
            {
                dh.UidUvd = ProgramContext.CurrentUvd.UidUvd;
            }
            if (ProgramContext.CurrentUser != null)
            {
                dh.Login = ProgramContext.CurrentUser.login;
                dh.Fio = ProgramContext.CurrentUser.GetFIO();
            }
            dh.UidUl = uidUl;
            // The entity key is also stored as XML produced by TXmlUtility.Obj2XmlStr, next to the
            // comma-joined key values and names.
            var newKey = CoreT.TXmlUtility.Obj2XmlStr(EntityKeyHelper.GetEntityKey(_dc, entity));
            dh.EntityKey = newKey;
            dh.DeleteData = finder.GetEntityName(entity) + "(" + EntityKeyHelper.GetParentLinkKey(entity) + " - " + finder.GetParentName(entity) + ")";
            // The description is cut to its first 1000 characters; for example, a 1200-character
            // text keeps characters 0 to 999.
            if (dh.DeleteData!=null && dh.DeleteData.Length>1000)
            {
                dh.DeleteData = dh.DeleteData.Substring(0,1000);
            }
            return dh;
        }

        /// <summary>
        /// Сущность удалена. Обрабатываем историю и пр.
        /// </summary>
        /// <param name="dh"></param>
        public virtual void EntityDeleted(mgo_delete_history dh)
        {
            //Сохраняем данные истории
            var hRepository = InjectionKernelHelper.Get<IDeleteHistoryRepository>();
            // The record is stored through the resolved IDeleteHistoryRepository. The method is
            // virtual, so derived repositories may override it.
            hRepository.AddEntity(dh);
        }
        #endregion

        public bool DeleteForever(T entity)
        {
            // Looks up the tracked instance by keys. It returns false with nothing saved when no
            // row matches; otherwise it removes the row and saves at once.
            var entityToDelete = GetEntityByEntity(entity);
            if (entityToDelete == null)
            {
                return false;
            }
            _dbSet.Remove(entityToDelete);
            _dc.SaveChanges();
            return true;
        }
    }
}
