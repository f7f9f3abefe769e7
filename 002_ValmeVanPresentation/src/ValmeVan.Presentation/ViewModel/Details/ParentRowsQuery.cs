using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Строки списков реестра по родителю - часть их ApplyFilter без WPF (родителя вью модель берет у App или у родительского списка):
    /// вкладка показывает строки текущей организации, дочерний список - строки родителя; нет родителя - нет строк
    /// </summary>
    public static class ParentRowsQuery
    {
        /// <summary>
        /// Адреса родителя (организации, сотрудника, учредителя, КХО, оружия, объекта, подразделения)
        /// </summary>
        public static IQueryable<mgo_address> Addresses(IQueryable<mgo_address> query, Guid parentKey)
        {
            return parentKey != Guid.Empty ? query.Where(i => i.ParentUid == parentKey) : query.Where(i => i == null);
        }

        /// <summary>
        /// Объекты охраны организации
        /// </summary>
        public static IQueryable<mgo_ohrobj> SecuredObjects(IQueryable<mgo_ohrobj> query, Guid uidUl)
        {
            return uidUl != Guid.Empty ? query.Where(i => i.UidUl == uidUl) : query.Where(i => i == null);
        }

        /// <summary>
        /// Документы организации
        /// </summary>
        public static IQueryable<mgo_doc> OrganizationDocuments(IQueryable<mgo_doc> query, Guid uidUl)
        {
            return uidUl != Guid.Empty ? query.Where(i => i.ParentUid == uidUl) : query.Where(i => i == null);
        }

        /// <summary>
        /// Учредители организации
        /// </summary>
        public static IQueryable<mgo_uch> Founders(IQueryable<mgo_uch> query, Guid uidUl)
        {
            return uidUl != Guid.Empty ? query.Where(i => i.UidUl == uidUl) : query.Where(i => i == null);
        }
    }
}
