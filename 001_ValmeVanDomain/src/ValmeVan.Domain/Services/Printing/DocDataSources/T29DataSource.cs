/*
 * Builds the print data for one document template. The document found by uidoc leads through
 * ParentUid to an mgo_ul record, its NachUidKli mgo_kli record, its mgo_uvd record and the first
 * non-archived Bellator worker there, and these fill CommonData. Each mgo_dk row of the document
 * whose mgo_kli record exists becomes one numbered row of table "T1c1". That row combines the
 * name, passport data from the newest approved Z1 document, and the datedo_doc and datedo fields.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T29DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T29DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            // Without the document, the caller gets an empty result with no header fields or
            // table.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return data;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var bellator =
                _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                    .FirstOrDefault(s => s.tip == (int) WorkerTypes.Bellator && s.arc != true);
            // No ordering is applied, so table rows follow the order in which the database returns
            // these mgo_dk rows.
            var add = _context.mgo_dk.AsNoTracking().Where(w => w.uidoc == doc.uidoc).ToList();

            data.CommonData["ishod"] = doc.GetDocSND();
            data.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();
            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrrdolgdp"] = bellator?.dolg_dp;
            data.CommonData["lrrfiodp"] = bellator?.GetIOFam_DP();
            data.CommonData["ulname"] = ul.namekrat;
            data.CommonData["delonum"] = ul.delo_num;
            var kzrr = ruk == null ? null : _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)SlovWidSviUst.BellatorDolg && d.valsl == ruk.dolg);
            data.CommonData["rukdolg"] = kzrr != null ? kzrr.rdesc : "";
            data.CommonData["rukfio"] = ruk?.GetIOFam();

            var tabc1 = new PrintDataTable();

            data.Tables["T1c1"] = tabc1;

            // The counter grows only for added rows, so skipped entries leave no gaps in the
            // numbering.
            var sn1 = 1;
            foreach (var dktem in add)
            {
                var klipp = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == dktem.UidKli);

                if (klipp != null)
                {
                    var rd1 = new PrintDataRow();
                    rd1["T1c1"] = sn1++;
                    rd1["c2"] = klipp.GetFIO();

                    // Only Utverjden Z1 documents count, and the one with the latest datedoc is
                    // used; c3 is empty when there is none.
                    var dockli =
                        _context.mgo_doc.AsNoTracking()
                            .OrderByDescending(d => d.datedoc)
                            .FirstOrDefault(
                                d => d.ParentUid == klipp.UidKli && d.tipdoc == (int) ValmeVanDocTypes.Z1 && d.doc_status == (int)DocStatuses.Utverjden);
                    rd1["c3"] = dockli != null ? dockli.GetPassportSN() : "";
                    // A null datedo prints the short date of default DateTime rather than being
                    // left blank.
                    rd1["c4"] = "№" + klipp.datedo_doc + " от " + klipp.datedo.GetValueOrDefault().ToShortDateString();
                    tabc1.Rows.Add(rd1);
                }
            }
            return data;
        }
    }
}
