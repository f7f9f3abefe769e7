/*
 * Fills mgo_ul.ChopNum from data decoded out of each row's lickey, so it needs the ChopNum column
 * that AddChopNumToUl adds. All rows are read first and the results are kept in a map keyed by
 * UidUl. Only after the reader is closed are the UPDATE statements sent on the same connection and
 * transaction. Rows without a usable key keep their current ChopNum.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Presentation.Infrastructure;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// Перенос порядкового номера печати предприятия из ключа в отдельную колонку
    /// </summary>
    class SetChopNumInUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // Информируем об обновлении
                updating?.Invoke(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                // Заполнение колонки ChopNum
                var mysqlData = new MySqlCommand("SELECT lickey, UidUl, namekrat, ogrn FROM mgo_ul;", cn, tranz);
                var chopMap = new Dictionary<Guid, int>();
                using (var dr = mysqlData.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        var licKey = dr[0] == DBNull.Value ? null : (string)dr[0];
                        // The cast needs the reader to return UidUl as a Guid; any other type
                        // throws, and the outer catch ends the update.
                        var uidUl = (Guid)dr[1];
                        var namekrat = dr[2] == DBNull.Value ? null : (string)dr[2];
                        var ogrn = dr[3] == DBNull.Value ? null : (string)dr[3];
                        if (!string.IsNullOrWhiteSpace(licKey))
                        {
                            KeyAlg.LicKeyData licKeyData = null;
                            // A failure inside KeyAlg.GetTmpLicKeyData is swallowed, which leaves
                            // licKeyData null, so the row is skipped and the update goes on.
                            try
                            {
                                licKeyData = KeyAlg.GetTmpLicKeyData(licKey, uidUl, namekrat, ogrn);
                            }
                            catch
                            {
                                // ignored
                            }
                            if (licKeyData != null && !string.IsNullOrWhiteSpace(licKeyData.ChopNum))
                            {
                                // int.Parse throws on a non-numeric ChopNum, and the outer catch
                                // then returns the error before any UPDATE is sent, so no row
                                // changes. For a decoded ChopNum of "12", the map holds 12 for
                                // that UidUl.
                                var chopNum = int.Parse(licKeyData.ChopNum);
                                chopMap[uidUl] = chopNum;
                            }
                        }
                    }
                    dr.Close();
                }
                foreach (var pair in chopMap)
                {
                    // Each statement is built by interpolation, for example UPDATE mgo_ul SET
                    // ChopNum=12 WHERE UidUl='…', with the Guid in its default hyphenated
                    // 36-character form.
                    new MySqlCommand(
                        $"UPDATE mgo_ul SET ChopNum={pair.Value} WHERE UidUl='{pair.Key}';", cn, tranz)
                        .ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }
    }
}
