/*
 * Fills the template fields for a client document. It takes the client's full name and
 * registration address, plus the address, position and name of an active worker of the client's
 * mgo_uvd unit. It follows the same document → client → mgo_ul → mgo_uvd chain as the other data
 * sources, with AsNoTracking reads.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Linq;
using System.Windows;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T49DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T49DataSource(BellatorContext context)
        {
            this._context = context;
        }


        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return data;

            // If the document has no linked client, every later lookup short-circuits to null and
            // the fields end up null or blank.
            mgo_kli kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            // адрес регистрации
           
            mgo_address address = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == kli.UidKli && s.tip == 5 && s.pr_status == 1);
            //единица учета
            mgo_ul ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // The unit is reached only through the client's mgo_ul record, so a client without one
            // leaves the unit, its address and its worker unset.
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // адрес ЛРР
           mgo_address responseAddres = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            //последний лрр
            mgo_workers lastWorker = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
           
            // Unlike the other sources, this one sets no inspector or date fields; only these five
            // keys are filled.
            data.CommonData["fio"] = kli?.GetFIO();
            data.CommonData["areg"] = address?.addr_full;
            data.CommonData["lrradres"] = responseAddres?.addr_full;

            // With no worker and no unit, the concatenation gives " " rather than null.
            data.CommonData["lrrdolg"] = lastWorker?.dolg + " " + uvd?.name_bellator;
            data.CommonData["lrrfio"] = lastWorker?.GetIOFam();

            return data;
        }

    }
}
