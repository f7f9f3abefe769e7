/*
 * Builds print data for one document. It loads the document by uidoc and returns an empty result
 * if there is none. It then follows ParentUid to the mgo_ul record and loads that record's ruk,
 * its newest matching address, its newest tipdoc 8 document, its uvd and a worker of that uvd, and
 * writes these into CommonData. It also fills one table, "T1c1", with a numbered row for each
 * mgo_dk entry of the document that has a matching mgo_kli record. Every query uses AsNoTracking,
 * so nothing loaded here is tracked by the context.
 */
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T20DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T20DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var result = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // When no document matches, the template receives a result with no CommonData keys and
            // no tables.
            if (doc == null) return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            // Takes the newest address by dateot among those of the ul that have tip 1 or 3 and
            // pr_status 1.
            var adressur = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);


            var doc1 = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            // Falls back to the newest tipdoc 8 document of any doc_status when none has
            // doc_status 1.
            if (doc1 == null)
                doc1 = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);

            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            var uvdadr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);

            var workers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            // The test "arc != true" counts both null and false as not archived.
            var lrrroztir = workers?.FirstOrDefault(s => s.tip == 4 && s.arc != true);

            var spisoc = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();


            result.CommonData["ulname"] = ul?.namekrat;
            result.CommonData["ulruk"] = ruk?.GetFamIO();
            result.CommonData["uladres"] = adressur?.addr_full;
            result.CommonData["licnum"] = doc1.GetDocSNDateOt();

            // C# concatenation turns null operands into empty text, so with no worker and no uvd
            // the value is a single space.
            result.CommonData["lrrdolg"] = lrrroztir?.dolg + " " + uvd?.name_bellator;
            result.CommonData["lrrfio"] = lrrroztir?.GetIOFam();
            result.CommonData["date"] = System.DateTime.Today.ToShortDateString();

            var table1 = new PrintDataTable();
            result.Tables["T1c1"] = table1;

            // The counter only advances when a row is added. For example, three dk entries whose
            // second has no kli give rows numbered 1 and 2.
            var count = 1;
            foreach (var dk in spisoc)
            {
                // This issues one query per dk entry, plus three more for each kli found.
                var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == dk.UidKli);
                if (kli != null)
                {
                    var row = new PrintDataRow();
                    row["T1c1"] = count++;
                    // A null birthday becomes DateTime.MinValue through GetValueOrDefault, so that
                    // date is printed, not an empty string.
                    row["c2"] = kli.GetFIO() + ", " + kli.birthday.GetValueOrDefault().ToShortDateString();

                    // Uses the newest tipdoc 11 document with doc_status 1 that belongs to this
                    // kli, and an empty cell when there is none.
                    var doc2 = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1 && d.ParentUid == kli.UidKli);
                    row["c3"] = doc2 != null ? doc2.GetPassportSND() : "";


                    // Looks up the mgo_slov entry whose nomsl is 7013 and whose valsl, cast to
                    // int, equals kli.vidpp, and prints its rdescf.
                    var slov1 =
                        _context.mgo_slov.AsNoTracking()
                            .FirstOrDefault(d => d.nomsl == 7013 && (int)d.valsl == kli.vidpp);

                    row["c4"] = slov1 != null ? slov1.rdescf : "";

                    var slov2 =
                        _context.mgo_slov.AsNoTracking()
                            .FirstOrDefault(d => d.nomsl == 7034 && (int)d.valsl == kli.kodkat);


                    row["c5"] = slov2 != null ? slov2.rdescf : "";

                    // The date cell stays empty when datepp is null.
                    row["c6"] = kli.datepp.HasValue ? kli.datepp.Value.ToShortDateString() : "";

                    table1.Rows.Add(row);
                }
            }



            return result;
        }
    }

}
