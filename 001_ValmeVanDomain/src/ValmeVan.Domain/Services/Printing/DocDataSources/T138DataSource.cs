/*
 * Builds the print values for one document template from the document found by uidoc: it follows
 * ParentUid to the mgo_ul record, reads that record's latest active address, its mgo_kli person
 * and the workers of its mgo_uvd record, then picks two phrases from the document's pr_task and
 * tipdoc. All results are written as strings under fixed CommonData keys, and a missing ul leaves
 * the dependent values null or empty instead of failing.
 */
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T138DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T138DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Возвращение модели для данного шаблона
        /// </summary>
        /// <param name="uidoc">uidoc документа</param>
        /// <returns>модель данных</returns>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables dataWithTables = new PrintDataWithTables();
            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // No matching document returns a model with no CommonData keys; the AsNoTracking reads
            // leave the rows detached from the context.
            if (doc == null) return dataWithTables;

            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Of the active MAIN or OSN addresses the latest by dateot is used; without one,
            // uladres is stored as null.
            mgo_address ur = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == (int)TypesAddress.MAIN || s.tip == (int)TypesAddress.OSN) &&
                s.pr_status == (int)EntityStatuses.Active);
            mgo_kli res = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            mgo_uvd lic = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Without a lic record the query filters on false, giving an empty list so lrrfio
            // becomes an empty string; arc != true also admits workers with a null arc.
            var wrks = (lic != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == lic.UidUvd)
                : _context.mgo_workers.AsNoTracking().Where(s => false)).ToList();
            var guardshort = wrks.FirstOrDefault(s => s.tip == (int)TypesWorkers.GuardsShort && s.arc != true);
            var guardfull = wrks.FirstOrDefault(s => s.tip == (int)TypesWorkers.GuardsFull && s.arc != true);


            // Placeholder text stays in act1 when pr_task is null or not one of the three task
            // types handled below.
            string objectdocum = "ДЕЙСТВИЕ1";


            if (doc.pr_task != null)
            {
                switch ((DocsTaskType)doc.pr_task)
                {
                    case DocsTaskType.FirstPlacement:
                        {
                            objectdocum = "об оформлении";
                            break;
                        }
                    case DocsTaskType.Prolong:
                        {
                            objectdocum = "о продлении срока действия";
                            break;
                        }
                    case DocsTaskType.Replace:
                        {
                            objectdocum = "о переоформлении";
                            break;
                        }
                    default:
                        break;
                }
            }


            // Both document types set activity, but only Secure also fills the manager title and
            // organisation names, falling back to placeholder names when ul is missing; for
            // example pr_task Prolong with tipdoc Detective gives act1 "о продлении срока
            // действия", activity "детективную" and empty rukdolg, ulnamekrat and ulnamefull.
            string uslugavid = "КАКУЮ";
            string rukdolg = "";
            string uljur = "";
            string uljurpoln = "";

            if (doc.tipdoc != null)
            {
                switch ((DocsTypeStuff)doc.tipdoc)
                {
                    case DocsTypeStuff.Secure:
                        {

                            uslugavid = "охранную";
                            rukdolg = "Генеральному директору";
                            uljur = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
                            uljurpoln = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";

                            break;
                        }
                    case DocsTypeStuff.Detective:
                        {
                            uslugavid = "детективную";
                            break;
                        }
                    default:
                        break;
                }
            }

           
            

            dataWithTables.CommonData["act1"] = objectdocum;
            dataWithTables.CommonData["activity"] = uslugavid;
            dataWithTables.CommonData["lrrfio"] = guardshort != null ? guardshort.GetIOFam() : "";
            dataWithTables.CommonData["rukdolg"] = rukdolg;
            dataWithTables.CommonData["rukfio"] =res?.GetFIO();
            dataWithTables.CommonData["rukfamio"] = res?.GetFamIO();
            dataWithTables.CommonData["ulnamekrat"] = uljur;
            dataWithTables.CommonData["ulnamefull"] = uljurpoln;
            dataWithTables.CommonData["uladres"] = ur?.addr_full;
            dataWithTables.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            dataWithTables.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            // ToLongDateString formats today's date with the current culture, so its wording
            // depends on the machine settings.
            dataWithTables.CommonData["date"] = DateTime.Today.ToLongDateString();
            dataWithTables.CommonData["vhod"] = doc.GetOsnDocND();
            


            return dataWithTables;
        }
    }
}
