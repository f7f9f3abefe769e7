/*
 * Produces the CommonData values for a client form. After resolving the client's ul row, it looks
 * up that row's uvd unit and the unit's DolgnDP worker whose arc is not true. It then reads the
 * client's newest live-place and registration addresses and the newest Paport and Svidet
 * documents. Each lookup is a separate no-tracking query keyed by the client or unit uid, and the
 * registration row supplies only its full address here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T125DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T125DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            mgo_ul ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // With no ul row the method returns before any key is set, so every placeholder of the
            // template gets no value.
            if (ul == null)
                return data;

            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            mgo_address addr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd); //регион ЛРР
            // The worker query runs against the database only for the unit filter. The tip and arc
            // checks run in memory, and which matching worker is taken depends on row order.
            mgo_workers dp = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)WorkerTip.DolgnDP && s.arc != true);

            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrrdolgdp"] = dp?.dolg_dp;
            data.CommonData["lrrfiodp"] = dp?.GetIOFam_DP();
            data.CommonData["klifio"] = kli.GetFIO();
            data.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            // Sorting descending by dateot before FirstOrDefault makes the most recently dated
            // live-place address win when the client has several.
            mgo_address mr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrLivePlace && s.ParentUid == kli.UidKli);
            data.CommonData["mr"] = mr?.addr_full;
            mgo_address areg = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrRegistration && s.ParentUid == kli.UidKli);
            data.CommonData["areg"] = areg?.addr_full;
            var pasp = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)DocTiping.Paport && d.ParentUid == kli.UidKli);
            // The passport key gets an empty string rather than null when no Paport document
            // exists.
            data.CommonData["pasport"] = pasp != null ? pasp.GetPassportSNDVC() : "";
            var rod = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)DocTiping.Svidet && d.ParentUid == kli.UidKli);
            // The Svidet document is formatted with GetPassportSNDV, not the SNDVC variant used
            // for the passport, and its absence also yields an empty string.
            data.CommonData["udlo"] = rod != null ? rod.GetPassportSNDV() : "";

            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            data.CommonData["iofam"] = kli.GetIOFam();


            return data;
        }
    }
}
