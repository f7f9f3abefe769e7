/*
 * Loads a full export from a set of temporary part files into the database. The uvd record
 * referenced by the incoming ul record is inserted or refreshed first, together with its
 * addresses, docsets and workers. If the ul record already exists, the load is then either
 * cancelled or passed to the injected sync downloader. Otherwise the ul record and its dependent
 * data are inserted in fifteen logged parts. Each part deserializes its own part of the files into
 * a fresh database context, saves, drops the data and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Bellator.Api.Models.DTO;
using Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    /// <summary>
    /// Runs a full import. Its only state is the sync downloader it uses when the ul record is
    /// already stored.
    /// </summary>
    public class Bellator2ChopFullDownloader
    {                
        /// <summary>
        /// Takes over the load when the ul record already exists and the files carry add history.
        /// Its result string is returned unchanged.
        /// </summary>
        private Bellator2ChopSyncDownloader _syncDownloader;

        public Bellator2ChopFullDownloader(Bellator2ChopSyncDownloader syncDownloader)
        {
            _syncDownloader = syncDownloader;
        }

        /// <summary>
        /// Returns null after a complete insert, a cancel message, or whatever the sync downloader
        /// returns. ul supplies the ul record and its own documents, but every other part is read
        /// again from tmpFiles by type, so those files must stay readable for the whole call.
        /// logAction receives one timestamped progress line per part.
        /// </summary>
        internal string Download(UlData ul, List<string> tmpFiles, Action<string> logAction)
        {
            // The uvd part is read first because the uvd row and its children are written before
            // the ul record is checked.
            var uvdDataDeserialized = MyFilePartDeserializer.DeserializePartUnicode<UvdData>(tmpFiles);

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                // Both lookups match on the uvd uid of the incoming ul record: one finds the
                // stored row, the other finds the matching entry in the file.
                var uvdFromTable = db.mgo_uvd.FirstOrDefault(c => c.UidUvd == ul.Ul.UidUvd);
                var uvd = uvdDataDeserialized.Uvd.FirstOrDefault(c => c.UidUvd == ul.Ul.UidUvd);
                // For a new uvd, the row is mapped from the file and stamped with the running
                // program version, pr_cur "1" and IsSynced true.
                if (uvdFromTable == null)
                {
                    var u = Mapper.Map<mgo_uvd>(uvd);
                    u.prog_ver = AssemblyHelper.GetProgramVersion();
                    u.pr_cur = "1";
                    u.IsSynced = true;
                    db.mgo_uvd.Add(u);
                    db.SaveChanges();
                }
                else
                {
                    // For an existing uvd, only these descriptive fields are copied over; its key
                    // and other columns keep their stored values.
                    uvdFromTable.region = uvd.region;
                    uvdFromTable.na_cd_reg = uvd.na_cd_reg;
                    uvdFromTable.name_ao = uvd.name_ao;
                    uvdFromTable.name_uvd = uvd.name_uvd;
                    uvdFromTable.name_bellator = uvd.name_bellator;
                    uvdFromTable.OlrrCode = uvd.OlrrCode;
                    uvdFromTable.ComissionCode = uvd.ComissionCode;
                    uvdFromTable.email_uvd = uvd.email_uvd;

                    // The stored addresses, docsets and workers of this uvd are deleted before the
                    // file's copies are added below. A repeated load therefore replaces these rows
                    // instead of adding a second set.
                    DatabaseHelper.ExecuteScalarCommand(string.Format("delete from mgo_address where ParentUid = '{0}';", uvdFromTable.UidUvd));
                    DatabaseHelper.ExecuteScalarCommand(string.Format("delete from mgo_docset where UidUvd = '{0}';", uvdFromTable.UidUvd));
                    DatabaseHelper.ExecuteScalarCommand(string.Format("delete from mgo_workers where UidUvd = '{0}';", uvdFromTable.UidUvd));

                    db.SaveChanges();
                }
                // This runs after both branches, so the uvd children from the file are inserted
                // once the uvd row exists or its old children have been cleared.
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(uvdDataDeserialized.UvdAddresses));
                db.mgo_docset.AddRange(Mapper.Map<List<mgo_docset>>(uvdDataDeserialized.UvdDocsets));
                db.mgo_workers.AddRange(Mapper.Map<List<mgo_workers>>(uvdDataDeserialized.Users));

                db.SaveChanges();
            }

            // A second context looks up the ul record by uid. The uvd changes above are already
            // saved, so they remain even when this block cancels or delegates.
            using (var db2 = InjectionKernelHelper.Get<BellatorContext>())
            {
                var ulFromTable = db2.mgo_ul.FirstOrDefault(c => c.UidUl == ul.Ul.UidUl);
                if (ulFromTable != null)
                {
                    // A pr_status of 8 stops the load with a message. Per that message, the record
                    // is marked erroneous and has not yet been deleted.
                    if (ulFromTable.pr_status == 8)
                        return  "=== !!! ЗАГРУЗКА ОТМЕНЕНА, т.к. статус предприятия 'Ошибочная запись' и ещё не удалено !!! ===";

                    // загрузчик изменений обновляет предприятие по истории добавлений и изменений; полная выгрузка (Bellator2ChopUploader.Upload) её не несёт
                    if (MyFilePartDeserializer.DeserializeSyncPartUnicode<AddHistoryData>(tmpFiles) == null)
                        return "=== !!! ЗАГРУЗКА ОТМЕНЕНА, т.к. предприятие уже загружено. Загрузите файл изменений (.chopli) !!! ===";

                    // Files that do carry add history are handed over whole, with the same ul and
                    // log action.
                    return _syncDownloader.Download(ul, tmpFiles, logAction);
                }
            }

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                // These values are set on the incoming entity before mapping, so the stored row
                // records the upload time from the other database, the local download time, and
                // that it is synced.
                ul.Ul.AnotherDbUploadDateTime = ul.UploadDate;
                ul.Ul.DateDownload = DateTime.Now;
                ul.Ul.IsSynced = true;

                // The ul row is saved on its own before any dependent rows are added.
                db.mgo_ul.Add(Mapper.Map<mgo_ul>(ul.Ul));
                db.SaveChanges();
                logAction(DateTime.Now.ToLongTimeString() + " Часть 1 из 15. Добавление адресов и документов предприятия");
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(ul.UlAddresses));
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(ul.UlDocs));

                // Each table is saved right after it is filled, so one SaveChanges carries only
                // one kind of row. The mgo_doc rows are stored before the dd, dg, dh, dk, docrekv,
                // po and plata_doc rows that follow.
                db.SaveChanges();
                db.mgo_dd.AddRange(Mapper.Map<List<mgo_dd>>(ul.UlDocDd));
                db.SaveChanges();
                db.mgo_dg.AddRange(Mapper.Map<List<mgo_dg>>(ul.UlDocDg));
                db.SaveChanges();
                db.mgo_dh.AddRange(Mapper.Map<List<mgo_dh>>(ul.UlDocDh));
                db.SaveChanges();
                db.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(ul.UlDocDk));
                db.SaveChanges();
                db.mgo_docrekv.AddRange(Mapper.Map<List<mgo_docrekv>>(ul.UlDocRekv));
                db.SaveChanges();
                // Mapped po rows whose uidoc is the empty Guid are dropped; all others are
                // inserted.
                db.mgo_po.AddRange(Mapper.Map<List<mgo_po>>(ul.UlDocPo).Where(p => p.uidoc != Guid.Empty));
                db.SaveChanges();
                db.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(ul.UlPlataDoc));
                db.SaveChanges();
                // The lic_or entries are deduplicated by Uid before mapping, keeping the first of
                // each. For example, entries with Uids A, A, B give two rows.
                db.mgo_lic_or.AddRange(Mapper.Map<List<mgo_lic_or>>(ul.UlDocLicOr.DistinctBy(d => d.Uid)));
                db.SaveChanges();

                // Clearing the local reference lets the GC.Collect call below reclaim the
                // deserialized graph, as long as the caller holds no reference to it.
                ul = null;
            }

            // The forced collection between parts keeps roughly one deserialized part in memory at
            // a time.
            GC.Collect();

            // From here every part follows one pattern: a fresh context, one part type
            // deserialized from tmpFiles, rows added and saved table by table, then the local
            // reference cleared.
            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 2 из 15. Добавление сотрудников");
                var kliData = MyFilePartDeserializer.DeserializePartUnicode<KliData>(tmpFiles);
                // The kli rows are saved before their addresses, which go in with a second save.
                db.mgo_kli.AddRange(Mapper.Map<List<mgo_kli>>(kliData.Kli));
                db.SaveChanges();
                logAction(DateTime.Now.ToLongTimeString() + " Часть 3 из 15. Добавление адресов сотрудников");
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(kliData.KliAddresses));
                db.SaveChanges();
                kliData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                // The kli documents arrive in six separately typed batches, KliDocsData1 to
                // KliDocsData6, and all go into mgo_doc. Each batch uses its own context, so
                // entities tracked by earlier batches are released.
                logAction(DateTime.Now.ToLongTimeString() + " Часть 4 из 15. Добавление документов сотрудников (пакет 1 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData1>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs1));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 5 из 15. Добавление документов сотрудников (пакет 2 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData2>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs2));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 6 из 15. Добавление документов сотрудников (пакет 3 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData3>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs3));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 7 из 15. Добавление документов сотрудников (пакет 4 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData4>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs4));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 8 из 15. Добавление документов сотрудников (пакет 5 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData5>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs5));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 9 из 15. Добавление документов сотрудников (пакет 6 из 6)");
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsData6>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData.KliDocs6));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 10 из 15. Добавление подчинённых документов сотрудников");
                // The dg, docrekv and plata_doc rows for kli are inserted only after all six
                // document batches are saved.
                var kliDocsData = MyFilePartDeserializer.DeserializePartUnicode<KliDocsDataInclude>(tmpFiles);
                db.mgo_dg.AddRange(Mapper.Map<List<mgo_dg>>(kliDocsData.KliDocDg));
                db.SaveChanges();
                db.mgo_docrekv.AddRange(Mapper.Map<List<mgo_docrekv>>(kliDocsData.KliDocRekv));
                db.SaveChanges();
                db.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(kliDocsData.KliPlataDoc));
                db.SaveChanges();
                kliDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 11 из 15. Добавление объектов");
                // The ohrobj rows go in first, then their addresses, then the ohrobj_or rows, each
                // with its own save.
                var ohrobjData = MyFilePartDeserializer.DeserializePartUnicode<OhrobjData>(tmpFiles);
                db.mgo_ohrobj.AddRange(Mapper.Map<List<mgo_ohrobj>>(ohrobjData.Ohrobj));
                db.SaveChanges();
                logAction(DateTime.Now.ToLongTimeString() + " Часть 12 из 15. Добавление адресов объектов");
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(ohrobjData.OhrobjAddresses));
                db.SaveChanges();
                db.mgo_ohrobj_or.AddRange(Mapper.Map<List<mgo_ohrobj_or>>(ohrobjData.OhrobjOr));
                db.SaveChanges();
                ohrobjData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 13 из 15. Добавление документов объектов");
                // Documents of ohrobj are saved before their dk rows.
                var ohrobjDocsData = MyFilePartDeserializer.DeserializePartUnicode<OhrobjDocsData>(tmpFiles);
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(ohrobjDocsData.OhrobjDocs));
                db.SaveChanges();
                db.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(ohrobjDocsData.OhrobjDocDk));
                db.SaveChanges();
                ohrobjDocsData = null;
            }

            GC.Collect();

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 14 из 15. Добавление учредителей");
                var uchData = MyFilePartDeserializer.DeserializePartUnicode<UchData>(tmpFiles);
                // The uch rows are saved before their addresses.
                db.mgo_uch.AddRange(Mapper.Map<List<mgo_uch>>(uchData.Uch));
                db.SaveChanges();
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(uchData.UchAddresses));

                db.SaveChanges();
                uchData = null;
            }

            using (var db = InjectionKernelHelper.Get<BellatorContext>())
            {
                logAction(DateTime.Now.ToLongTimeString() + " Часть 15 из 15. Добавление КХО (адреса, документы, оружие)");
                // The kxo part fills its tables in a fixed order: kxo rows, their addresses,
                // documents, kxo_or, dk and plata_doc rows. Last come the lic_or rows,
                // deduplicated by Uid in the same way as those of the ul record.
                var kxoDataDeserialized = MyFilePartDeserializer.DeserializePartUnicode<KxoData>(tmpFiles);
                db.mgo_kxo.AddRange(Mapper.Map<List<mgo_kxo>>(kxoDataDeserialized.Kxo));
                db.SaveChanges();
                db.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(kxoDataDeserialized.KxoAddresses));
                db.SaveChanges();
                db.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kxoDataDeserialized.KxoDocs));
                db.SaveChanges();
                db.mgo_kxo_or.AddRange(Mapper.Map<List<mgo_kxo_or>>(kxoDataDeserialized.KxoOr));
                db.SaveChanges();
                db.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(kxoDataDeserialized.KxoDocDk));
                db.SaveChanges();
                db.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(kxoDataDeserialized.KxoPlataDoc));
                db.SaveChanges();
                db.mgo_lic_or.AddRange(Mapper.Map<List<mgo_lic_or>>(kxoDataDeserialized.KxoDocLicOr.DistinctBy(d => d.Uid)));
                db.SaveChanges();
                kxoDataDeserialized = null;
            }

            GC.Collect();

            // Null tells the caller that the full insert ran to the end; every other exit returns
            // text.
            return null;
        }
    }
}
