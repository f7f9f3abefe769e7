/*
 * Builds the field set for one printed document from an mgo_doc row. It loads the document by
 * uidoc, then the mgo_ul record named by its ParentUid, that record's newest qualifying address,
 * its mgo_uvd, and one mgo_workers entry of that uvd. It then copies dates, requisites and names
 * into CommonData keys. Missing related rows give fixed fallback text or empty strings.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T103DataSource: ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T103DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns an empty PrintDataWithTables when no mgo_doc has the given uidoc; otherwise the
        /// method reaches every Add below.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return data;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // Only addresses with tip 1 or 3 and pr_status 1 count, and ordering by dateot
            // descending picks the newest of them.
            var ulAddr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                            .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var bellatorR = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The uvd's workers are loaded into memory first; the first with tip 4 whose arc is
            // not true is taken, which includes a null arc.
            var nach = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            data.CommonData.Add("LicNum", doc.nomdocstr);
            // An unset date becomes DateTime.MinValue, so day and year print as "01" and "0001";
            // datedo and datedoc below behave the same way.
            data.CommonData.Add("d1", doc.dateot.GetValueOrDefault().ToString("dd"));
            data.CommonData.Add("m1", doc.dateot.GetValueOrDefault().GetRusMonthStr());
            data.CommonData.Add("y1", doc.dateot.GetValueOrDefault().ToString("yyyy"));
            data.CommonData.Add("NameFull", ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ");
            data.CommonData.Add("NameKrat", ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ");
            data.CommonData.Add("AdresUl", ulAddr != null ? ulAddr.addr_full : "АДРЕС");
            data.CommonData.Add("ogrn", ul != null ? ul.ogrn : "ОГРН");
            data.CommonData.Add("inn", ul != null ? ul.inn : "ИНН");
            data.CommonData.Add("d2", doc.datedo.GetValueOrDefault().ToString("dd"));
            data.CommonData.Add("m2", doc.datedo.GetValueOrDefault().GetRusMonthStr());
            data.CommonData.Add("y2", doc.datedo.GetValueOrDefault().ToString("yyyy"));
            data.CommonData.Add("d3", doc.datedoc.GetValueOrDefault().ToString("dd"));
            data.CommonData.Add("m3", doc.datedoc.GetValueOrDefault().GetRusMonthStr());
            data.CommonData.Add("y3", doc.datedoc.GetValueOrDefault().ToString("yyyy"));

            data.CommonData.Add("IshodNum", doc.anul_nomdocstr);

            data.CommonData.Add("NameBellator", uvd != null ? uvd.name_bellator : "");
            data.CommonData.Add("NachDolg", nach != null ? nach.dolg : "");
            data.CommonData.Add("NachZvan", nach != null ? nach.zvan : "");
            data.CommonData.Add("NachFio", nach != null ? nach.GetIOFam() : "");

            return data;
        }
    }
}
