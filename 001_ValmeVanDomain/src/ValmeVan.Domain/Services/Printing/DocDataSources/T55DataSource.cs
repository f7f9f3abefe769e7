/*
 * Builds the print fields for one document by loading it by id without change tracking, following
 * its parent links to a client, then a legal entity, then a unit, and taking that unit's first
 * commission member who is not archived. The template type then decides which of three numbered
 * field groups receives the member's name and the document's issuer and details.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T55DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T55DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// If no document matches, the result comes back with no fields. For a template type
        /// outside the three cases, the switch sets nothing and the result is still returned.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc, mgo_shablons shablons)
        {
            var result = new PrintDataWithTables();

            var doc = _context.mgo_doc
                .AsNoTracking()
                .FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null)
            {
                return result;
            }
            
            // Each lookup keys on the record before it: the document's ParentUid finds the client,
            // the client's UidUl finds the entity, and the entity's UidUvd finds the unit.
            var kli = _context.mgo_kli
                .AsNoTracking()
                .FirstOrDefault(s => s.UidKli == doc.ParentUid);

            var ul = _context.mgo_ul
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUl == kli.UidUl);

            var uvd = _context.mgo_uvd
                .AsNoTracking()
                .FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // All of the unit's workers are loaded first, and the position and archive filter then
            // runs in memory. An arc of null passes the filter, just like false. If no worker
            // matches, the name field for the chosen group becomes null.
            var worker = _context.mgo_workers
                .AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == (int) TipDolzhn.Chlenkomissii && s.arc != true);


            // Each case fills one group and sets the other two to empty strings, so all nine keys
            // always exist. For example, AktVSOUvolSOS fills lrrfio2, nouname2 and diplom2.
            switch (shablons.tipshablon)
            {
                case (int) TipShablon.AktVSOUvol:
                    result.CommonData["lrrfio1"]  = worker?.GetIOFam();
                    result.CommonData["nouname1"] = doc.vidana;
                    result.CommonData["diplom1"]  = doc.GetDocSND();

                    result.CommonData["lrrfio2"]  = "";
                    result.CommonData["nouname2"] = "";
                    result.CommonData["diplom2"]  = "";

                    result.CommonData["lrrfio3"]  = "";
                    result.CommonData["nouname3"] = "";
                    result.CommonData["diplom3"]  = "";
                    break;
                case (int) TipShablon.AktVSOUvolSOS:
                    result.CommonData["lrrfio1"]  = "";
                    result.CommonData["nouname1"] = "";
                    result.CommonData["diplom1"]  = "";

                    result.CommonData["lrrfio2"]  = worker?.GetIOFam();
                    result.CommonData["nouname2"] = doc.vidana;
                    result.CommonData["diplom2"]  = doc.GetDocSND();

                    result.CommonData["lrrfio3"]  = "";
                    result.CommonData["nouname3"] = "";
                    result.CommonData["diplom3"]  = "";
                    break;
                case (int) TipShablon.AktVSOUdal:
                    result.CommonData["lrrfio1"]  = "";
                    result.CommonData["nouname1"] = "";
                    result.CommonData["diplom1"]  = "";

                    result.CommonData["lrrfio2"]  = "";
                    result.CommonData["nouname2"] = "";
                    result.CommonData["diplom2"]  = "";

                    result.CommonData["lrrfio3"]  = worker?.GetIOFam();
                    result.CommonData["nouname3"] = doc.vidana;
                    result.CommonData["diplom3"]  = doc.GetDocSND();
                    break;
            }

            return result;
        }
    }
}
