/*
 * Builds template data from one mgo_doc: heading fields come from its mgo_ul parent, that parent's
 * head (mgo_kli via NachUidKli) with a position text from mgo_slov, and the linked mgo_uvd with
 * its newest address and active workers. Inspector fields come from ProgramContext.CurrentUser.
 * The people listed are the mgo_kli records linked to the document through mgo_dk, sorted by f.
 * The same list fills two tables, "T1c1" and "T2c1", with identical numbered rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

// ReSharper disable once CheckNamespace

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Уведомление о получении документа ЛРР
    /// </summary>
    public class T16DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T16DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables when no document matches uidoc.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if(doc == null)
                return result;

            // Stays null when no head is found, which makes "rukdolg" null.
            mgo_slov doljruklia = null;//должность руководителя ЛРР

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var nachUidKli = ul?.NachUidKli;
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == nachUidKli);//руководитель ЛРР

            if (ruk != null)
            {
                // Takes the mgo_slov entry with nomsl 7016 whose valsl equals the head's dolg; its
                // rdescf is printed as the position.
                doljruklia = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && (int?)d.valsl == ruk.dolg);//должность руководителя ЛРР
            }

            var ulUidUvd = ul?.UidUvd;
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ulUidUvd);
            var uvdUid = uvd?.UidUvd;
            var emz = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvdUid);

            // The uvdUid != null test keeps the list empty when no uvd was found, rather than
            // matching workers with a null UidUvd.
            var workers = _context.mgo_workers.AsNoTracking().Where(s => uvdUid != null && s.UidUvd == uvdUid).ToList();
            //Получим первого начальника ТЭВ в ТЭВ
            var tuv = workers.FirstOrDefault(s => s.tip == 4 && s.arc != true);

            //Получим первого начальника ЛРР в ТЭВ
            var inspektor = workers.FirstOrDefault(s => s.tip == 7 && s.arc != true);
            


            // Loads the linked ids first, then fetches the records with Contains; an id repeated
            // in mgo_dk still yields one mgo_kli, and no links give two empty tables.
            var klis = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).Select(s => s.UidKli).ToList();
            // Sorting by f sets the row order of both tables.
            var listKontrol = _context.mgo_kli.AsNoTracking().Where(w => klis.Contains(w.UidKli)).OrderBy(o => o.f).ToList();

            // A null datedoc prints DateTime.MinValue in the current culture's short date format.
            result.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["naspunkt"] = emz != null ? emz.obl : "";
            result.CommonData["vhod"] = doc.GetOsnDocND();
            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["rukdolg"] = doljruklia?.rdescf;
            result.CommonData["rukfio"] = ruk?.GetFamIO();
            result.CommonData["uvddolg"] = tuv != null ?  tuv.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["uvdzvan"] = tuv?.zvan;
            result.CommonData["uvdfio"] = tuv?.GetIOFam();
            result.CommonData["lrrdolg"] = inspektor != null ? inspektor.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["lrrzvan"] = inspektor?.zvan;
            result.CommonData["lrrfio"] = inspektor?.GetIOFam();

            // Reads ProgramContext.CurrentUser without a null check, so a current user must be set
            // first.
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();


            var T1c1 = new PrintDataTable();
            result.Tables["T1c1"] = T1c1;
            // Rows are numbered from 1 in the order of listKontrol.
            int i = 1;
            foreach (var item in listKontrol)
            {
                var dataRow = new PrintDataRow();
                dataRow["T1c1"] = i++;
                dataRow["c2"] = item.GetFIO();
                T1c1.Rows.Add(dataRow);
            }

            var T2c1 = new PrintDataTable();
            result.Tables["T2c1"] = T2c1;
            // The counter is reset so the second table also numbers from 1; for three people both
            // tables hold rows 1 to 3.
            i = 1;
            foreach (var item in listKontrol)
            {
                var dataRow = new PrintDataRow();
                dataRow["T2c1"] = i++;
                dataRow["c2"] = item.GetFIO();
                T2c1.Rows.Add(dataRow);
            }
            return result;
        }
    }
}
