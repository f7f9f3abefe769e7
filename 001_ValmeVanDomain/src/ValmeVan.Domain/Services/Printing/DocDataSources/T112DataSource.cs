/*
 * Builds the key/value fields for a print template from the mgo_doc whose uidoc matches the
 * argument. It also reads the mgo_ul whose UidUl equals the document's ParentUid, the mgo_kli
 * found through that record's NachUidKli, and the mgo_uvd found through its UidUvd. It adds fields
 * from ProgramContext.CurrentUser and today's date. Every query uses AsNoTracking, so no loaded
 * entity is attached to the context. When no document matches, the returned PrintDataWithTables
 * gets no fields from this method.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Data.Entity;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T112DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Injected by the caller and never reassigned; each call to GetTempladeData queries it
        /// afresh.
        /// </summary>
        private readonly BellatorContext _context;

        public T112DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables pdata = new PrintDataWithTables();
            // FirstOrDefault yields null when no row matches, and the whole block below is then
            // skipped.
            mgo_doc doc = (from k in _context.mgo_doc.AsNoTracking()
                           where k.uidoc == uidoc
                           select k).FirstOrDefault();
            if (doc != default)
            {
                mgo_ul ul = (from s in _context.mgo_ul.AsNoTracking()
                             where s.UidUl == doc.ParentUid
                             select s).FirstOrDefault();
                // ruk and uvd are queried only when ul was found; otherwise they stay null and the
                // later fields fall back to fixed text or drop the missing part.
                mgo_kli ruk = ul == null ? null : (from s in _context.mgo_kli.AsNoTracking()
                               where s.UidKli == (ul.NachUidKli)
                               select s).FirstOrDefault();
                mgo_uvd uvd = ul == null ? null : (from s in _context.mgo_uvd.AsNoTracking()
                               where s.UidUvd == ul.UidUvd
                               select s).FirstOrDefault();
                // These defaults reach the output whenever pr_task or tipdoc matches none of the
                // cases below.
                String Act1 = "ДЕЙСТВИЕ1";
                String WhoseName = "ФИО";
                // A pr_task equal to its type's default skips the switch, and any value other than
                // 2, 3 or 4 also leaves Act1 at its default.
                if (doc.pr_task != default)
                {
                    switch (doc.pr_task)
                    {
                        case 2:
                            Act1 = "об оформлении";
                            break;
                        case 3:
                            Act1 = "о продлении";
                            break;
                        case 4:
                            Act1 = "о переоформлении";
                            break;
                    }
                }
                String Activity = "КАКОЙ";
                // Only tipdoc 8 or 39 changes Activity and WhoseName, and each case sets both; for
                // example, tipdoc 11 keeps both defaults.
                if (doc.tipdoc != default)
                {
                    switch (doc.tipdoc)
                    {
                        case 8:
                            Activity = "охранной";
                            WhoseName = "руководитель юридического лица";
                            break;
                        case 39:
                            Activity = "детективной (сыскной)";
                            WhoseName = "Ф.И.О. индивидуального предпринимателя";
                            break;
                    }
                }
                pdata.CommonData["LicNum"] = doc.nomdocstr;
                pdata.CommonData["act1"] = Act1;
                pdata.CommonData["activity"] = Activity;
                pdata.CommonData["NameKrat"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
                pdata.CommonData["zfio"] = ruk != null ? ruk.GetFIO() : "ГРАЖДАНИН";
                pdata.CommonData["WhoseName"] = WhoseName;
                // When uvd is null, uvd?.name_bellator is null and string concatenation treats it
                // as empty, so the value is dolg followed by a trailing space.
                pdata.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
                pdata.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
                pdata.CommonData["ifio"] = ProgramContext.CurrentUser.GetIOFam();
                pdata.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
                // ToShortDateString follows the current thread culture, so the printed format
                // depends on where the program runs.
                pdata.CommonData["date"] = DateTime.Today.ToShortDateString();
            }
            return pdata;
        }
    }
}
