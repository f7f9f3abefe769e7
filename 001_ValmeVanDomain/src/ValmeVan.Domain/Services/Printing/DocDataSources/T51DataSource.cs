/*
 * Builds the placeholder values for one print template from a single document record.
 * GetTempladeData loads the document by uid, then follows it to its client record. From the client
 * it reads the client's newest tip 5 address, the newest tipdoc 40 and tipdoc 55 documents, and
 * the ul and uvd records. Each of these later lookups is skipped once an earlier link is null. All
 * reads use AsNoTracking, so nothing is attached to the BellatorContext, and the results go into
 * response.CommonData under short keys.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T51DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T51DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var response = new PrintDataWithTables();
            // An unknown uid gives back an empty PrintDataWithTables rather than an exception, and
            // every later lookup depends on doc.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return response;
            }
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            // Among the client's addresses with tip 5 and pr_status 1, the one with the latest
            // dateot is used.
            var kliaddr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.ParentUid == kli.UidKli && s.tip == 5 && s.pr_status == 1);
            // Both protocol and protoclk take the latest by datedoc among the client's documents
            // with doc_status 1 or 14. protocol uses tipdoc 40, and protoclk uses tipdoc 55.
            var protocol = kli == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid ==kli.UidKli && d.tipdoc == 40 && (d.doc_status == 1 || d.doc_status==14));
            var protoclk = kli == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 55 && (d.doc_status == 1 || d.doc_status == 14));
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Only the UidUvd filter runs in the query. ToList loads every worker of that uvd, and
            // the tip 4 and arc checks then pick the first match in memory, in whatever order the
            // database returned.
            var bellatorWorkers = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            response.CommonData["lrrname"] = uvd?.name_bellator;
            response.CommonData["lrrfio"] = bellatorWorkers?.GetIOFam();
            response.CommonData["klifio"] = kli?.GetFIO();

            // A null datedoc becomes DateTime.MinValue, so the template gets day 01 and year 0001
            // rather than a blank.
            response.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            response.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            response.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy"); 

            response.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            response.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            response.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");

            response.CommonData["kliadresreg"] = kliaddr?.addr_full;

            response.CommonData["nouname"] = protocol?.vidana;
            response.CommonData["diplom"] = protocol?.GetDocSND();

            // These three keys are preset to empty strings so they exist even when the client has
            // no matching tipdoc 55 document.
            response.CommonData["komisname"] = "";
            response.CommonData["protocol"] = "";
            response.CommonData["rank"] = "";

            if (protoclk!=null)
            {
                response.CommonData["komisname"] = protoclk.osn_vidana;
                // The result joins seria, number and the osn_datedoc short date in the current
                // culture's format, e.g. seria AB and number 123 give "AB № 123 от " plus that
                // date.
                response.CommonData["protocol"] = protoclk.osn_seria + " № " +protoclk.osn_nomdocstr + " от " + protoclk.osn_datedoc.GetValueOrDefault().ToShortDateString();
                // kodkat 51, 52 and 53 map to rank 4, 5 and 6, so kodkat 52 yields "5". Any other
                // code keeps the empty string set above.
                if (protoclk.kodkat == 51)
                {
                    response.CommonData["rank"] = "4";
                }
                else
                {
                    if (protoclk.kodkat == 52)
                    {
                        response.CommonData["rank"] = "5";
                    }
                    else
                    {
                        if (protoclk.kodkat == 53)
                        {
                            response.CommonData["rank"] = "6";
                        }
                    }
                }

            }
            



            return response;
        }



    }
}
