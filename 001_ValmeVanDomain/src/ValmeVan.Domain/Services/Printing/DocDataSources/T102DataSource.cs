/*
 * Fills print values for a document from three sources: its organisation, found by the document's
 * ParentUid; that organisation's newest active address of tip 1 or 3; and the uvd linked from the
 * organisation. The current user's post, rank and name are added as well. A missing document
 * returns an empty PrintDataWithTables. A missing organisation or address gives placeholder text.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T102DataSource : ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T102DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return data;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // Sorting by dateot descending before FirstOrDefault picks the most recent address.
            // Only rows with pr_status 1 and tip 1 or 3 qualify.
            var ulAddresses = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            data.CommonData["NameKrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ"; // краткое наименование предприятия
            if (ulAddresses != null)
            {
                data.CommonData["areg"] = ulAddresses.addr_full; // адрес регистрации из карточки предприятия с таблицы адреса предприятия
            }
            else
            {
                data.CommonData["areg"] = "АДРЕС";
            }

            // When uvd is null, the ?. yields null and string concatenation treats it as empty.
            // idolg is then the user's post followed by a trailing space.
            data.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            data.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            data.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();

            // Printed in the current culture's short date format.
            data.CommonData["date"] = DateTime.Today.ToShortDateString();

            return data;
        }
    }
}
