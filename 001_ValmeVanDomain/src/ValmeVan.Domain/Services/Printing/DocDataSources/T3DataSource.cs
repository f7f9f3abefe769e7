/*
 * Builds print data for a template from one mgo_ul record. Header fields go into CommonData, and a
 * numbered list of mgo_ohrobj objects with their addresses goes into table T1c1. GetTempladeData
 * loads the organisation first. It then loads its newest tipdoc 8 document, its mgo_uvd record and
 * a tip 4 worker of that record. The object list comes from the caller, or from the database when
 * it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T3DataSource: ITemplateDataSource
    {
        /// <summary>
        /// Every read in this class uses AsNoTracking, so nothing loaded here is tracked by the
        /// context.
        /// </summary>
        private readonly BellatorContext _context;

        public T3DataSource(BellatorContext context)
        {
            _context = context;
        }



        /// <summary>
        /// Подготавка данных
        /// </summary>
        /// <param name="uidUl">Основной УЛ</param>
        /// <param name="ohrobjs">Объекты для подстановки</param>
        /// <returns></returns>
        public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_ohrobj> ohrobjs)
        {
            var result = new PrintDataWithTables();

            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            // A missing organisation yields an empty result rather than null, with no header
            // fields and no table.
            if (org == null)
            {
                return result;
            }

            // Takes the latest document by datedoc among doc_status 1 documents; when there is
            // none, the lic keys are never set.
            var lic = _context.mgo_doc.AsNoTracking().Where(d => d.tipdoc == 8 && d.doc_status == 1 && d.ParentUid == org.UidUl).OrderByDescending(s => s.datedoc).FirstOrDefault();

            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => org.UidUvd == s.UidUvd);
            var adr = uvd == null ? null : _context.mgo_address.AsNoTracking().Where(s => s.ParentUid == uvd.UidUvd).OrderByDescending(d => d.dateot).FirstOrDefault();
            // ToList loads every worker of the record, so the tip and arc test runs in memory. The
            // test arc != true also accepts a null arc when the flag is nullable.
            var glav = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            if (lic != null)
            {
                result.CommonData["licnum"] = lic.nomdocstr;
                // A null datedoc prints as the default DateTime date, while licsrok below prints
                // an empty string for a null datedo.
                result.CommonData["licdate"] = lic.datedoc.GetValueOrDefault().ToShortDateString();
                result.CommonData["licsrok"] = lic.datedo.HasValue? lic.datedo.GetValueOrDefault().ToShortDateString():"";
            }

            result.CommonData["ulname"] = org.namekrat;
            // With no worker and no record, both null parts concatenate as empty strings, so the
            // value is a single space.
            result.CommonData["uvddolg"] = glav?.dolg + " " + uvd?.name_uvd;
            result.CommonData["uvdfio"] = glav?.GetIOFam();
            result.CommonData["date"] = DateTime.Today.ToShortDateString();




            var table1 = new PrintDataTable();
            // The table is registered under T1c1, the same key each row uses for its row number.
            result.Tables["T1c1"] = table1;




            if (ohrobjs == null)
            {
                 // Fallback list: pr_status 1 objects of the organisation, except those whose
                 // na_cd_tip_oh starts with Z001.Z018, sorted by nameobj.
                 ohrobjs = _context.mgo_ohrobj.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1 && w.na_cd_tip_oh.StartsWith("Z001.Z018")==false).OrderBy(o => o.nameobj).ToList();
            }
            // Numbering follows list order, so three objects get 1, 2 and 3.
            int lastidrow = 1;
            foreach (var oho in ohrobjs)
            {
                var row = new PrintDataRow();
                row["T1c1"] = lastidrow++;
                row["c2"] = oho.nameobj;
                // One query per object picks the latest tip 7 address by dateot; if none exists,
                // c3 is null.
                var adrobj = _context.mgo_address.AsNoTracking().Where(s => s.tip == 7 && s.ParentUid == oho.UidOhrobj).OrderByDescending(d => d.dateot).FirstOrDefault();
                row["c3"] = adrobj?.addr_full;
                table1.Rows.Add(row);
            }
            return result;
        }
    }
}
