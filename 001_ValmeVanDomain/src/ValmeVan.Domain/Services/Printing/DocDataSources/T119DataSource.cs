/*
 * Fills template fields for a person record supplied by the caller. The method first finds the
 * organisation whose UidUl matches the person's UidUl. It then adds that organisation's head
 * (found through NachUidKli), its newest active registration and actual addresses, and
 * descriptions from mgo_slov list 7016 for the head's and the person's dolg codes. It also adds
 * the person's newest tip 5 address and newest active tipdoc 11 document. When no organisation
 * matches, no fields are added and the result is returned as constructed.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T119DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T119DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables pdata = new PrintDataWithTables();
            // kli is dereferenced without a check, so a null argument throws before any query
            // runs.
            mgo_ul ul = (from s in _context.mgo_ul.AsNoTracking()
                         where s.UidUl == kli.UidUl
                         select s).FirstOrDefault();
            if (ul != null)
            {
                mgo_kli ruk = (from s in _context.mgo_kli.AsNoTracking()
                               where s.UidKli == (ul.NachUidKli)
                               select s).FirstOrDefault();
                // Both address queries keep only pr_status 1 rows and sort by dateot descending,
                // so the newest row wins. A tip 3 row matches both filters, so one record can fill
                // both uladresur and uladresfakt.
                mgo_address adrReg = (from s in _context.mgo_address.AsNoTracking()
                                      where s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) &&
                                              s.pr_status == 1
                                      orderby s.dateot descending
                                      select s).FirstOrDefault();
                mgo_address adrFact = (from s in _context.mgo_address.AsNoTracking()
                                      where s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) &&
                                              s.pr_status == 1
                                      orderby s.dateot descending
                                      select s).FirstOrDefault();
                // Uses obl when gor is null or whitespace; when no address was found, both sides
                // are null and the field is null.
                pdata.CommonData["city"] = !String.IsNullOrWhiteSpace(adrReg?.gor) ? adrReg?.gor : adrReg?.obl;
                // A null dateot becomes DateTime.MinValue, so a missing date prints as that
                // minimum date rather than throwing.
                pdata.CommonData["datefull"] = kli.dateot.GetValueOrDefault().ToLongDateString();
                pdata.CommonData["ulnamekrat"] = ul.namekrat;
                pdata.CommonData["ulnamefull"] = ul.namefull;
                short? rukDolgCode = ruk?.dolg;
                // When ruk is missing, rukDolgCode is null; if no entry matches, both rukdolgrp
                // and rukdolg become empty strings.
                mgo_slov rukDolg = (from d in _context.mgo_slov.AsNoTracking()
                                       where (int)d.nomsl == 7016 && d.valsl == rukDolgCode
                                       select d).FirstOrDefault();
                pdata.CommonData["rukdolgrp"] = rukDolg != null ? rukDolg.rdescf : "";
                pdata.CommonData["rukdolg"] = rukDolg != null ? rukDolg.rdesc : "";
                // GetFIO and GetFamIO are skipped on a missing head, leaving these fields null
                // rather than empty.
                pdata.CommonData["rukfio"] = ruk?.GetFIO();
                pdata.CommonData["rukfamio"] = ruk?.GetFamIO();
                pdata.CommonData["ulinn"] = ul.inn;
                pdata.CommonData["ulogrn"] = ul.ogrn;
                pdata.CommonData["uladresur"] = adrReg?.addr_full;
                pdata.CommonData["uladresfakt"] = adrFact?.addr_full;

                pdata.CommonData["klifio"] = kli.GetFIO();
                pdata.CommonData["klifamio"] = kli.GetFamIO();
                // This is the same list 7016 lookup, keyed by the person's own dolg, and only
                // rdesc is used here.
                mgo_slov dolg = (from d in _context.mgo_slov.AsNoTracking()
                                 where (int)d.nomsl == 7016 && d.valsl == kli.dolg
                                 select d).FirstOrDefault();
                pdata.CommonData["klidolg"] = dolg != null ? dolg.rdesc : "";
                // The deadline is dateot plus three calendar months; AddMonths clamps the day, so
                // day 31 moving into a 30-day month becomes day 30.
                pdata.CommonData["datesrokfull"] = kli.dateot.GetValueOrDefault().AddMonths(3).ToLongDateString();
                pdata.CommonData["klidr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
                // Unlike the organisation addresses, this query has no pr_status filter, so the
                // newest tip 5 row is taken whatever its status.
                mgo_address adrReg1 = (from s in _context.mgo_address.AsNoTracking()
                                      where s.tip == 5 && s.ParentUid == kli.UidKli
                                      orderby s.dateot descending
                                      select s).FirstOrDefault();
                pdata.CommonData["kliadresreg"] = adrReg1?.addr_full;
                pdata.CommonData["kliinn"] = kli.inn;
                // The newest active tipdoc 11 document by datedoc is formatted with
                // GetPassportSNDVC; without one the field is an empty string.
                mgo_doc doc = (from d in _context.mgo_doc.AsNoTracking()
                               where d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1
                               orderby d.datedoc descending
                               select d).FirstOrDefault();
                pdata.CommonData["klipassport"] = doc != null ? doc.GetPassportSNDVC() : "";
            }
            return pdata;
        }
    }
}
