/*
 * Builds lists of MySQL DELETE statements that remove duplicate rows belonging to one owner id,
 * without running them. Each statement self-joins a table so that, among rows equal on a fixed set
 * of key columns, every row except the one with the lowest id is deleted. Rows in dependent
 * tables, reached through joins, are deleted before the parent rows they hang off. Both methods
 * escape the id, put it into the single-quoted literals of a fixed SQL script, and split that
 * script on semicolons into one string per statement. The caller must execute the returned strings
 * in list order, because later statements delete the parent rows that earlier statements join
 * through to find their targets.
 */
using System;
using System.Linq;
using Renci.SshNet;
using System.Data.SqlClient;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Server.DataContexts;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Stateless holder of two static generators. Both produce statements in the same order with
    /// the same duplicate keys, but they differ in which parent ids the document and address
    /// deletes cover.
    /// </summary>
    public class DuplicatesRemover
    {
        /// <summary>
        /// Сгенерировать sql код по удалению дубликатов для конкретного чопра
        /// </summary>
        public static List<string> GetSqlsForChop(string chopId)
        {
            // Collects one entry per semicolon-separated piece of the script, in script order.
            var result = new List<string>();

            // The id is later placed between single quotes, so MySqlHelper.EscapeString is applied
            // to keep quote characters in it from ending the literal; a null id stays null and is
            // not passed to the helper.
            var safeChopId = chopId == null ? null : MySqlHelper.EscapeString(chopId);

            // Formatting with the string "{0}" writes the placeholder back unchanged, so q is
            // still a template and the id goes in per statement below; any other brace added to
            // this script would make string.Format throw. A row is deleted only when a second row
            // with equal key columns and a smaller id exists: for identical documents with ids 5,
            // 7 and 9, rows 7 and 9 both match n2 = 5 and are removed, and 5 stays. Because SQL
            // equality never holds for NULL, a row with NULL in any key column is never treated as
            // a duplicate.
            var q = string.Format(@"

                -- mgo_address

                delete a from mgo_address a
                , mgo_address a2
                where
                a.UidAddr > a2.UidAddr
                AND a.tip = a2.tip 
                and a.addr_full = a2.addr_full
                and a.pr_status = a2.pr_status
                and a.ParentType = a2.ParentType
                and a.parentuid = a2.parentuid
                and a.ParentUid = '{0}'
                ;

                -- mgo_docrekv

                delete dr from mgo_doc n1 
                left join mgo_docrekv dr on n1.uidoc = dr.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_dg

                delete g from mgo_doc n1 
                left join mgo_dg g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_dd

                delete g from mgo_doc n1 
                left join mgo_dd g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_dk

                delete g from mgo_doc n1 
                left join mgo_dk g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_dh

                delete g from mgo_doc n1 
                left join mgo_dh g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_plata_doc

                delete g from mgo_doc n1 
                left join mgo_plata_doc g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_po

                delete g from mgo_doc n1 
                left join mgo_po g on n1.uidoc = g.uidoc
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_doc

                delete n1 from mgo_doc n1 
                , mgo_doc n2
                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc = n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status
                and n1.ParentUid = '{0}'
                ;

                -- mgo_address mgo_kli

                delete g from mgo_kli n1 
                left join mgo_address g on n1.UidKli = g.ParentUid
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;

                -- mgo_docrekv mgo_kli

                delete r from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid
                join mgo_docrekv r on r.uidoc = g.uidoc 
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;

                -- mgo_dg mgo_kli

                delete r from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid
                join mgo_dg r on r.uidoc = g.uidoc 
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;

                -- mgo_doc mgo_kli

                delete g from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;

                -- mgo_prim mgo_kli

                delete g from mgo_kli n1 
                left join mgo_prim g on n1.UidKli = g.ParentUid
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;

                -- mgo_kli

                delete n1 from mgo_kli n1 
                , mgo_kli n2
                where
                n1.UidKli > n2.UidKli
                and n1.UidUl = n2.UidUl
                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o
                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = '{0}'
                ;", "{0}");

            // Documents are keyed on tipdoc, ParentType, ParentUid, datedoc, nomdocstr and
            // doc_status, clients on UidUl, f, i, o, birthday, pr_status and dateot, and addresses
            // on tip, addr_full, pr_status, ParentType and parentuid. Splitting happens before the
            // id is inserted, so a semicolon inside the id stays within its own statement. The
            // text after the final semicolon is empty and still becomes the last list element.
            foreach(var one in q.Split(';'))
            {
                // Each piece can hold "{0}" more than once, and string.Format replaces every
                // occurrence with the escaped id; a null argument is rendered as an empty string,
                // so a null id produces comparisons against ''. The child tables (docrekv, dg, dd,
                // dk, dh, plata_doc, po) come before mgo_doc, and client addresses, document
                // details, documents and notes before mgo_kli. Moving a parent delete earlier
                // would leave its children unmatched, because the joins find them only through the
                // duplicate parent that is still present.
                result.Add(string.Format(one, safeChopId));
            }

            // ToList returns a new list holding the same strings, so the caller receives its own
            // copy rather than the local collection.
            return result.ToList();
        }

        /// <summary>
        /// Сгенерировать sql код по удалению дубликатов для конкретного чопра
        /// </summary>
        public static List<string> GetSqlsForChopOld(string chopId)
        {
            // Accumulates the statements in script order.
            var result = new List<string>();

            // Same escaping as in GetSqlsForChop, but here the escaped id is substituted into the
            // whole script at once, before any splitting.
            var safeChopId = chopId == null ? null : MySqlHelper.EscapeString(chopId);

            // Unlike GetSqlsForChop, the address and document deletes here also reach rows whose
            // ParentUid is any UidKli in mgo_kli whose uidul equals the given id. Duplicates
            // attached to that owner's clients are therefore removed along with those attached
            // directly to the owner, while the client deletes keep the same keys and order. The
            // left-join child deletes remove only existing child rows; a duplicate document with
            // no row in a given child table contributes nothing to that statement.
            var q = string.Format(@"

                -- mgo_address

                delete a from mgo_address a
                , mgo_address a2
                where
                a.UidAddr > a2.UidAddr
                AND a.tip=a2.tip 
                and a.addr_full = a2.addr_full
                and a.pr_status = a2.pr_status
                and a.ParentType = a2.ParentType
                and a.parentuid = a2.parentuid

                and (a.ParentUid = '{0}' or
                a.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;


                -- mgo_docrekv

                delete dr from mgo_doc n1 
                left join mgo_docrekv dr on n1.uidoc = dr.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_dg

                delete g from mgo_doc n1 
                left join mgo_dg g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_dd

                delete g from mgo_doc n1 
                left join mgo_dd g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_dk

                delete g from mgo_doc n1 
                left join mgo_dk g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_dh

                delete g from mgo_doc n1 
                left join mgo_dh g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_plata_doc

                delete g from mgo_doc n1 
                left join mgo_plata_doc g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_po

                delete g from mgo_doc n1 
                left join mgo_po g on n1.uidoc = g.uidoc

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;

                -- mgo_doc

                delete n1 from mgo_doc n1 

                , mgo_doc n2

                where
                n1.uidoc > n2.uidoc
                AND n1.tipdoc =n2.tipdoc 
                and n1.ParentType = n2.ParentType
                and n1.ParentUid = n2.ParentUid
                and n1.datedoc = n2.datedoc
                and n1.nomdocstr = n2.nomdocstr
                and n1.doc_status = n2.doc_status

                and (n1.ParentUid = '{0}' or
                n1.ParentUid in (select uidkli from mgo_kli where uidul = '{0}'))
                ;


                -- mgo_address mgo_kli

                delete g from mgo_kli n1 
                left join mgo_address g on n1.UidKli = g.ParentUid

                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;

                -- mgo_docrekv mgo_kli

                delete r from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid
                join mgo_docrekv r on r.uidoc = g.uidoc 

                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;

                -- mgo_dg mgo_kli
                delete r from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid
                join mgo_dg r on r.uidoc = g.uidoc 

                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;

                -- mgo_doc mgo_kli

                delete g from mgo_kli n1 
                left join mgo_doc g on n1.UidKli = g.ParentUid


                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;

                -- mgo_prim mgo_kli
                delete g from mgo_kli n1 
                left join mgo_prim g on n1.UidKli = g.ParentUid


                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;

                -- mgo_kli

                delete n1 from mgo_kli n1 

                , mgo_kli n2

                where
                n1.UidKli > n2.UidKli

                and n1.UidUl = n2.UidUl

                and n1.f = n2.f
                and n1.i = n2.i
                and n1.o = n2.o

                and n1.birthday = n2.birthday
                and n1.pr_status = n2.pr_status
                and n1.dateot = n2.dateot
                and n1.uidul = n2.uidul
                and n1.uidul = '{0}'
                ;", safeChopId);

            // Substitution has already happened, so each piece is a finished statement. As in
            // GetSqlsForChop, the text after the last semicolon gives an empty final element.
            foreach (var one in q.Split(';'))
            {
                // Pieces are added as they stand, including leading whitespace, blank lines and
                // the "--" line that names the target table, which MySQL treats as a comment when
                // the statement runs.
                result.Add(one);
            }

            // Like GetSqlsForChop, returns a new list built from the collected statements rather
            // than the local list itself.
            return result.ToList();
        }
    }
}
