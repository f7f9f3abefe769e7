/*
 * Fills CommonData for a client template with today's date, a date one month later, the
 * department's journal-keeping worker as signer, and the client's name, birth data, addresses and
 * passport details. The department comes through the client's organization. The worker is the
 * first of that department's non-archived workers of the given type. Each address and the passport
 * come from the newest matching record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T8DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T8DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables reestrData = new PrintDataWithTables();
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Workers are filtered in memory after ToList; a null arc counts as active.
            var lrrwork = uvd == null ? null : (from s in _context.mgo_workers.AsNoTracking()
                           where s.UidUvd == uvd.UidUvd
                           select s).ToList().FirstOrDefault(s => s.tip == (int)TypeIspDoljnost.IstekshiyJurnal & s.arc != true);

            // Общие данные
            reestrData.CommonData["date"] = DateTime.Today.ToShortDateString();
            // AddMonths keeps the day when it can and clamps at month end, so 31 January gives 28
            // or 29 February.
            reestrData.CommonData["datedo"] = DateTime.Today.AddMonths(1).ToShortDateString();
            // Nulls concatenate as empty, so with no worker the value starts with a space before
            // the department name, and with neither it is a single space.
            reestrData.CommonData["lrrdolg"] = lrrwork?.dolg + " " + uvd?.name_bellator;
            reestrData.CommonData["lrrzvan"] = lrrwork?.zvan;
            reestrData.CommonData["lrrfio"] = lrrwork?.GetIOFam();
            reestrData.CommonData["fio"] = kli.GetFIO();
            reestrData.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            // The newest birthplace address by dateot; the registration lookup below uses the same
            // rule.
            var a_mr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.MestoRojdenia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["mr"] = a_mr?.addr_full;
            var a_reg = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.Registracia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["areg"] = a_reg?.addr_full;
            // Takes the client's newest document by datedoc that matches both codes; if there is
            // none, the passport value is an empty string.
            var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && (int?)d.tipdoc == 11 && (int?)d.doc_status == 1); // Паспорт гражданина РФ
            reestrData.CommonData["pasport"] = doc != null ? doc.GetPassportSNDV() : "";

            return reestrData;
        }
    }
}
