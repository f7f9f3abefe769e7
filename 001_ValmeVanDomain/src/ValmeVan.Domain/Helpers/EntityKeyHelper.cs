using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Ключи сущностей и ссылки на родителя
    /// </summary>
    public static class EntityKeyHelper
    {
        /// <summary>
        /// Ссылка на родителя: сущность -> свойство с ключом родителя, таблица родителя.
        /// У mgo_address, mgo_doc, mgo_prim родитель в ParentUid, его таблица по ParentType (AddrDocPrimParentTypes)
        /// </summary>
        private static readonly Dictionary<string, string[]> ParentLinks = new Dictionary<string, string[]>
        {
            { "mgo_ul", new[] { "UidUvd", "mgo_uvd" } },
            { "mgo_workers", new[] { "UidUvd", "mgo_uvd" } },
            { "mgo_ohrobj_other", new[] { "UidUvd", "mgo_uvd" } },
            { "mgo_docset", new[] { "UidUvd", "mgo_uvd" } },
            { "mgo_uch", new[] { "UidUl", "mgo_ul" } },
            { "mgo_kli", new[] { "UidUl", "mgo_ul" } },
            { "mgo_kxo", new[] { "UidUl", "mgo_ul" } },
            { "mgo_ohrobj", new[] { "UidUl", "mgo_ul" } },
            { "mgo_np", new[] { "UidUl", "mgo_ul" } },
            { "mgo_kxo_or", new[] { "UidKxo", "mgo_kxo" } },
            { "mgo_ohrobj_or", new[] { "UidOhrobj", "mgo_ohrobj" } },
            { "mgo_services", new[] { "UidOhrObj", "mgo_ohrobj" } },
            { "mgo_dd", new[] { "uidoc", "mgo_doc" } },
            { "mgo_dg", new[] { "uidoc", "mgo_doc" } },
            { "mgo_dh", new[] { "uidoc", "mgo_doc" } },
            { "mgo_dk", new[] { "uidoc", "mgo_doc" } },
            { "mgo_po", new[] { "uidoc", "mgo_doc" } },
            { "mgo_docrekv", new[] { "uidoc", "mgo_doc" } },
            { "mgo_plata_doc", new[] { "uidoc", "mgo_doc" } },
            { "mgo_lic_or", new[] { "UidDoc", "mgo_doc" } },
            { "mgo_results", new[] { "UidClient", "mgo_clients" } }
        };

        /// <summary>
        /// Тип сущности (без прокси EF)
        /// </summary>
        public static Type GetEntityType(this object entity)
        {
            return ObjectContext.GetObjectType(entity.GetType());
        }

        /// <summary>
        /// Имена ключевых полей сущности
        /// </summary>
        public static string[] GetKeyNames(Type type, DbContext dc)
        {
            var workspace = ((IObjectContextAdapter)dc).ObjectContext.MetadataWorkspace;
            var edmType = workspace.GetItem<EntityType>(ObjectContext.GetObjectType(type).FullName, DataSpace.OSpace);
            return edmType.KeyMembers.Select(k => k.Name).ToArray();
        }

        /// <summary>
        /// Значения ключевых полей сущности (в порядке ключа)
        /// </summary>
        public static object[] GetKeys(object entity, DbContext dc)
        {
            var type = GetEntityType(entity);
            return GetKeyNames(type, dc).Select(n => type.GetProperty(n).GetValue(entity)).ToArray();
        }

        /// <summary>
        /// Ключ-Guid сущности, Guid.Empty если сущности нет
        /// </summary>
        public static Guid GetGuidKey(this object entity, DbContext dc)
        {
            if (entity == null)
            {
                return Guid.Empty;
            }
            return GetKeys(entity, dc).OfType<Guid>().FirstOrDefault();
        }

        /// <summary>
        /// Очищает ключевые поля (для копии сущности)
        /// </summary>
        public static void ClearKeys(object entity, DbContext dc)
        {
            var type = GetEntityType(entity);
            foreach (var name in GetKeyNames(type, dc))
            {
                var property = type.GetProperty(name);
                property.SetValue(entity, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            }
        }

        /// <summary>
        /// EntityKey сущности (набор сущностей и значения ключа), хранится в mgo_delete_history
        /// </summary>
        public static EntityKey GetEntityKey(DbContext dc, object entity)
        {
            var oc = ((IObjectContextAdapter)dc).ObjectContext;
            var typeName = GetEntityType(entity).Name;
            var container = oc.MetadataWorkspace.GetEntityContainer(oc.DefaultContainerName, DataSpace.CSpace);
            var entitySet = container.BaseEntitySets.First(s => s.ElementType.Name == typeName);
            return oc.CreateEntityKey(entitySet.Name, entity);
        }

        /// <summary>
        /// Ключ родителя сущности, Guid.Empty если родителя нет
        /// </summary>
        public static Guid GetParentLinkKey(object entity)
        {
            string parentTable;
            return GetParentLink(entity, out parentTable);
        }

        /// <summary>
        /// Ключ организации (mgo_ul), к которой относится сущность, Guid.Empty если такой нет
        /// </summary>
        public static Guid GetOrganizationLinkKey<T>(T entity)
        {
            object current = entity;
            while (current != null)
            {
                var ul = current as mgo_ul;
                if (ul != null)
                {
                    return ul.UidUl;
                }
                string parentTable;
                var parentKey = GetParentLink(current, out parentTable);
                if (parentTable == "mgo_ul")
                {
                    return parentKey;
                }
                current = GetEntity(parentTable, parentKey);
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Родитель сущности из БД, null если его нет
        /// </summary>
        internal static object GetParent(object entity)
        {
            string parentTable;
            var parentKey = GetParentLink(entity, out parentTable);
            return GetEntity(parentTable, parentKey);
        }

        private static Guid GetParentLink(object entity, out string parentTable)
        {
            parentTable = null;
            if (entity == null)
            {
                return Guid.Empty;
            }
            var type = GetEntityType(entity);
            string parentProperty;
            string[] link;
            if (ParentLinks.TryGetValue(type.Name, out link))
            {
                parentProperty = link[0];
                parentTable = link[1];
            }
            else if (type.GetProperty("ParentUid") != null && type.GetProperty("ParentType") != null)
            {
                parentProperty = "ParentUid";
                parentTable = ((AddrDocPrimParentTypes)Convert.ToByte(type.GetProperty("ParentType").GetValue(entity))).ToString();
            }
            else
            {
                return Guid.Empty;
            }
            var key = type.GetProperty(parentProperty).GetValue(entity) as Guid?;
            return key ?? Guid.Empty;
        }

        private static object GetEntity(string table, Guid key)
        {
            var type = table == null ? null : typeof(mgo_ul).Assembly.GetType(typeof(mgo_ul).Namespace + "." + table);
            if (type == null || key == Guid.Empty)
            {
                return null;
            }
            using (var dc = DatabaseHelper.GetDc())
            {
                return dc.Set(type).Find(key);
            }
        }
    }
}
