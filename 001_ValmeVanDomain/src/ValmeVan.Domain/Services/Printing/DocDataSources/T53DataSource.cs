/*
 * Fills the print placeholders for one document. The document is read by uidoc without change
 * tracking, and a chain of lookups then runs from its ParentUid through mgo_kli, mgo_ul and
 * mgo_uvd to a non-archived mgo_workers row with tip 4. The template's tipshablon picks which one
 * of four numbered key groups (suffixes 1 to 4) receives the document's series, number, names and
 * date. The other three groups are set to empty strings. Any tipshablon other than 37, 39, 40 and
 * 41 adds no keys to CommonData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Implements ITemplateDataSource and keeps nothing between calls besides the context, so each
    /// call reads its data fresh.
    /// </summary>
    public class T53DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every lookup in GetTempladeData queries this context, and all of them use AsNoTracking,
        /// so none of the loaded entities are tracked by it.
        /// </summary>
        private readonly BellatorContext _context;

        public T53DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Builds a new PrintDataWithTables on each call and writes only to its CommonData. When
        /// the document is not found, the result comes back with nothing added.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc, mgo_shablons shablons)
        {
            var result = new PrintDataWithTables();
            // If several rows share the uidoc, FirstOrDefault takes the first one the query
            // returns. If there is none, doc is null and the method returns early below.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;

            // Each later lookup runs only if the previous one found a row. A break anywhere in the
            // chain leaves the rest null, and the fields that depend on them are stored as null
            // instead of throwing.
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // The UidUvd filter runs in the query, while the tip and arc test runs in memory after
            // ToList. Because arc != true lets both false and null through, only rows explicitly
            // marked archived are skipped. If several workers match, the first in returned order
            // is used.
            var bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)
                .ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Each handled case writes the same eight fields into exactly one slot and empties the
            // other three, so all 32 keys are present for a handled value.
            switch (shablons.tipshablon)
            {
                case 37:
                    result.CommonData["ser1"] = doc.seria;
                    // Concatenating with a null nomdocstr yields just the sign, so this field is
                    // never null.
                    result.CommonData["num1"] = "№" + doc.nomdocstr;
                    // ul?.namekrat and bellator?.GetIOFam() give null when the lookup chain broke,
                    // and these keys are then stored as null rather than as empty strings.
                    result.CommonData["ulname1"] = ul?.namekrat;
                    result.CommonData["lrrname1"] = doc.vidana;
                    result.CommonData["lrrfio1"] = bellator?.GetIOFam();
                    // A null datedoc becomes DateTime's default value, so the day and year come
                    // out as 01 and 0001 instead of throwing. The date parts are formatted
                    // separately; for example, 5 March 2021 gives d1 "05" and y1 "2021".
                    result.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    result.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    result.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

                    // Slots 2 to 4 are blanked so that their keys exist with empty values.
                    result.CommonData["ser2"] = "";
                    result.CommonData["num2"] = "";
                    result.CommonData["ulname2"] = "";
                    result.CommonData["lrrname2"] = "";
                    result.CommonData["lrrfio2"] = "";
                    result.CommonData["d2"] = "";
                    result.CommonData["m2"] = "";
                    result.CommonData["y2"] = "";
                    result.CommonData["ser3"] = "";
                    result.CommonData["num3"] = "";
                    result.CommonData["ulname3"] = "";
                    result.CommonData["lrrname3"] = "";
                    result.CommonData["lrrfio3"] = "";
                    result.CommonData["d3"] = "";
                    result.CommonData["m3"] = "";
                    result.CommonData["y3"] = "";
                    result.CommonData["ser4"] = "";
                    result.CommonData["num4"] = "";
                    result.CommonData["ulname4"] = "";
                    result.CommonData["lrrname4"] = "";
                    result.CommonData["lrrfio4"] = "";
                    result.CommonData["d4"] = "";
                    result.CommonData["m4"] = "";
                    result.CommonData["y4"] = "";
                    break;
                // Writes the same field set as case 37, but into slot 2, and empties slots 1, 3
                // and 4.
                case 39:
                    result.CommonData["ser1"] = "";
                    result.CommonData["num1"] = "";
                    result.CommonData["ulname1"] = "";
                    result.CommonData["lrrname1"] = "";
                    result.CommonData["lrrfio1"] = "";
                    result.CommonData["d1"] = "";
                    result.CommonData["m1"] = "";
                    result.CommonData["y1"] = "";
                    result.CommonData["ser2"] = doc.seria;
                    result.CommonData["num2"] = "№" + doc.nomdocstr;
                    result.CommonData["ulname2"] = ul?.namekrat;
                    result.CommonData["lrrname2"] = doc.vidana;
                    result.CommonData["lrrfio2"] = bellator?.GetIOFam();
                    result.CommonData["d2"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    result.CommonData["m2"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    result.CommonData["y2"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    result.CommonData["ser3"] = "";
                    result.CommonData["num3"] = "";
                    result.CommonData["ulname3"] = "";
                    result.CommonData["lrrname3"] = "";
                    result.CommonData["lrrfio3"] = "";
                    result.CommonData["d3"] = "";
                    result.CommonData["m3"] = "";
                    result.CommonData["y3"] = "";
                    result.CommonData["ser4"] = "";
                    result.CommonData["num4"] = "";
                    result.CommonData["ulname4"] = "";
                    result.CommonData["lrrname4"] = "";
                    result.CommonData["lrrfio4"] = "";
                    result.CommonData["d4"] = "";
                    result.CommonData["m4"] = "";
                    result.CommonData["y4"] = "";
                    break;
                // Writes the same field set into slot 3 and empties slots 1, 2 and 4.
                case 40:
                    result.CommonData["ser1"] = "";
                    result.CommonData["num1"] = "";
                    result.CommonData["ulname1"] = "";
                    result.CommonData["lrrname1"] = "";
                    result.CommonData["lrrfio1"] = "";
                    result.CommonData["d1"] = "";
                    result.CommonData["m1"] = "";
                    result.CommonData["y1"] = "";
                    result.CommonData["ser2"] = "";
                    result.CommonData["num2"] = "";
                    result.CommonData["ulname2"] = "";
                    result.CommonData["lrrname2"] = "";
                    result.CommonData["lrrfio2"] = "";
                    result.CommonData["d2"] = "";
                    result.CommonData["m2"] = "";
                    result.CommonData["y2"] = "";
                    result.CommonData["ser3"] = doc.seria;
                    result.CommonData["num3"] = "№" + doc.nomdocstr;
                    result.CommonData["ulname3"] = ul?.namekrat;
                    result.CommonData["lrrname3"] = doc.vidana;
                    result.CommonData["lrrfio3"] = bellator?.GetIOFam();
                    result.CommonData["d3"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    result.CommonData["m3"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    result.CommonData["y3"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    result.CommonData["ser4"] = "";
                    result.CommonData["num4"] = "";
                    result.CommonData["ulname4"] = "";
                    result.CommonData["lrrname4"] = "";
                    result.CommonData["lrrfio4"] = "";
                    result.CommonData["d4"] = "";
                    result.CommonData["m4"] = "";
                    result.CommonData["y4"] = "";
                    break;
                // Writes the same field set into slot 4 and empties slots 1 to 3.
                case 41:
                    result.CommonData["ser1"] = "";
                    result.CommonData["num1"] = "";
                    result.CommonData["ulname1"] = "";
                    result.CommonData["lrrname1"] = "";
                    result.CommonData["lrrfio1"] = "";
                    result.CommonData["d1"] = "";
                    result.CommonData["m1"] = "";
                    result.CommonData["y1"] = "";
                    result.CommonData["ser2"] = "";
                    result.CommonData["num2"] = "";
                    result.CommonData["ulname2"] = "";
                    result.CommonData["lrrname2"] = "";
                    result.CommonData["lrrfio2"] = "";
                    result.CommonData["d2"] = "";
                    result.CommonData["m2"] = "";
                    result.CommonData["y2"] = "";
                    result.CommonData["ser3"] = "";
                    result.CommonData["num3"] = "";
                    result.CommonData["ulname3"] = "";
                    result.CommonData["lrrname3"] = "";
                    result.CommonData["lrrfio3"] = "";
                    result.CommonData["d3"] = "";
                    result.CommonData["m3"] = "";
                    result.CommonData["y3"] = "";
                    result.CommonData["ser4"] = doc.seria;
                    result.CommonData["num4"] = "№" + doc.nomdocstr;
                    result.CommonData["ulname4"] = ul?.namekrat;
                    result.CommonData["lrrname4"] = doc.vidana;
                    result.CommonData["lrrfio4"] = bellator?.GetIOFam();
                    result.CommonData["d4"] = doc.datedoc.GetValueOrDefault().ToString("dd");
                    result.CommonData["m4"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
                    result.CommonData["y4"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
                    break;
            }

            // Also reached when tipshablon matches no case, in which case the result is returned
            // with no keys added.
            return result;
        }
    }
}
