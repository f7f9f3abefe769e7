/*
 * Builds the field values and one numbered table for a print template from a single mgo_doc record
 * found by uidoc. It walks from the document to its mgo_ul parent and then to the linked mgo_uvd.
 * That record's newest mgo_address and its active workers fill the heading fields, and
 * ProgramContext.CurrentUser fills the inspector fields. The rows of table "T1c1" come from the
 * document's mgo_dd entries, each resolved to another mgo_doc and that document's mgo_kli parent.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

// ReSharper disable once CheckNamespace

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Уведомление о получении документа ЛРР
    /// </summary>
    public class T15DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Only read from, always through AsNoTracking queries.
        /// </summary>
        private readonly BellatorContext _context;
        public T15DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables when no document matches uidoc; otherwise fills
        /// CommonData and Tables["T1c1"].
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if(doc == null)
                return result;

            // A missing link does not stop the method; later keys become null and the dependent
            // fields print empty or null.
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ulUidUvd = ul?.UidUvd;
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ulUidUvd);
            var uvdUid = uvd?.UidUvd;
            // Picks the address with the latest dateot among those whose ParentUid is the uvd uid.
            var emz = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvdUid);

            // The uvdUid != null test makes the list empty when no uvd was found, instead of
            // matching workers with a null UidUvd.
            var workers = _context.mgo_workers.AsNoTracking().Where(s => uvdUid != null && s.UidUvd == uvdUid).ToList();
            //Получим первого начальника ТЭВ в ТЭВ
            var tuv = workers.FirstOrDefault(s => s.tip == 4 && s.arc != true);
            
            //Получим первого начальника ЛРР в ТЭВ
            var inspektor = workers.FirstOrDefault(s => s.tip == 7 && s.arc != true);

            var plans = _context.mgo_dd.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();

            mgo_doc rsla = null;
            mgo_kli rukov = null;

            // A null datedoc prints DateTime.MinValue in the current culture's short date format.
            result.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["naspunkt"] = emz != null ? emz.obl : "";
            result.CommonData["uvddolg"] = tuv != null ? tuv.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["uvdzvan"] = tuv?.zvan;
            result.CommonData["uvdfio"] = tuv?.GetIOFam();
            result.CommonData["lrrdolg"] = inspektor != null ? inspektor.dolg + " " + uvd?.name_uvd : "";
            result.CommonData["lrrzvan"] = inspektor?.zvan;
            result.CommonData["lrrfio"] = inspektor?.GetIOFam();

            // Reads ProgramContext.CurrentUser without a null check, so a current user must be set
            // before this runs.
            result.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            result.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();

            result.CommonData["ulname"] = ul?.namekrat;
            // For nomdocstr "12" this yields "№ 12 от <date>г.", with the date formatted as above.
            result.CommonData["osnovanie"] = "№ " + doc.osn_nomdocstr + " от " + doc.osn_datedoc.GetValueOrDefault().ToShortDateString() + "г.";
            result.CommonData["prichina"] = doc.anul_vidana;

            PrintDataRow dataRow;
            var T1table = new PrintDataTable();
            result.Tables["T1c1"] = T1table;
            // i grows only when a row is added, so skipped plans leave no gaps: three plans with
            // the middle one unresolved give rows 1 and 2.
            int i = 1;
            foreach (var item in plans)
            {
                // Runs up to two queries per plan; a plan is dropped when either its document or
                // that document's mgo_kli parent is missing.
                rsla = _context.mgo_doc.AsNoTracking().FirstOrDefault(s => s.uidoc == item.list_uidoc);
                if (rsla != null)
                {
                    rukov = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == rsla.ParentUid);
                    if (rukov != null)
                    {
                        dataRow = new PrintDataRow();
                        // The key "T1c1" serves both as the table name and as the number column of
                        // each row.
                        dataRow["T1c1"] = i++;
                        dataRow["c2"] = rukov.GetFIO();
                        dataRow["c3"] = rsla.nomdocstr;
                        T1table.Rows.Add(dataRow);
                    }
                }
            }
            return result;
        }
    }
}
