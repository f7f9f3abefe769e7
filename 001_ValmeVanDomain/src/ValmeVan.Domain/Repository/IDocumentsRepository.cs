using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// Documents change status through ICanChangeStatus in addition to CRUD.
    /// </summary>
    public interface IDocumentsRepository : ICrudRepository<mgo_doc>, ICanChangeStatus<mgo_doc>
    {
        /// <summary>
        /// сделано для Reports/Passport Report
        /// </summary>
        DbQuery<mgo_doc> DocsWithChilds { get; }

        /// <summary>
        /// данные всех заявок определенного документа ( для получения названий подклассов)
        /// </summary>
        IQueryable<mgo_doc> GetDocsForDocument(Guid docId);

        /// <summary>
        /// данные всех заявок определенной организации
        /// </summary>
        IQueryable<mgo_doc> GetAllDocsForOrg(Guid uidUl);

        /// <summary>
        /// данные всех заявок определенного отдел
        /// </summary>
        IQueryable<mgo_doc> GetAllDocsForUvd(Guid uidUvd);

        /// <summary>
        /// Applies the uvd filter to a query and DbContext the caller already holds. This lets the
        /// filter join an existing query instead of starting a new one.
        /// </summary>
        IQueryable<mgo_doc> GetQueryAllDocsForUvd(Guid uidUvd, IQueryable<mgo_doc> query, System.Data.Entity.DbContext dc);
        /// <summary>
        /// Resolves the mgo_uvd and mgo_ul records linked to a document.
        /// </summary>
        mgo_uvd GetUvdByDoc(mgo_doc doc);
        mgo_ul GetUlByDoc(mgo_doc doc);

        // на данный момент используется для верхней строки в УВО, название не совсем корректно
        mgo_ul GetUlByUiDoc(Guid uidoc);
    }
}
