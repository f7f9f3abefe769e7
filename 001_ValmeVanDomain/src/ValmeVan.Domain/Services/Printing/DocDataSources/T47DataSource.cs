/*
 * Produces print data for a document whose parent is an mgo_ul record. Header fields describe the
 * ul's uvd: its name, latest address and its non-archived tip-4 worker. A document phrase and
 * signer post are chosen by tipdoc, and the current user's name and phone are added. Table T1c1
 * gets one row per mgo_dd link. A link is skipped, without using a number, when its document or
 * that document's kli is missing. An unknown uidoc returns an empty result.
 */
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using System.Linq;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Models.General;

    public class T47DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T47DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var lrrtip = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var ulUr = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Any address of the uvd counts here, with no tip or status filter, and the one with
            // the latest dateot wins.
            var zam = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            var upol = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().Where(s => s.tip == 4 && s.arc != true).FirstOrDefault();
            var docrek = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 8);
            var docreknm = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 9);
            var docreksr = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 10);
            // The links are read into a list before the loop, so the per-row queries below run
            // only after this query has finished.
            var id_del_doc = _context.mgo_dd.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();
            mgo_doc docdd = null;
            mgo_kli kli = null;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrradres"] = zam?.addr_full;
            result.CommonData["lrrfio"] = upol?.GetIOFam();

            string tdoc = "";
            // Default post: the worker's dolg plus " МОЛРР". With no worker, the null dolg
            // concatenates as empty and leaves just " МОЛРР" with its leading space.
            var lrrdolg = upol?.dolg + " МОЛРР";
            var lrrzvan = "";
            // A tipdoc not listed here leaves namedoc empty, the default post unchanged and
            // lrrzvan empty.
            switch (doc.tipdoc)
            {
                case 52: tdoc = "справки о медицинском обследовании"; break;
                case 53: tdoc = "диплома о прохождении специальной подготовки"; break;
                case 65:
                    tdoc = "свидетельства о присвоении квалификации";
                    if (upol != null)
                    {
                        // For tipdoc 65 and 303 the post uses the uvd name instead. uvd is
                        // non-null here because upol is only looked up when uvd exists.
                        lrrdolg = upol.dolg + " " + uvd.name_bellator;
                        lrrzvan =  upol.zvan;
                    }
                    break;
                case 303:
                    tdoc = "справки о прохождении дактилоскопии";
                    if (upol != null)
                    {
                        lrrdolg = upol.dolg + " " + uvd.name_bellator;
                        lrrzvan = upol.zvan;
                    }
                    break;
                case 304: tdoc = "удостоверения частного охранника"; break;
                default: break;
            }

            result.CommonData["namedoc"] = tdoc;
            result.CommonData["lrrdolg"] = lrrdolg;
            result.CommonData["lrrzvan"] = lrrzvan;
            result.CommonData["kuda"] = "Куда";
            result.CommonData["komu"] = "Кому";
            result.CommonData["adres"] = "Адрес";
            // These two values come from the signed-in program user, not from the document.
            result.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["insptelefon"] = ProgramContext.CurrentUser.telefon;
            PrintDataTable c1 = new PrintDataTable();
            // The key "T1c1" is also the name of the first column in each row.
            result.Tables["T1c1"] = c1;
            // n goes up only when a row is actually added, so the numbers stay 1, 2, 3 with no
            // gaps when links are skipped.
            int n = 1;
            foreach (var d in id_del_doc)
            {
                docdd = _context.mgo_doc.AsNoTracking().FirstOrDefault(s => s.uidoc == d.list_uidoc);
                if (docdd != null)
                {
                    kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == docdd.ParentUid);
                    if (kli != null)
                    {
                        var row1 = new PrintDataRow();
                        row1["T1c1"] = n++;
                        // Joins the full name and birth date with a comma. A null birthday prints
                        // the short form of DateTime's default date.
                        row1["c2"] = kli.GetFIO() + ", " + kli.birthday.GetValueOrDefault().ToShortDateString();
                        row1["c3"] = docdd.seria;
                        row1["c4"] = docdd.nomdocstr;
                        row1["c5"] = docdd.datedoc.GetValueOrDefault().ToShortDateString();
                        c1.Rows.Add(row1);
                    }
                }
            }

            return result;
        }
    }
}
