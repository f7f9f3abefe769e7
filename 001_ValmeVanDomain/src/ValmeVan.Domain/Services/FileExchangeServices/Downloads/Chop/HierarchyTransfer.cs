/*
 * Adds a UVD record and its child rows (workers, addresses, documents and notes) from ChopData
 * through the unit of work, skipping rows that already exist. It also supplies two fixed
 * table-name lists. The Bellator list is the Chop list without mgo_uvd, mgo_workers and
 * mgo_docset, in the same order; Download uses it to build its history table list.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class HierarchyTransfer
    {
        private readonly IUnitOfWork _unitOfWork;

        public HierarchyTransfer(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }


        /// <summary>
        /// A non-null dbName switches the unit of work's database before querying. Null keeps the
        /// current one.
        /// </summary>
        public void AddBellatorToDb(ChopData data, string dbName=null)
        {
            if(dbName != null)
                _unitOfWork.ChangeDatabase(dbName);

            // Existence is checked by UidUvd only. Commit runs even when nothing was added.
            var isExists = _unitOfWork.UvdRepos.Entities.FirstOrDefault(u => u.UidUvd == data.Uvd.UidUvd) != null;
            if(!isExists)
                _unitOfWork.UvdRepos.AddNoSave(data.Uvd);

            _unitOfWork.Commit();
        }

        public void AddBellatorChildDataToDb(ChopData data, string dbName=null)
        {
            if (dbName != null)
                _unitOfWork.ChangeDatabase(dbName);

            // Null child lists are treated as empty. All additions are saved by the single Commit
            // at the end.
            foreach (var worker in data.Users ?? new List<mgo_workers>())
            {
                // A worker is skipped if either its uid or its login already exists. A new uid
                // with a taken login is not added.
                var isExistsId = _unitOfWork.WorkersRepos.Entities.FirstOrDefault(w => w.uid == worker.uid || w.login == worker.login) != null;
                if (!isExistsId)
                    _unitOfWork.WorkersRepos.AddNoSave(worker);
            }

            foreach (var addr in data.UvdAddresses ?? new List<mgo_address>())
            {
                // An address counts as present if UidAddr matches, or if ParentUid, tip and dateot
                // all match an existing row.
                var isExists = _unitOfWork.AddrRepos.Entities
                    .FirstOrDefault(w => w.UidAddr == addr.UidAddr || (w.ParentUid == addr.ParentUid && w.tip == addr.tip && w.dateot==addr.dateot)) != null;

                if (!isExists)
                    _unitOfWork.AddrRepos.AddNoSave(addr);
            }

            foreach (var doc in data.UvdDocs ?? new List<mgo_doc>())
            {
                var isExistsId = _unitOfWork.DocsRepos.Entities.FirstOrDefault(w => w.uidoc == doc.uidoc) != null;
                if (!isExistsId)
                    _unitOfWork.DocsRepos.AddNoSave(doc);
            }

            foreach (var prim in data.UvdPrims ?? new List<mgo_prim>())
            {
                var isExists = _unitOfWork.AnnotationsRepos.Entities.FirstOrDefault(w => w.UidPrim == prim.UidPrim) != null;
                if (!isExists)
                    _unitOfWork.AnnotationsRepos.AddNoSave(prim);
            }

            _unitOfWork.Commit();
        }


        /// <summary>
        /// Returns a new list on each call, so callers may change it without affecting other
        /// callers.
        /// </summary>
        public static List<string> GetTablesForChopDownload()
        {
            return new List<string>()
            {
                "mgo_uvd",
                "mgo_workers",
                "mgo_docset",
                "mgo_ul",
                "mgo_address",
                "mgo_doc",
                "mgo_kli",
                "mgo_kxo",
                "mgo_uch",
                "mgo_services",
                "mgo_ohrobj",
                "mgo_kxo_or",
                "mgo_dd",
                "mgo_dg",
                "mgo_dh",
                "mgo_dk",
                "mgo_po",
                "mgo_ohrobj_or",
                "mgo_plata_doc",
                "mgo_prim",
                "mgo_docrekv",
            };
        }

        public static List<string> GetTablesForBellatorDownload()
        {
            return new List<string>()
            {

                "mgo_ul",
                "mgo_address",
                "mgo_doc",
                "mgo_kli",
                "mgo_kxo",
                "mgo_uch",
                "mgo_services",
                "mgo_ohrobj",
                "mgo_kxo_or",
                "mgo_dd",
                "mgo_dg",
                "mgo_dh",
                "mgo_dk",
                "mgo_po",
                "mgo_ohrobj_or",
                "mgo_plata_doc",
                "mgo_prim",
                "mgo_docrekv",
            };
        }
    }
}
