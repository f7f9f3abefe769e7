/*
 * Builds print data for a person and an item record passed in by the caller rather than for a
 * stored document. The header is filled from the person's organisation and its head, the starting
 * worker of the organisation's uvd record, and the latest printed RsPO document. It also includes
 * the person's newest registration address and newest printed UDL document. No tables are
 * produced.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T40DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T40DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Both arguments are dereferenced, so kli and or must be non-null; the result is empty
        /// only when the person's organisation cannot be found.
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_kli kli, mgo_kxo_or or)
        {
            PrintDataWithTables result = new PrintDataWithTables();

            mgo_ul klo = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            if (klo == null)
            {
                return result;
            }

            mgo_slov dolgIO = null;
            mgo_kli ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == klo.NachUidKli);
            if (ruk != null)
            {
                dolgIO = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)mgo_enums.SlovNom.dolgkli && d.valsl == ruk.dolg);
            }

            var rrs = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)mgo_enums.DocType.RsPO && s.doc_status == (int)mgo_enums.DocStatus.Print && s.ParentUid == klo.UidUl);
            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == klo.UidUvd);
            mgo_workers bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == (int)mgo_enums.WorkerType.Start && s.arc != true);
            // Takes the most recent registration address by dateot; udl is separately the most
            // recent printed UDL document by datedoc.
            mgo_address adr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)mgo_enums.AddressType.AddrReg && s.ParentUid == kli.UidKli);
            mgo_doc udl = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == (int)mgo_enums.DocType.UDL && s.doc_status == (int)mgo_enums.DocStatus.Print && s.ParentUid == kli.UidKli);

            result.CommonData["ulname"] = klo.namekrat;
            result.CommonData["lrrdolgdp"] = bellator?.dolg_dp;
            result.CommonData["lrrname"] = uvd?.name_bellator;
            result.CommonData["lrrzvandp"] = bellator?.zvan_dp;            
            result.CommonData["lrrfiodp"] = bellator?.GetIOFam_DP();
            result.CommonData["licnum"] = rrs?.GetDocSND() + "г.";
            result.CommonData["ishod"] = "";
            // Unlike T39DataSource, ornomer is prefixed with №; any null part simply adds nothing
            // to the string.
            result.CommonData["orname"] = or.orname + " " + or.orseria + " №" + or.ornomer;
            result.CommonData["klifio"] = kli.GetFIO();
            result.CommonData["areg"] = adr?.addr_full;

            result.CommonData["udlosnd"] = udl?.GetDocSND();
            // With no UDL the whole expression is null; a UDL without datedo prints DateTime's
            // default date.
            result.CommonData["udlosrok"] = udl?.datedo.GetValueOrDefault().ToShortDateString();
            result.CommonData["udlovidano"] = udl?.vidana;

            result.CommonData["rukdolg"] = dolgIO?.rdesc;
            result.CommonData["rukfio"] = ruk?.GetIOFam();
            // date is today's date at the moment of building, not any document date.
            result.CommonData["date"] = DateTime.Today.ToShortDateString();

            return result;
        }
    }
}
