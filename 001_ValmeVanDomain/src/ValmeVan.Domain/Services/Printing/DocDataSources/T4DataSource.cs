/*
 * Builds print data listing an organisation's objects with address, type, latest tipdoc 22
 * document and responsible person. GetTempladeData returns an empty result when the mgo_ul row is
 * missing. Otherwise it fills header fields from the organisation, its newest tipdoc 8 document,
 * the person referenced by NachUidKli, its newest address and the current user. Each object, taken
 * from the caller or loaded when the list is null, becomes one numbered row of table T1c1. Each
 * row costs four extra queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T4DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T4DataSource(BellatorContext context)
        {
            _context = context;
        }



        /// <summary>
        /// Подготавка данных
        /// </summary>
        /// <param name="uidUl">Основной УЛ</param>
        /// <param name="ohrobjs">Список объектов для подстановки</param>
        /// <returns></returns>
        public PrintDataWithTables GetTempladeData(Guid uidUl,List<mgo_ohrobj> ohrobjs)
        {
            var result = new PrintDataWithTables();

            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (org == null)
            {
                return result;
            }

          

            // Latest doc_status 1 document by datedoc; licnum stays null when none matches.
            var lic = _context.mgo_doc.AsNoTracking().Where(d => d.tipdoc == 8 && d.doc_status == 1 && d.ParentUid == org.UidUl).OrderByDescending(s => s.datedoc).FirstOrDefault();
            var nach = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.NachUidKli);

            // Only tip 1 or 3 addresses with pr_status 1 qualify, and the latest dateot wins.
            var adr = _context.mgo_address.AsNoTracking().Where(s => s.ParentUid == org.UidUl && (s.tip == 1 || s.tip == 3)&& s.pr_status==1).OrderByDescending(s => s.dateot).FirstOrDefault();

            result.CommonData["ulname"] = org.namekrat;            
            result.CommonData["licnum"] = lic?.GetDocSNDS();
            result.CommonData["rukfio"] = nach?.GetFIO();
            result.CommonData["uladres"] = adr?.addr_full;
            // These fields read ProgramContext.CurrentUser, so a user must be set before the call;
            // a null CurrentUser throws here.
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["date"] = DateTime.Today.ToShortDateString();



            var table1 = new PrintDataTable();
            result.Tables["T1c1"] = table1;




            if (ohrobjs == null)
            {
                 // Fallback list: every pr_status 1 object of the organisation, sorted by nameobj.
                 ohrobjs = _context.mgo_ohrobj.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1 ).OrderBy(o => o.nameobj).ToList();
            }
            int lastidrow = 1;
            foreach (var oho in ohrobjs)
            {
                var row = new PrintDataRow();
                row["T1c1"] = lastidrow++;
                row["c2"] = oho.nameobj;
                var adrobj = _context.mgo_address.AsNoTracking().Where(s => s.tip==7 && s.ParentUid == oho.UidOhrobj).OrderByDescending(d => d.dateot).FirstOrDefault();
                row["c3"] = "";
                // This overwrites the empty string just set, so c3 ends up null without a tip 7
                // address. In contrast, c4, c5 and c6 keep "" when their lookups find nothing.
                row["c3"] = adrobj?.addr_full;
                row["c4"] = "";
                // The type is matched by icode against the object's na_cd_tip_oh code.
                var tip  = _context.mgo_tip_oh.AsNoTracking().FirstOrDefault(s => s.icode == oho.na_cd_tip_oh);
                if (tip != null)
                {
                    row["c4"] = tip.namekrat;
                }
                row["c5"] = "";
                // Latest tipdoc 22 document of the object by datedoc, with no doc_status filter.
                var snd = _context.mgo_doc.AsNoTracking().Where(s => s.tipdoc == 22 && s.ParentUid == oho.UidOhrobj).OrderByDescending(s => s.datedoc).FirstOrDefault();
                if (snd != null)
                {
                    row["c5"] = snd.GetDocSND();
                }

                row["c6"] = "";
                // Person whose UidKli equals the object's UidKli, printed as GetFamIO.
                var otv = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == oho.UidKli);
                if (otv != null)
                {
                    row["c6"] = otv.GetFamIO();
                }

                table1.Rows.Add(row);
            }
            return result;
        }
    }
}
