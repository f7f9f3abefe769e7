/*
 * Applies an incremental sync package for one ul record to the local database. Download checks
 * that the record already exists, then reads the add-history and update-history entries from the
 * temporary part files, keeping only those newer than the stored AnotherDbUploadDateTime. New rows
 * are inserted only when their key appears in the add history under the matching owner-qualified
 * table name, with a SaveChanges after each group. Recorded column changes are then replayed as
 * parameterized UPDATE statements in date order. Finally the applied history rows are deleted and
 * the sync date is advanced, so the next run starts after this package.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutoMapper;
using Ionic.Zip;
using Bellator.Api.Models.DTO;
using Bellator.Api.Models.UlDTO;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    /// <summary>
    /// Holds only the context. Download returns null on success, returns a message string when the
    /// ul record is unknown, and throws when any save fails.
    /// </summary>
    public class Bellator2ChopSyncDownloader
    {
        private readonly BellatorContext _context;

        public Bellator2ChopSyncDownloader(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Sections run in this order: ul addresses and documents, their subordinate records, kli,
        /// ohrobj, uch, kxo, and then the update replay. Each Deserialize call pulls one typed part
        /// out of tmpFiles.
        /// </summary>
        internal string Download(UlData ul, List<string> tmpFiles, Action<string> logAction)
        {
            // When the record is missing, the method returns the message and writes nothing, so
            // nothing later has to handle a null ulBase.
            var ulBase = _context.mgo_ul.FirstOrDefault(o => o.UidUl == ul.Ul.UidUl);

            if (ulBase == null)
            {
                return "Предприятие с таким идентификатором в базе не найдено. Сначала загрузите выгрузку" +
                       " этого предприятия из ОЛРР.";
            }

            // This is the baseline for the package. Only history entries strictly newer than this
            // value are applied.
            var counterProgLastUploadDate = ulBase.AnotherDbUploadDateTime;
            
            #region UL

            var ulDtoData = MyFilePartDeserializer.DeserializeSyncPartUnicode<AddHistoryData>(tmpFiles);
            // An entry dated exactly at the baseline is skipped. Filtering happens before the name
            // conversion below, because the converted entries carry only the name and the keys and
            // drop the date. One old name may expand into several owner-qualified names, each with
            // the same keys.
            var addHistoryUl = ulDtoData.AddHistory.Where(a => a.Date > counterProgLastUploadDate).ToList();
            // ЛРР пишет в историю имена таблиц без владельца ("mgo_address"): запись найдётся по имени с владельцем и ключу
            addHistoryUl = addHistoryUl.SelectMany(a => OldToNewTableNameConverter.ConvertOldTableToNew(a.EntityTypeName)
                .Select(name => new dto_add_history { EntityTypeName = name, EntityKeys = a.EntityKeys })).ToList();

            var ulUpdHistoryDto = MyFilePartDeserializer.DeserializeSyncPartUnicode<UpdateHistoryData>(tmpFiles);
            // These entries keep their dates because the replay loop orders them by date.
            List<dto_update_history> updateHistoryDtosUl = ulUpdHistoryDto.UpdateHistory
                .Where(u => u.Date > counterProgLastUploadDate).ToList();

            // Every mapped address is checked against the add history. Only one whose UidAddr
            // appears under "mgo_address_ul" is inserted, so an address key recorded under another
            // owner, such as "mgo_address_kli", does not admit a ul address.
            _context.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(ul.UlAddresses).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_address_ul" &&
                                       ah.EntityKeys == w.UidAddr.ToString())));
            _context.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(ul.UlDocs).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_doc_ul" && ah.EntityKeys == w.uidoc.ToString())));

            // Each group is saved before the next group is added. A failure throws with that
            // group's label and the original exception text. Groups saved earlier are not undone
            // by this method.
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Адреса и документы ЮЛ. " + e);
            }

            // The ul's subordinate document records are added only after the documents batch above
            // has been saved.
            _context.mgo_dd.AddRange(Mapper.Map<List<mgo_dd>>(ul.UlDocDd).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dd_ul" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_dg.AddRange(Mapper.Map<List<mgo_dg>>(ul.UlDocDg).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dg_ul" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_dh.AddRange(Mapper.Map<List<mgo_dh>>(ul.UlDocDh).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dh_ul" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(ul.UlDocDk).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dk_ul" && ah.EntityKeys == w.uid.ToString())));
            // docrekv entries have a composite key written as uidoc, a comma, then param. For
            // example, uidoc 15 and param 3 must match the history keys "15,3" exactly.
            _context.mgo_docrekv.AddRange(Mapper.Map<List<mgo_docrekv>>(ul.UlDocRekv).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_docrekv_ul" &&
                                       ah.EntityKeys == w.uidoc + "," + w.param)));
            _context.mgo_po.AddRange(Mapper.Map<List<mgo_po>>(ul.UlDocPo).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_po_ul" && ah.EntityKeys == w.uidoc.ToString())));
            _context.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(ul.UlPlataDoc).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_plata_doc_ul" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_lic_or.AddRange(Mapper.Map<List<mgo_lic_or>>(ul.UlDocLicOr).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_lic_or_ul" && ah.EntityKeys == w.Uid.ToString())));

            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Подчиненные документов ЮЛ. " + e);
            }

            #endregion

            #region KLI
            
            // The kli entries are checked against the same addHistoryUl list. That list holds
            // entries for every owner type, not only the ul itself.
            KliData kliData = MyFilePartDeserializer.DeserializeSyncPartUnicode<KliData>(tmpFiles);
            _context.mgo_kli.AddRange(Mapper.Map<List<mgo_kli>>(kliData.Kli).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_kli" && ah.EntityKeys == w.UidKli.ToString())));
                
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Сотрудники. " + e);
            }

            // Kli addresses go into the shared mgo_address table only after the kli rows have been
            // saved. They are selected by the "mgo_address_kli" name.
            _context.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(kliData.KliAddresses).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_address_kli" &&
                                       ah.EntityKeys == w.UidAddr.ToString())));
            
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Адреса сотрудников. " + e);
            }

            #region KLI_DOCS_1
            
            // Kli documents share the mgo_doc table with ul, ohrobj and kxo documents. Only the
            // "mgo_doc_kli" name distinguishes them here.
            KliDocsData1 kliDocsData1 = MyFilePartDeserializer.DeserializeSyncPartUnicode<KliDocsData1>(tmpFiles);
            _context.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kliDocsData1.KliDocs1).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_doc_kli" && ah.EntityKeys == w.uidoc.ToString())));

            _context.SaveChanges();
            
            #endregion
            
            #region KLI_DOCS_INCLUDE
            
            KliDocsDataInclude kliDocsDataInclude =
                MyFilePartDeserializer.DeserializeSyncPartUnicode<KliDocsDataInclude>(tmpFiles);

            // These subordinate kli records are added after the kli documents above have been
            // saved.
            _context.mgo_dg.AddRange(Mapper.Map<List<mgo_dg>>(kliDocsDataInclude.KliDocDg).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dg_kli" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_docrekv.AddRange(Mapper.Map<List<mgo_docrekv>>(kliDocsDataInclude.KliDocRekv).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_docrekv_kli" &&
                                       ah.EntityKeys == w.uidoc + "," + w.param)));
            _context.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(kliDocsDataInclude.KliPlataDoc).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_plata_doc_kli" && ah.EntityKeys == w.uid.ToString())));
            
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Документы сотрудников. " + e);
            }

            #endregion
            
            #endregion

            #region OHR_OBJ

            // Protected objects are saved first. Their addresses and the ohrobj_or rows are added
            // only after that save.
            OhrobjData ohrObjData = MyFilePartDeserializer.DeserializeSyncPartUnicode<OhrobjData>(tmpFiles);

            _context.mgo_ohrobj.AddRange(Mapper.Map<List<mgo_ohrobj>>(ohrObjData.Ohrobj).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_ohrobj" && ah.EntityKeys == w.UidOhrobj.ToString())));
                
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Охраняемые объекты. " + e);
            }

            _context.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(ohrObjData.OhrobjAddresses).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_address_ohrobj" &&
                                       ah.EntityKeys == w.UidAddr.ToString())));
            _context.mgo_ohrobj_or.AddRange(Mapper.Map<List<mgo_ohrobj_or>>(ohrObjData.OhrobjOr).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_ohrobj_or" &&
                                       ah.EntityKeys == w.UidOhror.ToString())));
                
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Адреса охраняемых объектов. " + e);
            }

            // Ohrobj documents and their dk records are saved together in a single batch.
            OhrobjDocsData ohrobjDocsData = MyFilePartDeserializer.DeserializeSyncPartUnicode<OhrobjDocsData>(tmpFiles);
            
            _context.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(ohrobjDocsData.OhrobjDocs).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_doc_ohrobj" && ah.EntityKeys == w.uidoc.ToString())));
            _context.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(ohrobjDocsData.OhrobjDocDk).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dk_ohrobj" && ah.EntityKeys == w.uid.ToString())));

            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Документы охраняемых объектов. " + e);
            }

            #endregion
            
            #region UCH

            // Uch rows are saved before their addresses, following the same parent-then-address
            // order used for kli and ohrobj.
            UchData uchData = MyFilePartDeserializer.DeserializeSyncPartUnicode<UchData>(tmpFiles);

            _context.mgo_uch.AddRange(Mapper.Map<List<mgo_uch>>(uchData.Uch).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_uch" && ah.EntityKeys == w.UidUch.ToString())));
                
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Учредители. " + e);
            }

            _context.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(uchData.UchAddresses).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_address_uch" &&
                                             ah.EntityKeys == w.UidAddr.ToString())));

            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Адреса учредителей. " + e);
            }
            
            #endregion
            
            #region KXO

            // Kxo is saved in three steps: kxo rows, then addresses, documents and kxo_or, then
            // dk, plata_doc and lic_or records.
            KxoData kxoData = MyFilePartDeserializer.DeserializeSyncPartUnicode<KxoData>(tmpFiles);
            
            _context.mgo_kxo.AddRange(Mapper.Map<List<mgo_kxo>>(kxoData.Kxo).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_kxo" && ah.EntityKeys == w.UidKxo.ToString())));
                
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. КХО. " + e);
            }

            _context.mgo_address.AddRange(Mapper.Map<List<mgo_address>>(kxoData.KxoAddresses).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_address_kxo" && ah.EntityKeys == w.UidAddr.ToString())));
            _context.mgo_doc.AddRange(Mapper.Map<List<mgo_doc>>(kxoData.KxoDocs).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_doc_kxo" && ah.EntityKeys == w.uidoc.ToString())));
            _context.mgo_kxo_or.AddRange(Mapper.Map<List<mgo_kxo_or>>(kxoData.KxoOr).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_kxo_or" && ah.EntityKeys == w.UidKxoor.ToString())));

            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. КХО (адреса, документы, оружие). " + e);
            }

            // These records are added only after the kxo documents batch above has been saved.
            _context.mgo_dk.AddRange(Mapper.Map<List<mgo_dk>>(kxoData.KxoDocDk).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_dk_kxo" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_plata_doc.AddRange(Mapper.Map<List<mgo_plata_doc>>(kxoData.KxoPlataDoc).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_plata_doc_kxo" && ah.EntityKeys == w.uid.ToString())));
            _context.mgo_lic_or.AddRange(Mapper.Map<List<mgo_lic_or>>(kxoData.KxoDocLicOr).Where(w =>
                addHistoryUl.Any(ah => ah.EntityTypeName == "mgo_lic_or_kxo" && ah.EntityKeys == w.Uid.ToString())));
            
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Подчиненные документов КХО. " + e);
            }
            

            #endregion

            // Replaying in ascending date order means that when one column changed several times,
            // the latest value is the one left in the row.
            foreach (var u in updateHistoryDtosUl.OrderBy(a=>a.Date))
            {
                try
                {
                    // Keys and key columns are matched by position. If there are fewer keys than
                    // columns, ids[i] throws, and the catch below reports it with the entity name.
                    var ids = u.EntityKeys.Split(',');
                    var cols = u.EntityKeyColumns.Split(',');
                    string whereCond = "";
                    var keyParams = new List<MySqlParameter>();

                    // For columns "uidoc,param" and keys "15,3", the condition becomes
                    // "`uidoc`=@key0 and `param`=@key1", with the values "15" and "3" bound as
                    // string parameters.
                    for (int i = 0; i < cols.Length; i++)
                    {
                        if (i > 0)
                        {
                            whereCond += " and ";
                        }

                        whereCond += QuoteIdentifier(cols[i]) + "=@key" + i;
                        keyParams.Add(new MySqlParameter("@key" + i, ids[i]));
                    }

                    // The history stores the owner-qualified name. ConvertNewTableToOld gives the
                    // table name that the UPDATE targets.
                    var oldTable = OldToNewTableNameConverter.ConvertNewTableToOld(u.EntityTypeName);
                    
                    // The value starts as a string parameter. The checks below retype it, and the
                    // last check that matches wins. Values that match none of them, such as
                    // numbers, stay strings.
                    var propVal = new MySqlParameter("@propVal", u.PropertyNewValue);

                    // Text that bool.TryParse accepts, such as "True" or "false", is sent as a
                    // boolean.
                    if (bool.TryParse(u.PropertyNewValue, out bool boolParsed))
                    {
                        propVal = new MySqlParameter("@propVal", boolParsed);
                    }

                    // Text in day.month.year form with a two-digit hour becomes a DateTime.
                    if (DateTime.TryParseExact(u.PropertyNewValue, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None,
                        out DateTime dateParsed))
                    {
                        propVal = new MySqlParameter("@propVal", dateParsed);
                    }

                    // This pattern also accepts a one-digit hour. A two-digit hour matches both
                    // patterns and gives the same value.
                    if (DateTime.TryParseExact(u.PropertyNewValue, "dd.MM.yyyy H:mm:ss",System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None,
                        out DateTime dateParsed2))
                    {
                        propVal = new MySqlParameter("@propVal", dateParsed2);
                    }

                    // The new value comes first, followed by the key parameters, and all of them
                    // are bound by name.
                    var updateParams = new List<MySqlParameter>()
                    {
                        propVal
                    };
                    updateParams.AddRange(keyParams);
                    
                    // Values travel as parameters. Table and column names cannot be parameters, so
                    // they are wrapped by QuoteIdentifier instead.
                    DatabaseHelper.ExecuteNonQueryCommand(@"update " + QuoteIdentifier(oldTable) + @"
                            set " + QuoteIdentifier(u.PropertyName) + @" = @propVal
                            where " + whereCond , updateParams, null,null);
                }
                catch (Exception e)
                {
                    // A failing update stops the loop. Updates already executed and rows already
                    // saved stay in place.
                    throw new Exception("Ошибка сохранения. Применение истории изменений (" + u.EntityTypeName + "). " + e);
                }
            }
 
            #region Чистим набор изменений
            
            // The cut-off comes from the incoming package's ul record, not from the stored ulBase.
            var clearToDate = ul.Ul.AnotherDbUploadDateTime;

            // The parameter type is fixed as Timestamp so the comparison with tm is done on a date
            // value.
            var clearToDateParam = new MySqlParameter("@clearToDate", MySqlDbType.Timestamp);
            clearToDateParam.Value = clearToDate;

            var uidUlParam = new MySqlParameter("@uidUl", ulBase.UidUl.ToString());

            // Update history for this UidUl up to the package cut-off is removed. The add history
            // is cleared the same way next, with the same two parameters.
            DatabaseHelper.ExecuteNonQueryCommand(@"delete from mgo_update_history 
                    where UidUl=@uidUl and tm <= @clearToDate;", new List<MySqlParameter>()
                    {
                        uidUlParam,
                        clearToDateParam
                    }, null,null);

            DatabaseHelper.ExecuteNonQueryCommand(@"delete from mgo_add_history 
                    where UidUl=@uidUl and tm <= @clearToDate;", new List<MySqlParameter>()
                    {
                        uidUlParam,
                        clearToDateParam
                    }, null,null);
            
            #endregion
            
            #region Обновляем дату даты синхронизации

            // The record is fetched again and its sync fields are set. Only this change is saved
            // here.
            ulBase = _context.mgo_ul.FirstOrDefault(o => o.UidUl == ul.Ul.UidUl);
            // The next call filters history by Date > this value, so entries from this package are
            // not applied twice.
            ulBase.AnotherDbUploadDateTime = ul.UploadDate;
            ulBase.DateDownload = DateTime.Now;
            ulBase.IsSynced = true;
            
            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка сохранения. Обновление даты загрузки ЮЛ. " + e);
            }
            
            #endregion
                
            // Null signals success. The only non-null return is the missing-record message above.
            return null;
        }

        /// <summary>
        /// The name is trimmed, any backtick is doubled, and the result is wrapped in backticks.
        /// For example, " a`b " becomes "`a``b`".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + name.Trim().Replace("`", "``") + "`";
        }
    }
}
