/*
 * Builds the key-value data for one printed client form. GetTempladeData first resolves the
 * client's ul row, then that row's uvd unit and the unit's DolgnDP worker. It then reads the
 * client's newest live-place address, newest registration address and newest Paport document, each
 * in its own no-tracking query. Found values go into CommonData under fixed keys, and a missing
 * related row leaves null under its key, or an empty string for the passport.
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
    public class T124DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T124DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            mgo_ul ulkli = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // Without the ul row no key is written at all, so the template receives an empty
            // CommonData instead of keys holding null.
            if (ulkli == null)
                return data;

            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ulkli.UidUvd);
            mgo_address addruvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd); //регион ЛРР
            // ToList loads every worker of the unit into memory before filtering. A worker
            // qualifies unless arc is true, and with several matches the first one in returned row
            // order wins.
            mgo_workers lrrdp = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)WorkerTip.DolgnDP && s.arc != true);

            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrrdolgdp"] = lrrdp?.dolg_dp;
            data.CommonData["lrrfiodp"] = lrrdp?.GetIOFam_DP();
            data.CommonData["klifio"] = kli.GetFIO();
            // A missing birthday falls back to default(DateTime), so the form shows year 1 in the
            // current culture's short date format instead of a blank.
            data.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            mgo_address dractual = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrLivePlace && s.ParentUid == kli.UidKli);
            data.CommonData["mr"] = dractual?.addr_full;
            mgo_address dregist = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)AddressTip.AdrRegistration && s.ParentUid == kli.UidKli);
            data.CommonData["areg"] = dregist?.addr_full;
            data.CommonData["tel"] = dregist?.telefon;
            data.CommonData["email"] = dregist?.e_mail;
            var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == (int)DocTiping.Paport && d.ParentUid == kli.UidKli);
            data.CommonData["pasport"] = doc != null ? doc.GetPassportSNDVC() : "";
            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            data.CommonData["iofam"] = kli.GetIOFam();


            return data;
        }
    }
}
