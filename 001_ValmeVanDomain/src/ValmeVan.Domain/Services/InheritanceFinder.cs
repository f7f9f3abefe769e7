using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Наименования сущностей и их родителей (для истории удалений и заголовков окон)
    /// </summary>
    public class InheritanceFinder
    {
        private static readonly Dictionary<string, string> EntityTitles = new Dictionary<string, string>
        {
            { "mgo_uvd", "Подразделение" },
            { "mgo_workers", "Пользователь" },
            { "mgo_ul", "Организация" },
            { "mgo_uch", "Учредитель" },
            { "mgo_kli", "Сотрудник" },
            { "mgo_kxo", "КХО" },
            { "mgo_kxo_or", "Оружие" },
            { "mgo_ohrobj", "Охраняемый объект" },
            { "mgo_ohrobj_or", "Оружие объекта" },
            { "mgo_ohrobj_other", "Объект" },
            { "mgo_services", "Услуга" },
            { "mgo_np", "Норма положенности" },
            { "mgo_address", "Адрес" },
            { "mgo_doc", "Документ" },
            { "mgo_prim", "Примечание" },
            { "mgo_clients", "Слушатель" }
        };

        /// <summary>
        /// Поля с наименованием сущности, в порядке поиска
        /// </summary>
        private static readonly string[] NameProperties = { "namekrat", "name_uvd", "rname", "nameobj", "kxo_name", "orname", "nomdocstr", "addr_full", "prim" };

        /// <summary>
        /// Наименование сущности: что это и как называется
        /// </summary>
        public string GetEntityName(object entity)
        {
            if (entity == null)
            {
                return "";
            }
            var type = EntityKeyHelper.GetEntityType(entity);
            string title;
            if (!EntityTitles.TryGetValue(type.Name, out title))
            {
                title = type.Name;
            }

            string name;
            if (type.GetProperty("f") != null && type.GetProperty("i") != null && type.GetProperty("o") != null)
            {
                name = string.Join(" ", new[] { "f", "i", "o" }.Select(p => type.GetProperty(p).GetValue(entity) as string)).Trim();
            }
            else
            {
                name = NameProperties.Where(p => type.GetProperty(p) != null)
                    .Select(p => System.Convert.ToString(type.GetProperty(p).GetValue(entity)))
                    .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
            }
            return string.IsNullOrWhiteSpace(name) ? title : title + " " + name;
        }

        /// <summary>
        /// Наименование родителя сущности (из БД), пустая строка если родителя нет
        /// </summary>
        public string GetParentName(object entity)
        {
            return GetEntityName(EntityKeyHelper.GetParent(entity));
        }
    }
}
