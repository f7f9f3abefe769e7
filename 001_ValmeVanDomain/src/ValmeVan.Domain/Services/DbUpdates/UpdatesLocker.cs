/*
 * Coordinates database updates between programs by holding a READ table lock on mgo_clients over a
 * dedicated connection. Callers use CheckAndLockUpdates, which returns false when another session
 * already has mgo_clients in use, and later call UnlockUpdates. A flag records whether this
 * instance holds the lock.
 */
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using System;
namespace ValmeVan.Domain.Services.DbUpdates
{
    public class UpdatesLocker : IDisposable
    {
        bool _updatesLockSetted = false;
        private readonly MySqlConnection _lockUpdatesConnection;

        public string LockedMessage { get { return "Уже запущена процедура обновления из другой программы. Попробуйте зайти позже."; } }

        /// <summary>
        /// Opens the connection at once, so the connection must not already be open when passed in.
        /// </summary>
        public UpdatesLocker(MySqlConnection lockUpdatesConnection)
        {
            _lockUpdatesConnection = lockUpdatesConnection;
            lockUpdatesConnection.Open();
        }

        public bool CheckAndLockUpdates()
        {
            // This check comes before HaveLock because this instance's own lock would make
            // HaveLock report true.
            if (_updatesLockSetted)
                return true;

            if (HaveLock())
                return false;

            // While a session holds LOCK TABLES it can use only the locked tables, so any other
            // work needs a separate connection.
            DatabaseHelper.ExecuteNonQueryCommand("LOCK TABLES mgo_clients READ;", null, null, _lockUpdatesConnection);
            _updatesLockSetted = true;

            return true;
        }

        public bool HaveLock()
        {
            var iLck = false;
            var aReader = new MySqlCommand(string.Format("show open tables like 'mgo_clients'"),
                                                              _lockUpdatesConnection).ExecuteReader();
            while (aReader.Read())
            {
                // SHOW OPEN TABLES can list mgo_clients for several databases. Only the row for
                // this connection's database counts, and the names are compared
                // case-insensitively.
                if (aReader.GetString("Database").ToLower() == _lockUpdatesConnection.Database.ToLower())
                {
                    iLck = aReader.GetInt32("In_use") > 0;
                    break;
                }
            }
            aReader.Close();

            return iLck;
        }

        public void UnlockUpdates()
        {
            if (_updatesLockSetted)
            {
                DatabaseHelper.ExecuteNonQueryCommand("UNLOCK TABLES;", null, null, _lockUpdatesConnection);
                _updatesLockSetted = false;
            }
        }

        public void Dispose()
        {
            if (_lockUpdatesConnection != null)
                _lockUpdatesConnection.Dispose();
        }
    }
}
