/*
 * Brings a MySQL database up to the level this program expects and records which schema updates
 * have already run. ApplyUpdates opens one connection and compares the stored program version with
 * the running one. It then makes sure the MigrationsInfo table exists and takes an UpdatesLocker.
 * On a version change it reruns the embedded dictionary and data scripts. It also applies each
 * IDbUpdate from GetDbUpdates that MigrationsInfo does not yet list, each in its own transaction.
 * Progress is reported through the static Updating event and completion through Updated, and
 * errors travel as an accumulated string rather than exceptions. Marker files next to the
 * application can then switch the stored program type, and the other public methods serve startup
 * version checks and database creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.DbUpdates.Updates;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{    
    /// <summary>
    /// All members are static, so the Database field and the Updating and Updated events are shared
    /// by every caller in the process.
    /// </summary>
    public class DbUpdatesService
    {
        /// <summary>
        /// Assigned from the connection's database name in ApplyUpdates and
        /// ForceUpdateDictionaries, and passed to CreateMigrationsInfo and every IDbUpdate.Execute
        /// so they can refer to the schema by name.
        /// </summary>
        public static string Database = "";

        /// <summary>
        /// Raised with a null sender before each named step; UpdateVersion, ResetNoShowNewsVersion,
        /// Update_Dictionaries and Update_Data pass their own method name as the message, and the
        /// same handler is handed on to CreateMigrationsInfo and each IDbUpdate.
        /// </summary>
        public static event EventHandler<UpdateInformation> Updating;
        /// <summary>
        /// Raised once near the end of ApplyUpdates with both sender and arguments null, so
        /// handlers must not read the arguments; early returns for errors or a held lock skip it.
        /// </summary>
        public static event EventHandler<UpdateInformation> Updated;

        /// <summary>
        /// Event payload for Updating; its Message carries the name of the step that is about to
        /// run.
        /// </summary>
        public class UpdateInformation : EventArgs
        {
            public UpdateInformation()
            {
            }
            public UpdateInformation(string msg)
            {
                Message = msg;
            }

            public string Message { get; set; }
        }
        /// <summary>
        /// Применение обновлений
        /// </summary>
        /// <param name="beforeUpdate">Действие выполняемое перед обновлениями (или при проверки обновлений), если обновлений нет, действие не выполняется</param>
        /// <returns>Ошибки применения обновлений</returns>
        public static string ApplyUpdates(Action beforeUpdate = null)
        {
            // Each step appends to this string or returns a new value for it; an empty string at
            // the end means no step reported an error.
            var errors = "";

            List<IDbUpdate> dbUpdates;
            // This connection carries the version check, the migrations table check, the update
            // pass and the MigrationsInfo writes; GetLastUpdateName and the locker each get a
            // connection of their own.
            using (var cn = DatabaseHelper.GetMySqlConnection())
            {
                // Stored in the shared field before any update runs, because the update objects
                // receive it as an argument.
                Database = cn.Database;
                cn.Open();

                // проверить и обновить до новой версии сразу при подключении
                bool isNewVersion = IsNewVersion(ref errors, cn);

                //итеративное обновление
                errors = new CreateMigrationsInfo().Execute(errors, cn, Database, Updating);
                // The string returned by CreateMigrationsInfo replaces errors, so it decides
                // whether a message added by IsNewVersion survives; any non-blank result ends the
                // run here, before the lock, the program-type checks and the Updated event.
                if (!string.IsNullOrWhiteSpace(errors))
                {
                    return errors;
                }

                // List order is execution order, and the same list drives both the pending check
                // and the update loop below.
                dbUpdates = GetDbUpdates();
                bool isUpdateExisted = false;
                // Only the final list entry is probed. If its class name is already in
                // MigrationsInfo, the whole update pass is skipped, so a new update must be
                // appended at the end of GetDbUpdates to be picked up. isUpdateExisted is true
                // when that last entry has not been recorded yet.
                IDbUpdate lastUpdate = dbUpdates.LastOrDefault();
                if (lastUpdate != null)
                {
                    isUpdateExisted = !UpdateExists(lastUpdate.GetType().Name, cn);
                }
                // beforeUpdate runs at most once, and only when there is work: a newer program
                // version or an unrecorded last update. It runs before the lock is taken.
                if ((isNewVersion || isUpdateExisted) && beforeUpdate != null)
                {
                    beforeUpdate();
                }

                // The locker uses a separate connection, and each branch below checks the lock on
                // its own, so the update pass is guarded even when the version did not change.
                using (UpdatesLocker updatesLocker = new UpdatesLocker(DatabaseHelper.GetMySqlConnection()))
                {
                    //если есть новая версия, обновить словари
                    if (isNewVersion)
                    {
                        // When CheckAndLockUpdates fails, the run returns the locker's message
                        // instead of errors and skips every later step, including the Updated
                        // event.
                        if (!updatesLocker.CheckAndLockUpdates())
                        {
                            return updatesLocker.LockedMessage;
                        }
                        // Dictionaries are reloaded before data from embedded scripts.
                        // UpdateVersion is then called whatever these two returned, so the new
                        // version is stored even if a dictionary script failed.
                        errors = Update_Dictionaries(errors, cn);
                        errors = Update_Data(errors, cn);

                        UpdateVersion(ref errors, cn);
                    }

                    //если есть обновления БД, накатить
                    if (isUpdateExisted)
                    {
                        if (!updatesLocker.CheckAndLockUpdates())
                        {
                            return updatesLocker.LockedMessage;
                        }

                        // Read over a fresh connection that GetLastUpdateName opens and closes
                        // itself. The name is that of the MigrationsInfo row with the highest
                        // Order, or empty when the table has no rows.
                        string lastUpdatedName = GetLastUpdateName(DatabaseHelper.GetMySqlConnection());
                        bool needUpdate = false;
                        foreach (var dbUpdate in dbUpdates)
                        {
                            string updateName = dbUpdate.GetType().Name;

                            // The loop skips entries until it reaches the last recorded name, then
                            // handles that entry and every one after it. For example, with list A,
                            // B, C, D and B recorded last, A is skipped, B starts the range but is
                            // already recorded, and C and D run. An empty name starts from the
                            // first entry. A name that matches no entry never starts the range, so
                            // nothing runs.
                            if (updateName == lastUpdatedName || string.IsNullOrWhiteSpace(lastUpdatedName))
                            {
                                needUpdate = true;
                            }

                            if (needUpdate)
                            {
                                // Entries from the start point on are still checked one by one, so
                                // an update already in MigrationsInfo is skipped rather than
                                // executed twice.
                                if (!UpdateExists(updateName, cn))
                                {
                                    // Each update gets its own transaction, so a failure undoes
                                    // only that update. Updates committed earlier in this loop
                                    // stay applied.
                                    using (var transaction = cn.BeginTransaction())
                                    {
                                        errors = dbUpdate.Execute(errors, cn, Database, Updating, transaction);
                                        // Execute returns the accumulated errors. Any non-empty
                                        // value rolls back this update and stops the loop, which
                                        // leaves it and all later entries unrecorded for the next
                                        // run.
                                        if (!String.IsNullOrEmpty(errors))
                                        {
                                            transaction.Rollback();
                                            break;
                                        }
                                        else
                                        {
                                            // The MigrationsInfo row is written before Commit. If
                                            // that insert throws, the exception leaves
                                            // ApplyUpdates and the using block disposes the
                                            // transaction without committing it.
                                            UpdateComplete(updateName, cn);
                                            transaction.Commit();
                                        }                                        
                                    }
                                }
                            }
                        }
                    }

                    if (isNewVersion)
                    {
                        // Runs after the update loop, whose list includes
                        // AddToWorkersNoShowNewsVersion, and only when the program version
                        // changed.
                        ResetNoShowNewsVersion(ref errors, cn);
                    }

                    // Reached only when neither lock check returned early.
                    updatesLocker.UnlockUpdates();
                }
            }

            // These run after the connection is disposed and regardless of whether anything was
            // updated. Each one acts on its own marker file. When several markers exist, the one
            // applied last here decides the stored ProgramType.
            CheckAndSetBellatorProgram();

            CheckAndSetChopProgram();

            CheckAndSetLicensesProgram();

            CheckAndSetPoliceDeptProgram();

            if (Updated != null)
            {
                // The null check keeps the call from throwing when no handler is attached.
                Updated(null, null);
            }

            // Carries any messages from the version, dictionary, data and update steps. A failed
            // update shows up here even though the program-type checks and Updated have already
            // run.
            return errors;
        }

        /// <summary>
        /// Builds a fresh list on every call; the count covers all updates known to this build, not
        /// only those recorded in the database.
        /// </summary>
        public static int GetUpdatesCount()
        {
            return GetDbUpdates().Count;
        }

        /// <summary>
        /// Each entry is recorded in MigrationsInfo under its class name. Renaming a class makes it
        /// look unapplied. Two classes with the same name would make the second look already
        /// applied. The last entry decides whether ApplyUpdates runs the pass at all.
        /// </summary>
        private static List<IDbUpdate> GetDbUpdates()
        {
            return new List<IDbUpdate>
            {
                new Update_mgo_kli_vidpp_prot(),
                new Update_index_nomdocstr(),
                new Update_dump(),
                new Update_lickey_in_mgo_ul(),
                new Update_IsDocCreated_to_mgo_results(),
                new Update_Results_Protocols(),
                new Update_TOU_to_mgo_uvd(),
                new Update_Priznak_to_mgo_kli(),
                new Update_mgo_kli_StopCd(), 
                new Update_SecObj_StopCd(), 
                new Update_WorkersWD(),
                new Update_admin(),
                new Update_mgo_kli_komissname(),
                new Update_mgo_uvd_unload_ver(),
                new Update_prim_in_mgo_prim(),
                new Update_mgo_datagrid_column_data(),
                new Update_Priznak_to_mgo_ul(),
                new Update_TypeOfService_to_mgo_doc(), 
                new Update_mgo_delete_history(),
                new Update_Kli_Downloaded(),
                new Update_OhrObj_Downloaded(),
                new Update_mgo_delete_history2(),
                new Update_mgo_workers_can_read(),
                new Update_Kli_Priznak_Prigl(),
                new Update_EntityKey_to_mgo_delete_history(),
                new Update_Kli_Priznak_Predpisanie(),
                new Update_mgo_uid_1(),
                new Update_mgo_uid_2(),
                new Update_mgo_uid_3(),
                new Update_mgo_uid_4(),
                new Update_mgo_uid_5(),
                new Update_mgo_uid_6_clients(),
                new Update_mgo_doc_blanknumber(),
                new Update_mgo_ul_ogrn_date(),
                new Update_mgo_uch_birthday(),
                new Update_mgo_ul_keyovdlicens(),
                new Update_mgo_uvd_prog_type(),
                new Update_mgo_uvd_prog_type_fix(),
                new Update_mgo_doc_reason(),
                new Update_mgo_ul_prim(),
                new Update_index_mgo_ul_dateot(),
                new Update_index_mgo_kli_dateot(),
                new Update_index_OhrObj_dateot(),
                new Update_index_mgo_kxo_or_dateot(),
                new Update_index_mgo_doc_datedoc(),
                new Update_index_mgo_doc_datedo(),
                new Update_index_mgo_doc_dt_status(),
                new Update_mgo_kxo_or_uidoc(),
                new UpdateKliPrUdloTask(),
                new UpdateSlovPrLicense(),
                new UpdateTarifReason(),
                new Update_index_mgo_delete_history(),
                new UpdateAddSchedule(),
                new UpdateAddSettings(),
                new Update_OhrObjNumber(),
                new Update_OhrObj_JobInstruction(),
                new UpdateUl_LicDeloInBellator(),
                new Update_Remove_Key(),
                new mgo_delete_history_20141204(),
                new mgo_update_history_20150114(),
                new mgo_add_history_20150114(),
                new mgo_delete_history_20150115(),
                new mgo_ul_20150115(),
                new mgo_all_history_20150121(),
                new remove_empty_tm_20150122(),
                new normalize_ohrobjs_20150126(),
                new mgo_all_history_20150129(),
                new mgo_ul_20150202(),
                new mgo_ul_20150226(),
                new AddDateStatus(),
                new Update_Mkrn_in_mgo_address(),
                new UpdateMigrateProgramTypeToSetting(),
                new UpdateKliTipDocPp(),
                new UpdateUlKpp(),
                new AddPrAndDateStatus(),
                new AddDateStatusDd(),
                new AddDateStatusDg(),
                new AddDateStatusDh(),
                new AddDateStatusDk(),
                new AddDateStatusPlataDoc(),
                new AddPrStatusDd(),
                new AddPrStatusDg(),
                new AddPrStatusDh(),
                new AddPrStatusDk(),
                new AddPrStatusPlataDoc(),
                new AddPrGbrToUl(),
                new CreateMgoNotifications(),
                new AddToKliNouKeyDateStatus(),
                new AddToObjNumZayNumVhod(),
                new AddToUvdComissionCode(),
                new AddToKliSerialNumber(),
                new ChangeNotificationTypeField(),
                new AddToUvdOlrrCode(),
                new AddToDocCity(),
                new AddToUvdTimeLastReadingNotice(),
                new AddToDocBookingStatus(),
                new AddToKliPrMed(),
                new AddToOhrObjPrSpecSr(),
                new AddToKxoPrNoBase(),
                new AddToUlPrSpecSr(),
                new AddToKliPrPersonalData(),
                new ChangeOhrObjTypeField(),
                new AddToOhrObjOrStatus(),
                new AlterNotificationsNotificationText(),
                new AddSyncDataToBellator(),
                new AddBackupSchedulerToSetting(),
                new Update_Settings_Length(),
                new AddChopNumToUl(),
                new SetChopNumInUl(),
                new AddToUlPrNoBaseKxo(),
                new AddPrimToDoc(),
                new AddPrimToKli(),
                new AddPrimToKxo(),
                new AddPrimToKxoOr(),
                new AddPrimToOhrObj(),
                new AddPrimToUch(),
                new ChangeAddressDateot(),
                new AddToUlLicDateSrok(),
                new AddToDocStatusPp(),
                new AddProtCkToKli(),
                new AddToWorkersCanFull(),
                new AddLoginStatusToUl(),
                new AddLoginStatusToAddress(),
                new AddLoginStatusToDoc(),
                new AddLoginStatusToKli(),
                new AddLoginStatusToOhrObj(),
                new AddLoginStatusToKxo(),
                new AddLoginStatusToKxoOr(),
                new AddLoginStatusToUch(),
                new AddInfoToAddHistory(),
                new AddInfoToUpdateHistory(),
                new AddPrimToUvd(),
                new AddPrimToWorkers(),
                new ChangeKliFieldCkUlName(),
                new ChangeUvdAnotherDbUploadDateTime(),
                new AddDateAddAndEditToAddress(),
                new AddDateAddAndEditToDoc(),
                new AddDateAddAndEditToKli(),
                new AddDateAddAndEditToKxo(),
                new AddDateAddAndEditToKxoOr(),
                new AddDateAddAndEditToOhrObj(),
                new AddDateAddAndEditToUch(),
                new AddDateAddAndEditToUl(),
                new AddToResultsUidUvd(),
                new AddToKliUdloDateSrok(),
                new ChangeDocDtStatusToDateTime(),
                new AddProgramTypeToUl(),
                new AddProgramTypeToAddress(),
                new AddProgramTypeToDoc(),
                new AddProgramTypeToKli(),
                new AddProgramTypeToKxo(),
                new AddProgramTypeToKxoOr(),
                new AddProgramTypeToOhrObj(),
                new AddProgramTypeToUch(),
                new AddDateAndLoginDownloadToUl(),
                new AddNomAktPpToKli(),
                new AddNomLicToUl(),
                new AddSnilsToKli(),
                new AddRegionKodOpToAddress(),
                new AddPassportToKli(),
                new AddToUlRxiDateSrok(),
                new AddToKliMedDateSrok(),
                new CreateMgoScans(),
                new AddToKliKodkatPp(),
                new AddToDocUidNou(),
                new AddToKliMedDateSrok3(),
                new AddToDocMedForma(),
                new AddToWorkersNoShowNewsVersion(),
                new AddToKliTelefonEmailUvedomPp(),
                new AddToUlUchUrStatus(),
                new AddToDocUvedomPp(),
                new ChangeDeloNumInUl(),
                new AddToUlIsRukPk(),
                new AddToKliMedDateSrok2Chou(),
                new CreateTbOhrobjOther(),
                new ChangePrikazNumInKli(),
                new AddNomErulToUl(),
                new AddNomErulToDoc(),
                new ChangeNomdocstrInDoc(),
                new AddIndexStatusToAddress(),
                new AddIndexStatusToDoc(),
                new AddIndexUidocToKxoOr(),
                new AddToUlPkrDateSrok(),
                new AddIndexProgTypeToUl(),
                new AddIndexProgTypeToOhrObj(),
                new AddIndexProgTypeToKli(),
                new AddIndexProgTypeToAddress(),
                new AddIndexProgTypeToDoc(),
                new UpdateAddHistory(),
                new UpdateAddHistory2(),
                new UpdateAddHistory3(),
                new ChangeDkIndex(),
                new UpdateKliDolg(),
                new AlterKxoName255(),
                new UpdateAdresKodRegion(),
                new UpdateDocKodRegion(),
                new AddToKliKodRegionPp(),
                new AddToKxoKodRegion(),
                new AddToUlUidUvdKxo(),
                new AddToKxoUidUvd(),
                new UpdateAdresKodRegionFromSlov(),
                new ChangeDdDgDhIndex(),
                new UpdateWorkersUidUvd(),
                new ChangeUidUvdKxoInUl(),
                new AddOrCountActToKxo(),
                new CreateMgoLicOr(),
                new UpdateParentTypeForTipDoc302(),
                new UpdateDocStatus0(),
                new AddMedDateToKli(),
                new AddToObjKodRegionUidUvd(),
                new AddFioLoginToAdres(),
                new AddFioLoginToDoc(),
                new AddFioLoginToDocScans(),
                new AddFioLoginToKli(),
                new AddFioLoginToKxoOr(),
                new AddFioLoginToOhrObj(),
                new AddFioLoginToPlataDoc(),
                new AddFioLoginToUch(),
                new AddFioLoginToUl(),
                new AddKodRegionToUl(),
                new UpdateUvdUlAdres(),
            };
        }

        /// <summary>
        /// Проверка наличия обновления в таблице истории миграций
        /// </summary>
        /// <param name="updateName"></param>
        /// <param name="cn"></param>
        /// <returns></returns>
        public static bool UpdateExists(string updateName, MySqlConnection cn)
        {
            // Counts rows with this exact name; any count above zero means the update has been
            // applied.
            var cmdUpdateExists = new MySqlCommand(@"
                    select count(*) from MigrationsInfo
                    WHERE UpdateName = @updateName", cn);
            cmdUpdateExists.Parameters.AddWithValue("@updateName", updateName);

            var exists = false;

            try
            {
                // Any exception, including a failed parse of the count, is logged and rethrown.
                // Inside ApplyUpdates it therefore escapes the method instead of being added to
                // errors.
                exists = Int32.Parse(cmdUpdateExists.ExecuteScalar().ToString()) > 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
                throw;
            }

            return exists;
        }

        /// <summary>
        /// Добавление информации об обновлении в таблицу истории миграций
        /// </summary>
        /// <param name="updateName"></param>
        /// <param name="cn"></param>
        public static void UpdateComplete(string updateName, MySqlConnection cn)
        {
            // Values are positional: a new UUID, the server's current time, the update name and 0.
            // The insert depends on MigrationsInfo having these four columns in this order.
            var cmdInsertIntoMigrationsInfo = new MySqlCommand(@"
                    INSERT INTO MigrationsInfo VALUES (UUID(), NOW(), @updateName, 0)", cn);
            cmdInsertIntoMigrationsInfo.Parameters.AddWithValue("@updateName", updateName);

            try
            {
                cmdInsertIntoMigrationsInfo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Logged and rethrown; in the ApplyUpdates loop this leaves the current
                // transaction uncommitted.
                Logger.WriteLog(ex.ToString());
                throw;
            }
        }

        public static string GetLastUpdateName(MySqlConnection cn)
        {
            // Lets callers pass either an open or a closed connection; only a connection opened
            // here is closed again.
            bool isConnectionOpenedHere = false;

            if (cn.State != System.Data.ConnectionState.Open)
            {
                cn.Open();
                isConnectionOpenedHere = true;
            }

            var lastUpdateName = "";

            // Order is quoted with backticks because it is an SQL keyword; descending order with
            // limit 1 yields the most recent row by that column.
            var cmd = new MySqlCommand(string.Format(@"select UpdateName from migrationsinfo as mi order by mi.`Order` desc limit 1"), cn);
            try
            {
                var result = cmd.ExecuteScalar();
                // An empty table gives a null scalar, which leaves the result as an empty string,
                // so ApplyUpdates treats the database as starting from the first update.
                if (result != null)
                {
                    lastUpdateName = result.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
                throw;
            }
            finally
            {
                if (isConnectionOpenedHere)
                {
                    cn.Close();
                }
            }

            return lastUpdateName;
        }

        internal static void SetBellatorProgram(string key, string cnString)
        {
            // Does nothing unless key equals the fixed text that CheckAndSetBellatorProgram passes
            // in.
            if (key == "Please, execute this insert AFLKJASLDKJA")
            {
                var cn = DatabaseHelper.GetMySqlConnection(cnString);
                using (cn)
                {
                    cn.Open();

                    var checkMgoUvdRec = new MySqlCommand(@"
                        select count(*) from mgo_uvd", cn);
                    // When mgo_uvd has no rows, one row is inserted with a new UUID, region '77',
                    // pr_cur '1' and prompt texts in the name columns, so the table is not left
                    // empty.
                    if (int.Parse(checkMgoUvdRec.ExecuteScalar().ToString()) <= 0)
                    {
                        var cmd = new MySqlCommand(@"INSERT INTO `mgo_uvd` (`UidUvd`, `region`, `name_ao`, `name_uvd`, `name_bellator`, `pr_cur`)
                                VALUES (UUID(), '77', '', 'Введите наименование УВД', 'Введите наименование ЛРР', '1')", cn);
                        cmd.ExecuteNonQuery();
                    }
                    // The program type is written through SettingsService and its own repository,
                    // not through the connection opened above.
                    var settingsService = new SettingsService(new Repository.Concrete.SettingsRepository());
                    settingsService.ProgramType = SettingsService.ProgramTypeEnum.Bellator;
                }
            }
        }

        internal static void SetPoliceDeptProgram(string key, string cnString)
        {
            // Same pattern as SetBellatorProgram, with its own key; it stores ProgramTypeEnum.Dd.
            if (key == "Please, execute this update LaskJFfa1Ofahak")
            {
                var cn = DatabaseHelper.GetMySqlConnection(cnString);
                using (cn)
                {
                    cn.Open();

                    var checkMgoUvdRec = new MySqlCommand(@"
                        select count(*) from mgo_uvd", cn);
                    if (int.Parse(checkMgoUvdRec.ExecuteScalar().ToString()) <= 0)
                    {
                        var cmd = new MySqlCommand(@"INSERT INTO `mgo_uvd` (`UidUvd`, `region`,  `name_ao`, `name_uvd`, `name_bellator`, `pr_cur`) 
                                VALUES (UUID(), '77',  '', 'Введите наименование УВД', 'Введите наименование ЛРР', '1')", cn);
                        cmd.ExecuteNonQuery();
                    }
                    var settingsService = new SettingsService(new Repository.Concrete.SettingsRepository());
                    settingsService.ProgramType = SettingsService.ProgramTypeEnum.Dd;
                }
            }
        }

        internal static void SetLicensesProgram(string key, string cnString)
        {
            // Same pattern as SetBellatorProgram, with its own key; it stores ProgramTypeEnum.Lc.
            if (key == "Please, execute this update AdLc*#JDKSAuj32kads")
            {
                var cn = DatabaseHelper.GetMySqlConnection(cnString);
                using (cn)
                {
                    cn.Open();

                    var checkMgoUvdRec = new MySqlCommand(@"
                        select count(*) from mgo_uvd", cn);
                    if (int.Parse(checkMgoUvdRec.ExecuteScalar().ToString()) <= 0)
                    {
                        var cmd = new MySqlCommand(@"INSERT INTO `mgo_uvd` (`UidUvd`, `region`, `name_ao`, `name_uvd`, `name_bellator`, `pr_cur`) 
                                VALUES (UUID(), '77',  '', 'Введите наименование УВД', 'Введите наименование ЛРР', '1')", cn);
                        cmd.ExecuteNonQuery();
                    }
                    var settingsService = new SettingsService(new Repository.Concrete.SettingsRepository());
                    settingsService.ProgramType = SettingsService.ProgramTypeEnum.Lc;
                }
            }
        }

        internal static void SetChopProgram(string key, string cnString)
        {
            // Same pattern as SetBellatorProgram, with its own key; it stores
            // ProgramTypeEnum.Chop.
            if (key == "Please, execute this update T^&*I()OALKF")
            {
                var cn = DatabaseHelper.GetMySqlConnection(cnString);
                using (cn)
                {
                    cn.Open();

                    var checkMgoUvdRec = new MySqlCommand(@"
                        select count(*) from mgo_uvd", cn);
                    if (int.Parse(checkMgoUvdRec.ExecuteScalar().ToString()) <= 0)
                    {
                        var cmd = new MySqlCommand(@"INSERT INTO `mgo_uvd` (`UidUvd`, `region`,  `name_ao`, `name_uvd`, `name_bellator`, `pr_cur`)
                                VALUES (UUID(), '77', '', 'Введите наименование УВД', 'Введите наименование ЛРР', '1')", cn);
                        cmd.ExecuteNonQuery();
                    }
                    var settingsService = new SettingsService(new Repository.Concrete.SettingsRepository());
                    settingsService.ProgramType = SettingsService.ProgramTypeEnum.Chop;
                }
            }
        }

        private static void CheckAndSetBellatorProgram()
        {
            // The marker file is looked up in the application folder; its presence alone triggers
            // the switch, and its content is not read.
            var file = Path.Combine(PathHelper.GetApplicationPath(), @"FWnf43jaKFDnsdfkJRWE.tmp");
            if (File.Exists(file))
            {
                SetBellatorProgram("Please, execute this insert AFLKJASLDKJA", "");
            }

            // Deletion is attempted whether or not the file existed; File.Delete does not throw
            // for a missing file, and other failures are only logged. An exception from
            // SetBellatorProgram propagates before this point, so the marker stays for the next
            // run.
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
            }            
        }

        private static void CheckAndSetChopProgram()
        {
            // Same marker pattern as CheckAndSetBellatorProgram, switching to ProgramTypeEnum.Chop
            // through SetChopProgram.
            var file = Path.Combine(PathHelper.GetApplicationPath(), @"F9jHdiAjengkJhsnenjR.tmp");
            if (File.Exists(file))
            {
                SetChopProgram("Please, execute this update T^&*I()OALKF", "");
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
            }
        }

        private static void CheckAndSetLicensesProgram()
        {
            // Same marker pattern as CheckAndSetBellatorProgram, switching to ProgramTypeEnum.Lc
            // through SetLicensesProgram.
            var file = Path.Combine(PathHelper.GetApplicationPath(), @"F91klKHlsek3LvJdPfdsmer3.tmp");
            if (File.Exists(file))
            {
                SetLicensesProgram("Please, execute this update AdLc*#JDKSAuj32kads", "");
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
            }
        }

        private static void CheckAndSetPoliceDeptProgram()
        {
            // Same marker pattern as CheckAndSetBellatorProgram, switching to ProgramTypeEnum.Dd
            // through SetPoliceDeptProgram.
            var file = Path.Combine(PathHelper.GetApplicationPath(), @"K01kasdll12kj5bj2.tmp");
            if (File.Exists(file))
            {
                SetPoliceDeptProgram("Please, execute this update LaskJFfa1Ofahak", "");
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
            }
        }

        public static string ForceUpdateDictionaries()
        {
            // Reruns the dictionary and data scripts without a version check or a lock. It leaves
            // prog_ver and MigrationsInfo unchanged. Updating is still raised for both steps.
            var errors = "";

            using (var cn = DatabaseHelper.GetMySqlConnection())
            {
                Database = cn.Database;
                cn.Open();

                errors = Update_Dictionaries(errors, cn);
                errors = Update_Data(errors, cn);
            }

            return errors;
        }

        public static bool IsDbVersionOlderThanMy()
        {
            // Exceptions from opening or querying are not caught here and reach the caller.
            var result = false;
            
            using (var cn = DatabaseHelper.GetMySqlConnection())
            {
                cn.Open();
                var cmECheckAssemblyVersion = new MySqlCommand(String.Format(@"select prog_ver from mgo_uvd LIMIT 1"), cn);
                var programVersion = cmECheckAssemblyVersion.ExecuteScalar();
                // A missing row or a NULL column ends up as an empty string, which is then
                // compared as the stored version.
                string strProgramVersion = "";
                if (programVersion != null)
                {
                    strProgramVersion = programVersion.ToString();
                }

                // The stored version is the first argument and the program version the second, the
                // reverse of IsNewVersion. The result is the negation of the helper.
                result = !AssemblyHelper.Ver2GreaterOrEqualVer1(strProgramVersion, AssemblyHelper.GetProgramVersion());
            }

            return result;
        }

        public static bool IsDbMinorVersionNewerThanProg()
        {
            var result = false;

            using (var cn = DatabaseHelper.GetMySqlConnection())
            {
                cn.Open();
                var cmECheckAssemblyVersion = new MySqlCommand(String.Format(@"select prog_ver from mgo_uvd LIMIT 1"), cn);
                var programVersion = cmECheckAssemblyVersion.ExecuteScalar();
                string strProgramVersion = "";
                if (programVersion != null)
                {
                    strProgramVersion = programVersion.ToString();
                }

                // Same read as IsDbVersionOlderThanMy, but the stored and program versions go
                // straight to AssemblyHelper.MinorVer1GreaterOrEqualVer2 without negation.
                result = AssemblyHelper.MinorVer1GreaterOrEqualVer2(strProgramVersion, AssemblyHelper.GetProgramVersion());
            }

            return result;
        }

        /// <summary>
        /// Проверка наличия новой версии программы относительно версии БД
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        private static bool IsNewVersion(ref string errors, MySqlConnection cn)
        {
            // Returns false on any failure and appends a message instead. ApplyUpdates then passes
            // that message on to CreateMigrationsInfo.
            var result = false;

            try
            {
                // Runs on the caller's already open connection and reads prog_ver from the first
                // row of mgo_uvd.
                var cmECheckAssemblyVersion = new MySqlCommand(String.Format(@"select prog_ver from mgo_uvd LIMIT 1"), cn);
                var programVersion = cmECheckAssemblyVersion.ExecuteScalar();
                string strProgramVersion = "";
                if (programVersion != null)
                {
                    strProgramVersion = programVersion.ToString();
                }

                // The program version is the first argument and the stored one the second. A
                // negated helper result marks the running program as newer, which triggers the
                // dictionary reload and version write.
                if (!AssemblyHelper.Ver2GreaterOrEqualVer1(AssemblyHelper.GetProgramVersion(), strProgramVersion))
                {
                    result = true;               
                }
            }
            catch (Exception ex)
            {
                errors += "Ошибка проверки версии: " + ex.ToString() + Environment.NewLine;
            }

            return result;
        }        

        /// <summary>
        /// Обновление версии БД
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        private static void UpdateVersion(ref string errors, MySqlConnection cn)
        {
            try
            {
                if (Updating != null)
                {
                    Updating(null, new UpdateInformation(MethodBase.GetCurrentMethod().Name));
                }

                // The statement has no WHERE clause, so it sets prog_ver on every row of mgo_uvd.
                var cmd = new MySqlCommand("UPDATE mgo_uvd SET prog_ver=@progVer", cn);
                cmd.Parameters.AddWithValue("@progVer", AssemblyHelper.GetProgramVersion());
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
        }

        private static void ResetNoShowNewsVersion(ref string errors, MySqlConnection cn)
        {
            try
            {
                if (Updating != null)
                {
                    Updating(null, new UpdateInformation(MethodBase.GetCurrentMethod().Name));
                }

                // Clears NoShowNewsVersion for every worker row. Failures are added to errors and
                // do not stop ApplyUpdates.
                var cmd = new MySqlCommand("UPDATE mgo_workers SET NoShowNewsVersion=0", cn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка сброса NoShowNewsVersion: " + ex.ToString() + Environment.NewLine;
            }
        }

        /// <summary>
        /// Обновление справочников
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        private static string Update_Dictionaries(string errors, MySqlConnection cn)
        {
            // Eleven embedded scripts run in this order on the caller's connection. The first one
            // that throws skips all the rest and adds a single message to errors.
            try
            {
                if (Updating != null)
                {
                    Updating(null, new UpdateInformation(MethodBase.GetCurrentMethod().Name));
                }

                //Справочники
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_general.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_gun.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_region.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_slovso.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_streets.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_slovkodolrr.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_slovpolicedep.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_slovkodregion.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_shablons.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_slov.sql") ?? "", cn).ExecuteNonQuery();
                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.dic_uvd_regions.sql") ?? "", cn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }

        /// <summary>
        /// Обновление данных
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        private static string Update_Data(string errors, MySqlConnection cn)
        {
            // Runs the single embedded data script on the caller's connection.
            try
            {
                if (Updating != null)
                {
                    Updating(null, new UpdateInformation(MethodBase.GetCurrentMethod().Name));
                }

                new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.updates_data.sql") ?? "", cn).ExecuteNonQuery();
            }
            catch (Exception)
            {
            }

            return errors;
        }

        public static bool CreateDbValmevan()
        {
            // True only when both the connection and the creation script succeed. The error text
            // is kept in a local variable and is not returned.
            var result = false;

            string errors = "";

            var mySqlConnectionStringBuilder = new MySqlConnectionStringBuilder(DatabaseHelper.GetMySqlConnection().ConnectionString);
            var programDatabase = mySqlConnectionStringBuilder.Database;
            // The builder is switched to the mysql system database so a connection can be opened
            // before the program's own database exists; the original name is kept for the creation
            // script.
            mySqlConnectionStringBuilder.Database = "mysql";
            var cnCreateTable = new MySqlConnection(mySqlConnectionStringBuilder.ToString());

            using (cnCreateTable)
            {
                try
                {
                    cnCreateTable.Open();
                    DatabaseHelper.ExecuteNonQueryCommand(DatabaseHelper.GetCreateDatabaseScript(programDatabase), null, null, cnCreateTable);
                    result = true;
                }
                catch (Exception ex)
                {
                    errors += "Ошибка создания БД: " + ex.ToString() + Environment.NewLine;
                }
            }

            return result;
        }
        
        public static bool CreateTableValmevan()
        {
            // Also true when mgo_uvd already exists, because the creation script is skipped and
            // the flag is still set.
            var result = false;

            string errors = "";

            var cnCreateTable = DatabaseHelper.GetMySqlConnection();
            using (cnCreateTable)
            {
                // Open is outside the try block, so a failure to connect throws to the caller
                // instead of returning false.
                cnCreateTable.Open();

                try
                {
                    // The check looks in information_schema for columns of mgo_uvd under the
                    // schema named 'valmevan'; a count of zero runs the embedded table creation
                    // script.
                    var checkMgoUvdTable = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema='valmevan' and table_name = 'mgo_uvd'", cnCreateTable);
                    if (int.Parse(checkMgoUvdTable.ExecuteScalar().ToString()) <= 0)
                    {
                        new MySqlCommand(ResourceHelper.ReadResourceToString("ValmeVan.Domain.Словари.valmevan_create_table.sql") ?? "", cnCreateTable).ExecuteNonQuery();
                        
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    errors += "Ошибка создания таблиц: " + ex.ToString() + Environment.NewLine;
                }
            }

            return result;
        }
    }
}
