/*
 * Builds print data for a document whose parent is an organisation. The header fields name the
 * organisation, its head, and the starting worker of its linked uvd record. Table T1c1 lists one
 * numbered row per person attached to the document through mgo_dk. An unknown guid yields an empty
 * result.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T36DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T36DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            PrintDataWithTables result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // This is the only early exit: when no document matches, CommonData and Tables stay
            // empty, so callers get no T1c1 table.
            if (doc == null)
            {
                return result;
            }

            var klo = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == klo.NachUidKli);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == klo.UidUvd);
            // Workers are loaded into memory before the tip and arc filter runs; arc != true also
            // accepts a null arc, so only rows explicitly marked archived are skipped.
            var bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == (int)mgo_enums.WorkerType.Start && s.arc != true);

            var docs = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();

            result.CommonData["ishod"] = doc.GetDocSND();
            // A missing datedoc becomes DateTime's default date (1 January 0001) rather than null.
            result.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrdolgdp"] = bellator?.dolg_dp;
            result.CommonData["lrrfiodp"] = bellator?.GetIOFam_DP();
            result.CommonData["ulname"] = klo.namekrat;
            // The head's position code is translated through the dolgkli dictionary; with no head
            // or no entry, rukdolg becomes an empty string.
            var dolgIO = ruk != null ? _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)mgo_enums.SlovNom.dolgkli && d.valsl == ruk.dolg) : null;

            result.CommonData["rukdolg"] = dolgIO != null ? dolgIO.rdesc : "";
            result.CommonData["rukfio"] = ruk?.GetIOFam();

            var table = new PrintDataTable();
            result.Tables["T1c1"] = table;
            int i = 1;
            foreach (mgo_dk dk in docs)
            {
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == dk.UidKli);


                if (kli != null)
                {
                    var rrow = new PrintDataRow();
                    // i advances only when a row is added, so dk entries with no matching person
                    // leave no gap: for three entries where the second has none, the rows are
                    // numbered 1 and 2.
                    rrow["T1c1"] = i++;
                    rrow["c2"] = kli.GetFIO();
                    rrow["c3"] = "№" + kli.dateot_doc + " от " + kli.dateot.GetValueOrDefault().ToShortDateString();
                    var dolgFIO = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)mgo_enums.SlovNom.dolgkli && d.valsl == kli.dolg);
                    rrow["c4"] = dolgFIO != null ? dolgFIO.rdesc : "";

                    table.Rows.Add(rrow);
                }
            }

            return result;
        }
    }
}
