/*
 * Builds print data for a template that names both the body and the organization a document
 * belongs to. The document found by id leads, via ParentUid, to the organization and its newest
 * actual address of type YurAdr or YurAdrIndividual. Via the organization's UidUvd it also leads
 * to the body and its first non-archived Dolg worker. CommonData then receives the body's name and
 * worker, the document's number and date, the number and date from its osn_ fields, and the
 * organization's names, address, ogrn and inn.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T86DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T86DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Получение данных для печати
        /// </summary>
        /// <param name="uidoc">Id документа</param>
        /// <returns>База данных для печати</returns>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables returnedPrintData = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // With no document the caller gets an empty object and none of the keys below are set.
            if (doc == null) return returnedPrintData;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Ordering by dateot descending makes FirstOrDefault return the most recent actual
            // address. A null ul skips the query entirely.
            var adresUl = ul == null ? null : _context.mgo_address.AsNoTracking()
            .OrderByDescending(s => s.dateot)
            .FirstOrDefault(s =>
                s.ParentUid == ul.UidUl
                && (s.tip == (int)FwkLists.mgoAdressList.YurAdr || s.tip == (int)FwkLists.mgoAdressList.YurAdrIndividual)
                && s.pr_status == (int)FwkLists.prAddrType.actual);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var uvdAddres = uvd == null ? null : _context.mgo_address.AsNoTracking()
            .OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The tip and arc filters run in memory after ToList, and a worker whose arc is true
            // is never picked.
            var nach = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == (int)FwkLists.mgoWorkerListList.Dolg && s.arc != true);


            // These three keys stay null when there is no body or worker, unlike the organization
            // keys below, which get placeholder words.
            returnedPrintData.CommonData["ClrrName"] = uvd?.name_uvd;
            returnedPrintData.CommonData["ClrrDolg"] = nach?.dolg;
            returnedPrintData.CommonData["ClrrFio"] = nach?.GetFamIO();
            returnedPrintData.CommonData["LicNum"] = doc.nomdocstr;
            // A missing datedoc or osn_datedoc prints as day 01 of year 0001, because
            // GetValueOrDefault yields DateTime's minimum.
            returnedPrintData.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            returnedPrintData.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            returnedPrintData.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            returnedPrintData.CommonData["d2"] = doc.osn_datedoc.GetValueOrDefault().ToString("dd");
            returnedPrintData.CommonData["m2"] = doc.osn_datedoc.GetValueOrDefault().GetRusMonthStr();
            returnedPrintData.CommonData["y2"] = doc.osn_datedoc.GetValueOrDefault().ToString("yyyy");
            returnedPrintData.CommonData["IshodNum"] = doc.osn_nomdocstr;
            // Each organization key falls back to its own placeholder text, so the template still
            // shows where the value belongs.
            returnedPrintData.CommonData["NameFull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            returnedPrintData.CommonData["NameKrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            returnedPrintData.CommonData["AdresUl"] = adresUl != null ? adresUl.addr_full : "АДРЕС";
            returnedPrintData.CommonData["ogrn"] = ul != null ? ul.ogrn : "ОГРН";
            returnedPrintData.CommonData["inn"] = ul != null ? ul.inn : "ИНН";
            return returnedPrintData;

        }

    }
}
