/*
 * Deletes the mgo_update_history rows whose tm is earlier than today minus one year, using a
 * single parameterized MySQL statement. Any exception from the command is caught and not passed
 * on.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.Notifications;


namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteUpdateHistory : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckDeleteUpdateHistory(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            var dateDo = DateTime.Today.AddYears(-1);

            try
            {
                    // DELETE IGNORE makes MySQL downgrade certain row errors to warnings instead
                    // of aborting the statement.
                    string commandString = @"DELETE IGNORE
                                FROM mgo_update_history
                                WHERE tm < @dateDo";

                    DatabaseHelper.ExecuteScalarCommand(commandString, new List<MySqlParameter>
                    {
                        new MySqlParameter("dateDo", dateDo),
                    });
            }
            catch (Exception ex)
            {


            }


        }

    }
}
