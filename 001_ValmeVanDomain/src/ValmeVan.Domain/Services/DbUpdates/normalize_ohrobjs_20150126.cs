/*
 * Splits every mgo_ohrobj row that has more than one address in mgo_address into one object per
 * address, so each object carries the pr_status of its own address. It first reads all addresses
 * of such objects into two maps keyed by address UID, then groups them by object UID. In each
 * group the first address stays on the original object, whose status is set from it. Every other
 * address gets a new object cloned from the original with that address's status, and the
 * original's documents, services, notes and weapon rows are copied to the clone. Each group is
 * sent as one SQL batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using MySql.Data.MySqlClient;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class normalize_ohrobjs_20150126 : IDbUpdate
    {
        public string Execute(string errors, MySql.Data.MySqlClient.MySqlConnection cn, 
            string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    // кидаем процент обновления
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // выберем все адреса, для которых есть >1 охраняемых объекта, и посмотрим 
                // у кого какие статусы
                var reader = new MySqlCommand(string.Format(@"
                    select a0.UidAddr, a0.pr_status, objs.objId from mgo_address as a0
                    inner join 
                    (select obj.UidOhrobj as objId, count(a.ParentUid) as cnt from mgo_address as a
                    join mgo_ohrobj as obj on a.ParentUid = obj.UidOhrobj
                    group by a.ParentUid having COUNT(a.ParentUid)>1) as objs
                    on a0.ParentUid = objs.objId 
                    order by a0.dateot desc;
                    "), cn).ExecuteReader();

                // The query above yields one row per address whose ParentUid is an mgo_ohrobj row
                // with at least two addresses, sorted by dateot descending; addrQuery maps each
                // such address UID to its object UID.
                var addrQuery = new Dictionary<string, string>();
                // statusList keeps each address's pr_status for the clone made later; assigning by
                // index means a repeated address UID keeps the values of its last row instead of
                // throwing as Add would.
                var statusList = new Dictionary<string, int>();
                while (reader.Read())
                {
                    var objid = reader.GetString("objId");
                    var addrid = reader.GetString("UidAddr");
                    var status = reader.GetInt32("pr_status");

                    addrQuery[addrid] = objid;
                    statusList[addrid] = status;
                }

                // The reader must be closed before the next command on this connection, since a
                // MySqlConnection allows only one open data reader at a time.
                reader.Close();
                
                // теперь нужно сгруппировать полученное по значению OhrObj
                foreach (var item in addrQuery.GroupBy(a => a.Value))
                {
                    // Grouping the map by value collects the addresses of one object, at least two
                    // per group because of the HAVING filter. The object UID is escaped because it
                    // is pasted into quoted SQL literals below.
                    var objKey = MySqlHelper.EscapeString(item.Key);
                    var sb = new StringBuilder();
                    // Without a caller transaction the batch wraps itself in START TRANSACTION and
                    // COMMIT so each object's changes apply together; with one, the statements
                    // simply run inside it.
                    if (tranz == null) sb.AppendLine("START TRANSACTION;");
                    // обходим элементы этой группы
                    bool first = true;
                    foreach (var addr in item)
                    {
                        var addrKey = MySqlHelper.EscapeString(addr.Key);
                        // Example: object O with addresses A1 (status 1), A2 (status 2) and A3
                        // (status 0) in that order. A1 comes first, so O gets pr_status 1 and
                        // keeps A1, while A2 and A3 each get a new object cloned from O with
                        // status 2 and 0 and are moved to it.
                        if (first)
                        {
                            first = false;

                            // первый элемент группы оставляем "как есть"
                            // но его статус надо проставить в охраняемый объект
                            var q1 = string.Format(@"
                                UPDATE mgo_ohrobj as o
                                inner join mgo_address as a on o.UidOhrobj = a.ParentUid
                                set o.pr_status = a.pr_status
                                where a.UidAddr = '{0}';
                                ", addrKey);
                            // The UPDATE joins through the address row, so the status written is
                            // the one A1 holds in the database when the batch runs.
                            sb.AppendLine(q1);
                        }
                        else
                        {
                            // все прочие элементы группы, нужно создавать отдельными охраняемыми объектами
                            // (копией "главного" c новым UID)
                            // чтобы статус для охр об будет таким же как и статус для
                            // тех адресов, которые к этому охробъекту прикрепленв уверен
                            // у нас редкость, а скорее ошибка
                            // создание копии ниже
                            var newUidOhrObj = Guid.NewGuid().ToString();
                            // The clone copies each listed column of the original except the UID,
                            // which is newly generated, and pr_status, which comes from statusList
                            // for this address.
                            var q1 = string.Format(@"insert into mgo_ohrobj
                               (`UidOhrobj`,
	                            `UidUl`,
	                            `nameobj`,
	                            `rejim`,
	                            `pr_status`,
	                            `pr_finans`,
	                            `pr_move_or`,
	                            `pr_knopka`,
	                            `dateot`,
	                            `datedo`,
	                            `stop_cd`,
	                            `kolpost24`,
	                            `kolpostd`,
	                            `kolpostn`,
	                            `guard_day`,
	                            `guard_night`,
	                            `guard_sunday`,
	                            `oruzh`,
	                            `proruzh`,
	                            `na_cd_tip_oh`,
	                            `pr_size`,
	                            `pr_use`,
	                            `pr_vajnoct`,
	                            `pr_opasn`,
	                            `tm`,
	                            `pr_pultohr`,
	                            `pr_video`,
	                            `downloaded`,
	                            `ObjNumber`,
	                            `JobInstruction`,
	                            `UidKli`) 

                                select '{1}',
	                            `UidUl`,
	                            `nameobj`,
	                            `rejim`,
	                            {2},
	                            `pr_finans`,
	                            `pr_move_or`,
	                            `pr_knopka`,
	                            `dateot`,
	                            `datedo`,
	                            `stop_cd`,
	                            `kolpost24`,
	                            `kolpostd`,
	                            `kolpostn`,
	                            `guard_day`,
	                            `guard_night`,
	                            `guard_sunday`,
	                            `oruzh`,
	                            `proruzh`,
	                            `na_cd_tip_oh`,
	                            `pr_size`,
	                            `pr_use`,
	                            `pr_vajnoct`,
	                            `pr_opasn`,
	                            `tm`,
	                            `pr_pultohr`,
	                            `pr_video`,
	                            `downloaded`,
	                            `ObjNumber`,
	                            `JobInstruction`,
	                            `UidKli`

                                from mgo_ohrobj where UidOhrobj = '{0}';",
                                objKey, newUidOhrObj, statusList[addr.Key]);
                            // Because the copy selects from the original object by UID, the
                            // original must still exist when the batch runs; nothing in this
                            // method deletes it.
                            sb.AppendLine(q1);

                            // теперь - этот адрес перттащить к новому охр об
                            var q2 = string.Format(@"
                            UPDATE mgo_address as a set ParentUid = '{1}'
                            where a.UidAddr = '{0}';", addrKey, newUidOhrObj);
                            // The address is moved only after the insert above, so its new
                            // ParentUid already points at an existing object row within the batch.
                            sb.AppendLine(q2);

                            // теперь перетащим документы
                            var q3 = string.Format(@"insert into mgo_doc
                                      (uidoc, tipdoc, datedoc, nomdocstr, seria, vidana, vidana_code, dateot, datedo, pr_hand, pr_inout, pr_task, doc_status, dt_status, inspector, osn_keydoc, osn_tipdoc, osn_datedoc, osn_seria, osn_nomdocstr, osn_vidana, anul_keydoc, anul_tipdoc, anul_datedoc, anul_seria, anul_nomdocstr, anul_vidana, keyso, tm, kodkat, vidpp, result, osn_uidoc, chodservice1, chodservice2, chodservice3, chodservice4, chodservice5, chodservice6, chodservice7, chodservice8, chddservice1, chddservice2, chddservice3, chddservice4, chddservice5, chddservice6, chddservice7, chddservice8, blanknumber, reason, ParentUid, ParentType)
                                select uuid(), tipdoc, datedoc, nomdocstr, seria, vidana, vidana_code, dateot, datedo, pr_hand, pr_inout, pr_task, doc_status, dt_status, inspector, osn_keydoc, osn_tipdoc, osn_datedoc, osn_seria, osn_nomdocstr, osn_vidana, anul_keydoc, anul_tipdoc, anul_datedoc, anul_seria, anul_nomdocstr, anul_vidana, keyso, tm, kodkat, vidpp, result, osn_uidoc, chodservice1, chodservice2, chodservice3, chodservice4, chodservice5, chodservice6, chodservice7, chodservice8, chddservice1, chddservice2, chddservice3, chddservice4, chddservice5, chddservice6, chddservice7, chddservice8, blanknumber, reason, '{1}', ParentType
                                from mgo_doc where ParentUid = '{2}';", Guid.NewGuid(), newUidOhrObj, objKey);
                            // Documents are copied, not moved: each copy gets a fresh uuid() and
                            // the clone as parent, so the original and every clone in the group
                            // end up holding the same set of documents.
                            sb.AppendLine(q3);

                            // теперь сервисы
                            var q4 = string.Format(@"insert into mgo_services
                                      (tip, UidServ, tm, UidOhrObj)
                                select tip, uuid(), tm, '{1}'
                                from mgo_services where UidOhrObj = '{2}';", Guid.NewGuid(), newUidOhrObj, objKey);
                            // Services follow the same pattern as documents: every row of the
                            // original is duplicated under the clone with a new uuid(), keeping
                            // tip and tm.
                            sb.AppendLine(q4);

                            // теперь примечания
                            var q5 = string.Format(@"insert into mgo_prim
                                      (dateprim, UidPrim, prim, tm, ParentUid, ParentType)
                                select dateprim, uuid(), prim, tm, '{1}', ParentType
                                from mgo_prim where ParentUid = '{2}';", Guid.NewGuid(), newUidOhrObj, objKey);
                            // Notes are duplicated likewise, keeping dateprim, text, tm and
                            // ParentType, with the clone as parent.
                            sb.AppendLine(q5);

                            // теперь оружие охраняемого объекта
                            var q6 = string.Format(@"insert into mgo_ohrobj_or
                                      (code_gun, UidOhror, UidOhrobj, cnt, kolp, tm)
                                select code_gun, uuid(), '{1}', cnt, kolp, tm
                                from mgo_ohrobj_or where UidOhrobj = '{2}';", Guid.NewGuid(), newUidOhrObj, objKey);
                            // Weapon rows of the original are duplicated under the clone with new
                            // UIDs and the same code_gun, cnt and kolp.
                            sb.AppendLine(q6);
                        }
                    }

                    // Closes the transaction opened above only when this method opened it.
                    if (tranz == null) sb.AppendLine("COMMIT;");

                    // One multi-statement command per object; if a group throws, the loop ends and
                    // later objects stay untouched, while groups already committed by this
                    // method's own transactions stay applied.
                    new MySqlCommand(sb.ToString(), cn, tranz).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The catch is outside the loop, so the error text covers only the first failing
                // group.
                errors += "Ошибка обновления: " + ex + Environment.NewLine;
            }
            // The returned string is the incoming errors text plus at most one new error line from
            // this update.
            return errors;
        }
    }
}
