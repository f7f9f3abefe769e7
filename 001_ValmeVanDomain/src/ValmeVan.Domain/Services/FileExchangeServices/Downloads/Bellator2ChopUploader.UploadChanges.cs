/*
 * Builds one exchange archive of the changes recorded for a single legal-entity record (mgo_ul)
 * and the records linked to it. Most data rows are chosen through that record's mgo_add_history
 * entries, where EntityTypeName and a string form of the row key must match. Each group of rows is
 * mapped to DTOs with AutoMapper and written at once as a temporary part through SaveTmpPart. The
 * parts are then packed in the order they were added by MyFileEncoder into one file in _tmpDir.
 * The parts are deleted afterwards, and the archive path is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellator.Api.Models;
using Bellator.Api.Models.DTO;
using UlDTO = Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Entities;
using System.Data.Entity;
using AutoMapper;
using System.Data.Entity.Validation;
using System.IO;
using ValmeVan.Domain.Helpers;
using System.Security.Cryptography.X509Certificates;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public partial class Bellator2ChopUploader
    {
        /// <summary>
        /// uidUl must match an existing mgo_ul row, and log must not be null because it is invoked
        /// before packing. The returned path points into _tmpDir, and the archive at that path is
        /// left for the caller.
        /// </summary>
        public string UploadChanges(Guid uidUl, Action<string> log)
        {
            // First throws InvalidOperationException when no row matches, so an unknown uidUl or a
            // missing mgo_uvd row for the ul stops the method before any part is written.
            var ul = _context.mgo_ul.AsNoTracking().First(u => u.UidUl == uidUl);
            var uvd = _context.mgo_uvd.AsNoTracking().First(u => u.UidUvd == ul.UidUvd);
            List<string> parts = new List<string>();
            string file = "";
            if (string.IsNullOrEmpty(file))
            {
                // The name joins namekrat, ogrn, the local clock as dd.MM.yyyy_HH-mm-ss, prog_ver
                // and name_ao after a fixed prefix, and ends in ".chopli". ClearStringForFileName
                // receives "_" as its second argument. For example, 5 March 2024 at 14:07:09
                // yields "05.03.2024_14-07-09".
                file = "Из ЧОП_" + PathHelper.ClearStringForFileName(ul.namekrat + "_" + ul.ogrn + "_" + DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss") + "_" + uvd.prog_ver + "_" + uvd.name_ao + ".chopli", "_");
            }
            UlDTO.AddHistoryData ulAH = new UlDTO.AddHistoryData
            {
                AddHistory = Mapper.Map<List<dto_add_history>>(_context.mgo_add_history.Where(h => h.UidUl == uidUl).ToList()),
            };
            // Each returned part name is kept in order because the same list is later given to the
            // encoder and then used to delete the files under _tmpDir.
            parts.Add(SaveTmpPart(ulAH, true));
            // Clearing the local drops this method's reference to the mapped list before the next
            // group is loaded.
            ulAH = null;
            UlDTO.UpdateHistoryData ulUH = new UlDTO.UpdateHistoryData
            {
                UpdateHistory = Mapper.Map<List<dto_update_history>>(_context.mgo_update_history.Where(h => h.UidUl == uidUl).ToList()),
            };
            parts.Add(SaveTmpPart(ulUH, true));
            ulUH = null;
            // This stays an unexecuted IQueryable, so each query below that uses it embeds it as a
            // subquery rather than loading the history rows into memory.
            var uidsUlAH = _context.mgo_add_history.Where(h => h.UidUl == ul.UidUl);
            // A document belongs to the ul group when its ParentType is 2 and an add-history entry
            // of type "mgo_doc" holds its uidoc as text. ulDocs is deferred, so it runs once for
            // UlDocs and again inside every child query through uidsUlDocs.
            var ulDocs = _context.mgo_doc.Where(w => w.ParentType == 2 && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_doc" && ah.EntityKeys == w.uidoc.ToString())).AsNoTracking();
            // The cast to Guid? lets Contains compare against the nullable uidoc and UidDoc
            // columns of the child tables.
            var uidsUlDocs = ulDocs.Select(s => (Guid?)s.uidoc);
            // SessionKey is a fresh Guid on every call, and UploadDate comes from the database
            // clock rather than the local clock used in the file name.
            UlDTO.UlData ulData = new UlDTO.UlData
            {
                SessionKey = Guid.NewGuid().ToString(),
                ProgramVersion = AssemblyHelper.GetProgramVersion(),
                ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion,
                UploadDate = DatabaseHelper.GetCurrentDateTimeFromDb(),
                Ul = Mapper.Map<dto_ul>(ul),
                UlAddresses = Mapper.Map<List<dto_address_ul>>(_context.mgo_address.Where(w => w.ParentType == 2 && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_address" && ah.EntityKeys == w.UidAddr.ToString())).AsNoTracking().ToList()),
                UlDocs = Mapper.Map<List<dto_doc_ul>>(ulDocs.ToList()),
                UlDocDd = Mapper.Map<List<dto_dd_ul>>(_context.mgo_dd.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_dd" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                UlDocDg = Mapper.Map<List<dto_dg_ul>>(_context.mgo_dg.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_dg" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                UlDocDh = Mapper.Map<List<dto_dh_ul>>(_context.mgo_dh.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_dh" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                UlDocDk = Mapper.Map<List<dto_dk_ul>>(_context.mgo_dk.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_dk" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                UlDocRekv = Mapper.Map<List<dto_docrekv_ul>>(_context.mgo_docrekv.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_docrekv" && ah.EntityKeys == w.uidoc + "," + w.param)).AsNoTracking().ToList()),
                UlDocPo = Mapper.Map<List<dto_po_ul>>(_context.mgo_po.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_po" && ah.EntityKeys == w.uidoc.ToString())).AsNoTracking().ToList()),
                UlPlataDoc = Mapper.Map<List<dto_plata_doc_ul>>(_context.mgo_plata_doc.Where(w => uidsUlDocs.Contains(w.uidoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_plata_doc" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                UlDocLicOr = Mapper.Map<List<dto_lic_or_ul>>(_context.mgo_lic_or.Where(w => uidsUlDocs.Contains(w.UidDoc) && uidsUlAH.Any(ah => ah.EntityTypeName == "mgo_lic_or" && ah.EntityKeys == w.Uid.ToString())).AsNoTracking().ToList())
            };
            parts.Add(SaveTmpPart(ulData, true));
            ulData = null;
            UlDTO.UvdData uvdData = new UlDTO.UvdData
            {
                Uvd = Mapper.Map<List<dto_uvd>>(_context.mgo_uvd.ToList()),
                UvdAddresses = Mapper.Map<List<dto_address_uvd>>(_context.mgo_address.Where(w => w.ParentUid == uvd.UidUvd).AsNoTracking().ToList()),
                UvdDocsets = Mapper.Map<List<dto_docset>>(_context.mgo_docset.Where(a => a.UidUvd == uvd.UidUvd).AsNoTracking().ToList()),
                Users = Mapper.Map<List<dto_workers>>(_context.mgo_workers.Where(w => w.login != "admin" && w.arc != true && (w.tip == 4 || w.tip == 7)).AsNoTracking().ToList())
            };
            parts.Add(SaveTmpPart(uvdData, true));
            uvdData = null;
            // This is the same history query as uidsUlAH, so the kli, ohrobj, uch and kxo groups
            // are also chosen by the ul's own add history.
            var uidsKliAH = _context.mgo_add_history.Where(h => h.UidUl == ul.UidUl);
            var kli = _context.mgo_kli.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_kli" && ah.EntityKeys == w.UidKli.ToString())).AsNoTracking().ToList();
            // Addresses are told apart per group only by ParentType. This group uses 4, while the
            // ul, uch, kxo and ohrobj groups use 2, 3, 5 and 6.
            var kliAddresses = _context.mgo_address.Where(w => w.ParentType == 4 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_address" && ah.EntityKeys == w.UidAddr.ToString())).AsNoTracking().ToList();
            UlDTO.KliData kliData = new UlDTO.KliData
            {
                Kli = Mapper.Map<List<dto_kli>>(kli),
                KliAddresses = Mapper.Map<List<dto_address_kli>>(kliAddresses)
            };
            parts.Add(SaveTmpPart(kliData, true));
            kliData = null;
            // kliDocs stays deferred. The three child lists below are loaded before the documents
            // themselves, and they are held until the second kli document part is written.
            var kliDocs = _context.mgo_doc.Where(w => w.ParentType == 4 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_doc" && ah.EntityKeys == w.uidoc.ToString())).AsNoTracking();
            var uidsKliDocs = kliDocs.Select(s => (Guid?)s.uidoc);
            var kliDocDg = _context.mgo_dg.Where(w => uidsKliDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_dg" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList();
            var kliDocRekv = _context.mgo_docrekv.Where(w => uidsKliDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_docrekv" && ah.EntityKeys == w.uidoc + "," + w.param)).AsNoTracking().ToList();
            var kliPlataDoc = _context.mgo_plata_doc.Where(w => uidsKliDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_plata_doc" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList();
            // Documents and their child rows go into two separate parts, so the documents are
            // loaded only here by kliDocs.ToList().
            UlDTO.KliDocsData1 kliDocs1Data = new UlDTO.KliDocsData1
            {
                KliDocs1 = Mapper.Map<List<dto_doc_kli>>(kliDocs.ToList())
            };
            parts.Add(SaveTmpPart(kliDocs1Data, true));
            kliDocs1Data = null;
            UlDTO.KliDocsDataInclude kliDocsData = new UlDTO.KliDocsDataInclude
            {
                KliDocDg = Mapper.Map<List<dto_dg_kli>>(kliDocDg),
                KliDocRekv = Mapper.Map<List<dto_docrekv_kli>>(kliDocRekv),
                KliPlataDoc = Mapper.Map<List<dto_plata_doc_kli>>(kliPlataDoc)
            };
            parts.Add(SaveTmpPart(kliDocsData, true));
            kliDocsData = null;
            UlDTO.OhrobjData ohrData = new UlDTO.OhrobjData
            {
                Ohrobj = Mapper.Map<List<dto_ohrobj>>(_context.mgo_ohrobj.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_ohrobj" && ah.EntityKeys == w.UidOhrobj.ToString())).AsNoTracking().ToList()),
                OhrobjAddresses = Mapper.Map<List<dto_address_ohrobj>>(_context.mgo_address.Where(w => w.ParentType == 6 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_address" && ah.EntityKeys == w.UidAddr.ToString())).AsNoTracking().ToList()),
                OhrobjOr = Mapper.Map<List<dto_ohrobj_or>>(_context.mgo_ohrobj_or.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_ohrobj_or" && ah.EntityKeys == w.UidOhror.ToString())).AsNoTracking().ToList())
            };
            parts.Add(SaveTmpPart(ohrData, true));
            ohrData = null;
            // Unlike the ul and kli document sets, this one is loaded into memory, and its ids
            // form an in-memory list. Contains therefore sends the ids to the database as a list
            // of values instead of a subquery.
            var ohrDocs = _context.mgo_doc.Where(w => w.ParentType == 6 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_doc" && ah.EntityKeys == w.uidoc.ToString())).AsNoTracking().ToList();
            var uidsOhrDocs = ohrDocs.Select(s => (Guid?)s.uidoc).ToList();
            UlDTO.OhrobjDocsData ohrFullData = new UlDTO.OhrobjDocsData
            {
                OhrobjDocs = Mapper.Map<List<dto_doc_ohrobj>>(ohrDocs),
                OhrobjDocDk = Mapper.Map<List<dto_dk_ohrobj>>(_context.mgo_dk.Where(w => uidsOhrDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_dk" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList())
            };
            parts.Add(SaveTmpPart(ohrFullData, true));
            ohrFullData = null;
            UlDTO.UchData uchData = new UlDTO.UchData
            {
                Uch = Mapper.Map<List<dto_uch>>(_context.mgo_uch.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_uch" && ah.EntityKeys == w.UidUch.ToString())).AsNoTracking().ToList()),
                UchAddresses = Mapper.Map<List<dto_address_uch>>(_context.mgo_address.Where(w => w.ParentType == 3 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_address" && ah.EntityKeys == w.UidAddr.ToString())).AsNoTracking().ToList())
            };
            parts.Add(SaveTmpPart(uchData, true));
            uchData = null;
            // The kxo documents and their ids are loaded before KxoData is built, so the dk,
            // plata_doc and lic_or queries below filter on an in-memory id list.
            var kxoDocs = _context.mgo_doc.Where(w => w.ParentType == 5 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_doc" && ah.EntityKeys == w.uidoc.ToString())).AsNoTracking().ToList();
            var uidsKxoDocs = kxoDocs.Select(s => (Guid?)s.uidoc).ToList();
            UlDTO.KxoData kxoData = new UlDTO.KxoData
            {
                Kxo = Mapper.Map<List<dto_kxo>>(_context.mgo_kxo.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_kxo" && ah.EntityKeys == w.UidKxo.ToString())).AsNoTracking().ToList()),
                KxoAddresses = Mapper.Map<List<dto_address_kxo>>(_context.mgo_address.Where(w => w.ParentType == 5 && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_address" && ah.EntityKeys == w.UidAddr.ToString())).AsNoTracking().ToList()),
                KxoDocs = Mapper.Map<List<dto_doc_kxo>>(kxoDocs),
                KxoOr = Mapper.Map<List<dto_kxo_or>>(_context.mgo_kxo_or.Where(w => uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_kxo_or" && ah.EntityKeys == w.UidKxoor.ToString())).AsNoTracking().ToList()),
                KxoDocDk = Mapper.Map<List<dto_dk_kxo>>(_context.mgo_dk.Where(w => uidsKxoDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_dk" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                KxoPlataDoc = Mapper.Map<List<dto_plata_doc_kxo>>(_context.mgo_plata_doc.Where(w => uidsKxoDocs.Contains(w.uidoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_plata_doc" && ah.EntityKeys == w.uid.ToString())).AsNoTracking().ToList()),
                KxoDocLicOr = Mapper.Map<List<dto_lic_or_kxo>>(_context.mgo_lic_or.Where(w => uidsKxoDocs.Contains(w.UidDoc) && uidsKliAH.Any(ah => ah.EntityTypeName == "mgo_lic_or" && ah.EntityKeys == w.Uid.ToString())).AsNoTracking().ToList()),
            };
            // This is the last part, and the parts list now holds the names of all ten groups in
            // the order they were written.
            parts.Add(SaveTmpPart(kxoData, true));
            kxoData = null;
            // This is the only progress message sent through log, and it comes just before
            // packing.
            log("Формирование архива...");
            var resultPath = Path.Combine(_tmpDir, file);
            // The encoder receives the part names together with _tmpDir and writes the archive to
            // resultPath.
            new MyFileEncoder().Encode(resultPath, parts, _tmpDir, null);
            // Deletion runs only after Encode returns, so an exception during collection or
            // encoding leaves the parts already written in _tmpDir.
            foreach (var part in parts)
            {
                File.Delete(Path.Combine(_tmpDir, part));
            }
            return resultPath;
        }
    }
}
