/*
 * Builds an archive file for one legal-entity record (mgo_ul) and its related data. The method
 * reads rows through the database context without change tracking, maps them with AutoMapper into
 * transfer objects, and groups them into a fixed sequence of section objects: entity, uvd,
 * clients, six client document groups, client document details, guarded objects, their documents,
 * uch and kxo. Each section is written through SaveTmpPart, and the returned part name is
 * collected in tmps, so the order of the parts matches the order of the calls. After the last
 * section, MyFileEncoder packs the listed parts into one archive in _tmpDir, the part files are
 * deleted, and the archive path is returned.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using AutoMapper;
using Bellator.Api.Models.DTO;
using Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public partial class Bellator2ChopUploader
    {
        /// <summary>
        /// uidUl must match an mgo_ul row, and that row's UidUvd must match an mgo_uvd row, or
        /// First throws InvalidOperationException before anything is written. log is called once,
        /// just before the archive is built.
        /// </summary>
        public string Upload(Guid uidUl, Action<string> log)
        {
            var tmps = new List<string>();

            var fileName = "";
            var ul = _context.mgo_ul.AsNoTracking().First(u => u.UidUl == uidUl);
            var uvd = _context.mgo_uvd.AsNoTracking().First(u => u.UidUvd == ul.UidUvd);
            // fileName is still empty at this point, so the name is always built here.
            if (string.IsNullOrEmpty(fileName))
            {
                // The name joins a prefix, namekrat, ogrn, the local time to the second, prog_ver
                // and name_ao, ending in .chopl. ClearStringForFileName with "_" is applied to the
                // whole string. Two uploads of the same entity within the same second get the same
                // name.
                fileName = "Из ЧОП_" +
                           PathHelper.ClearStringForFileName(ul.namekrat + "_" + ul.ogrn + "_" + DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss") + "_" +
                            uvd.prog_ver +
                            "_" + uvd.name_ao + ".chopl", "_");
            }

            // ulDocs and uidsUlDocs stay unexecuted queries. Each uidsUlDocs.Contains below is
            // composed into the child-table query in the database instead of being evaluated
            // against a list in memory.
            var ulDocs = _context.mgo_doc.Where(w => w.ParentUid == ul.UidUl).AsNoTracking();
            var uidsUlDocs = ulDocs.Select(s => (Guid?) s.uidoc);

            var ulData = new UlData();

            // A fresh random key is generated for each upload.
            ulData.SessionKey = Guid.NewGuid().ToString();
            ulData.ProgramVersion = AssemblyHelper.GetProgramVersion();
            ulData.ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion;
            // UploadDate comes from the database clock, while the file name uses the local machine
            // clock, so the two can differ.
            ulData.UploadDate = DatabaseHelper.GetCurrentDateTimeFromDb();

            ulData.Ul = Mapper.Map<dto_ul>(ul);
            ulData.UlAddresses = Mapper.Map<List<dto_address_ul>>(
                _context.mgo_address.AsNoTracking().Where(w => w.ParentUid == ul.UidUl).ToList());
            ulData.UlDocs =
                Mapper.Map<List<dto_doc_ul>>(ulDocs.ToList());
            ulData.UlDocDd =
                Mapper.Map<List<dto_dd_ul>>(
                    _context.mgo_dd.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocDg =
                Mapper.Map<List<dto_dg_ul>>(
                    _context.mgo_dg.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocDh =
                Mapper.Map<List<dto_dh_ul>>(
                    _context.mgo_dh.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocDk =
                Mapper.Map<List<dto_dk_ul>>(
                    _context.mgo_dk.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocRekv =
                Mapper.Map<List<dto_docrekv_ul>>(
                    _context.mgo_docrekv.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocPo =
                Mapper.Map<List<dto_po_ul>>(
                    _context.mgo_po.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlPlataDoc =
                Mapper.Map<List<dto_plata_doc_ul>>(
                    _context.mgo_plata_doc.AsNoTracking().Where(w => uidsUlDocs.Contains(w.uidoc)).ToList());
            ulData.UlDocLicOr =
                Mapper.Map<List<dto_lic_or_ul>>(
                    _context.mgo_lic_or.AsNoTracking().Where(w => uidsUlDocs.Contains(w.UidDoc)).ToList());

            tmps.Add(SaveTmpPart(ulData, false));
            ulData = null;

            var uvdData = new UvdData();
            // Maps every mgo_uvd row, not only the one linked to this entity. Addresses and
            // docsets below are still limited to that one uvd.
            uvdData.Uvd = Mapper.Map<List<dto_uvd>>(_context.mgo_uvd.ToList());
            uvdData.UvdAddresses =
                Mapper.Map<List<dto_address_uvd>>(
                    _context.mgo_address.AsNoTracking().Where(w => w.ParentUid == uvd.UidUvd).ToList());
            uvdData.UvdDocsets =
                Mapper.Map<List<dto_docset>>(
                    _context.mgo_docset.AsNoTracking().Where(a => a.UidUvd == uvd.UidUvd).ToList());
            // Exports workers whose tip is 4 or 7, leaving out the login "admin" and archived
            // rows. A row with arc null passes, because null != true.
            uvdData.Users =
                Mapper.Map<List<dto_workers>>(_context.mgo_workers.AsNoTracking()
                    .Where(w => w.login != "admin" && w.arc != true && (w.tip == 4 || w.tip == 7)).ToList());
            tmps.Add(SaveTmpPart(uvdData, false));
            uvdData = null;

            // uidsKli, like uidsUlDocs, is a query, so client addresses and client documents are
            // filtered by a subquery on mgo_kli.
            var klis = _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == ul.UidUl);
            var uidsKli = klis.Select(s => (Guid?) s.UidKli);
            var kliData = new KliData();
            kliData.Kli = Mapper.Map<List<dto_kli>>(klis.ToList());
            kliData.KliAddresses =
                Mapper.Map<List<dto_address_kli>>(
                    _context.mgo_address.AsNoTracking().Where(w => uidsKli.Contains(w.ParentUid)).ToList());
            tmps.Add(SaveTmpPart(kliData, false));
            kliData = null;

            // Three id sets select which client documents supply child rows: tipdoc 16 for mgo_dg;
            // 14, 17, 40, 55, 58 and 217 for mgo_docrekv; 16 and 17 for mgo_plata_doc.
            var docs = _context.mgo_doc.AsNoTracking().Where(w => uidsKli.Contains(w.ParentUid));
            var uidsKliDocsRsla = docs.Where(w => w.tipdoc == 16).Select(s => (Guid?) s.uidoc);
            var uidsKliDocsRekv = docs.Where(w => w.tipdoc == 14 || w.tipdoc == 17 || w.tipdoc == 40 || w.tipdoc == 55 || w.tipdoc == 58 || w.tipdoc == 217).Select(s => (Guid?) s.uidoc);
            var uidsKliDocsPlata = docs.Where(w => w.tipdoc == 16 || w.tipdoc == 17).Select(s => (Guid?) s.uidoc);

            // These child rows are loaded now but are saved only in the KliDocsDataInclude part,
            // after all six document parts.
            var kliDg =
                _context.mgo_dg.AsNoTracking().Where(w => uidsKliDocsRsla.Contains(w.uidoc)).ToList();
            var kliDocRekv =
                _context.mgo_docrekv.AsNoTracking().Where(w => uidsKliDocsRekv.Contains(w.uidoc))
                    .ToList();
            var kliPlataDoc =
                _context.mgo_plata_doc.AsNoTracking().Where(w => uidsKliDocsPlata.Contains(w.uidoc))
                    .ToList();

            var docsData1 = new KliDocsData1();
            // Part 1 takes every client document whose tipdoc is not one of the eight values that
            // parts 2 to 6 take (11; 17 and 24; 14; 40; 16, 205 and 217). Each of those eight
            // values belongs to exactly one later part. For example, a tipdoc 55 document lands in
            // part 1, while its docrekv rows go to the include part.
            docsData1.KliDocs1 =
                Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc != 11 && w.tipdoc != 14 && w.tipdoc != 16 && w.tipdoc != 17 && w.tipdoc != 24 && w.tipdoc != 40 && w.tipdoc != 205 && w.tipdoc != 217).ToList());
            tmps.Add(SaveTmpPart(docsData1, false));
            docsData1 = null;

            var docsData2 = new KliDocsData2();
            docsData2.KliDocs2 = Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc == 11).ToList());
            tmps.Add(SaveTmpPart(docsData2, false));
            docsData2 = null;

            var docsData3 = new KliDocsData3();
            docsData3.KliDocs3 =
                Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc == 17 || w.tipdoc == 24).ToList());
            tmps.Add(SaveTmpPart(docsData3, false));
            docsData3 = null;

            var docsData4 = new KliDocsData4();
            docsData4.KliDocs4 = Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc == 14).ToList());
            tmps.Add(SaveTmpPart(docsData4, false));
            docsData4 = null;

            var docsData5 = new KliDocsData5();
            docsData5.KliDocs5 = Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc == 40).ToList());
            tmps.Add(SaveTmpPart(docsData5, false));
            docsData5 = null;

            var docsData6 = new KliDocsData6();
            docsData6.KliDocs6 = Mapper.Map<List<dto_doc_kli>>(docs.Where(w => w.tipdoc == 16 || w.tipdoc == 205 || w.tipdoc == 217).ToList());
            tmps.Add(SaveTmpPart(docsData6, false));
            docsData6 = null;

            // All three detail lists share one part, whatever document group their parent document
            // was written to.
            var klids = new KliDocsDataInclude();
            klids.KliDocDg = Mapper.Map<List<dto_dg_kli>>(kliDg);
            klids.KliDocRekv = Mapper.Map<List<dto_docrekv_kli>>(kliDocRekv);
            klids.KliPlataDoc = Mapper.Map<List<dto_plata_doc_kli>>(kliPlataDoc);
            tmps.Add(SaveTmpPart(klids, false));
            klids = null;

            // Unlike the entity and client sections, guarded objects are loaded into a list here.
            // uidsObj is therefore an in-memory list, and Contains sends its values to the
            // database as a list of constants.
            var ohrobjs =
                _context.mgo_ohrobj.Where(w => w.UidUl == ul.UidUl)
                    .AsNoTracking().ToList();
            var uidsObj = ohrobjs.Select(s => (Guid?) s.UidOhrobj).ToList();
            var ohrData = new OhrobjData();
            ohrData.Ohrobj = Mapper.Map<List<dto_ohrobj>>(ohrobjs);
            ohrData.OhrobjAddresses =
                Mapper.Map<List<dto_address_ohrobj>>(
                    _context.mgo_address.AsNoTracking().Where(w => uidsObj.Contains(w.ParentUid)).ToList());
            ohrData.OhrobjOr =
                Mapper.Map<List<dto_ohrobj_or>>(
                    _context.mgo_ohrobj_or.AsNoTracking().Where(w => uidsObj.Contains(w.UidOhrobj))
                        .ToList());
            tmps.Add(SaveTmpPart(ohrData, false));
            ohrData = null;

            // From the objects' documents, only mgo_dk rows are exported as child records.
            var ohrDocs =
                _context.mgo_doc.Where(w => uidsObj.Contains(w.ParentUid))
                    .AsNoTracking().ToList();

            var uidsOhrDocs = ohrDocs.Select(s => (Guid?) s.uidoc).ToList();
            var ohrDocsData = new OhrobjDocsData();
            ohrDocsData.OhrobjDocs = Mapper.Map<List<dto_doc_ohrobj>>(ohrDocs);
            ohrDocsData.OhrobjDocDk =
                Mapper.Map<List<dto_dk_ohrobj>>(
                    _context.mgo_dk.AsNoTracking().Where(w => uidsOhrDocs.Contains(w.uidoc))
                        .ToList());
            tmps.Add(SaveTmpPart(ohrDocsData, false));
            ohrDocsData = null;

            var uches =
                _context.mgo_uch.AsNoTracking().Where(w => w.UidUl == ul.UidUl).ToList();

            var uidsUch = uches.Select(s => (Guid?) s.UidUch).ToList();
            var uchData = new UchData();
            uchData.Uch = Mapper.Map<List<dto_uch>>(uches);
            uchData.UchAddresses =
                Mapper.Map<List<dto_address_uch>>(
                    _context.mgo_address.AsNoTracking().Where(w => uidsUch.Contains(w.ParentUid)).ToList());
            tmps.Add(SaveTmpPart(uchData, false));
            uchData = null;

            // Each kxo record, with its addresses, documents, mgo_kxo_or rows and the dk,
            // plata_doc and lic_or rows of its documents, goes into a single part. lic_or rows are
            // matched by UidDoc rather than uidoc.
            var kxos = _context.mgo_kxo.Where(w => w.UidUl == ul.UidUl).AsNoTracking().ToList();
            var uidsKxo = kxos.Select(s => (Guid?) s.UidKxo).ToList();
            var kxoDocs =
                _context.mgo_doc.Where(w => uidsKxo.Contains(w.ParentUid))
                    .AsNoTracking().ToList();

            var uidsKxoDocs = kxoDocs.Select(s => (Guid?) s.uidoc).ToList();
            var kxoData = new KxoData();
            kxoData.Kxo = Mapper.Map<List<dto_kxo>>(kxos);
            kxoData.KxoAddresses =
                Mapper.Map<List<dto_address_kxo>>(
                    _context.mgo_address.AsNoTracking().Where(w => uidsKxo.Contains(w.ParentUid)).ToList());
            kxoData.KxoDocs = Mapper.Map<List<dto_doc_kxo>>(kxoDocs);
            kxoData.KxoOr =
                Mapper.Map<List<dto_kxo_or>>(
                    _context.mgo_kxo_or.AsNoTracking().Where(w => uidsKxo.Contains(w.UidKxo))
                        .ToList());
            kxoData.KxoDocDk =
                Mapper.Map<List<dto_dk_kxo>>(
                    _context.mgo_dk.AsNoTracking().Where(w => uidsKxoDocs.Contains(w.uidoc))
                        .ToList());
            kxoData.KxoPlataDoc =
                Mapper.Map<List<dto_plata_doc_kxo>>(
                    _context.mgo_plata_doc.AsNoTracking().Where(w => uidsKxoDocs.Contains(w.uidoc))
                        .ToList());
            kxoData.KxoDocLicOr =
                Mapper.Map<List<dto_lic_or_kxo>>(
                    _context.mgo_lic_or.AsNoTracking().Where(w => uidsKxoDocs.Contains(w.UidDoc))
                        .ToList());
            tmps.Add(SaveTmpPart(kxoData, false));
            kxoData = null;

            log("Формирование архива...");
            // The archive is written into the same _tmpDir that holds the parts.
            var path = Path.Combine(_tmpDir, fileName);
            MyFileEncoder encoder = new MyFileEncoder();
            // Encode receives the part names in tmps order together with _tmpDir.
            encoder.Encode(path, tmps, _tmpDir, null);
            // Deletion runs only after Encode returns. An exception from Encode or any earlier
            // step leaves the parts saved so far in _tmpDir.
            foreach (var tmp in tmps)
            {
                File.Delete(Path.Combine(_tmpDir, tmp));
            }

            // The archive itself is not deleted. The returned full path is the caller's to use or
            // remove.
            return path;
        }
    }
}
