/*
 * Fills CommonData for a client template from the same chain of client, organization, department
 * and journal-keeping worker. It adds the client's name, birth date, birthplace and registration
 * addresses, and the department's name and newest address. The worker appears in both plain and
 * dative forms, so the template can pick the grammatical case. Missing department, worker or
 * address records leave null values under their keys.
 */
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T7DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T7DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables reestrData = new PrintDataWithTables();
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            mgo_uvd uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Newest department address of any type by dateot; null when there is no department.
            var a_uvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Workers are loaded into memory and the first one of the journal-keeping type whose
            // arc is not true is taken, so a null arc counts as active.
            var lrrwork = uvd == null ? null : (from s in _context.mgo_workers.AsNoTracking()
                           where s.UidUvd == uvd.UidUvd
                           select s).ToList().FirstOrDefault(s => s.tip == (int)TypeIspDoljnost.IstekshiyJurnal & s.arc != true);

            // Общие данные
            reestrData.CommonData["klifio"] = kli.GetFIO();
            // A missing birthday prints the default DateTime, year 1.
            reestrData.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();

            var a_mr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.MestoRojdenia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["mr"] = a_mr?.addr_full;

            var a_reg = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.Registracia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["areg"] = a_reg?.addr_full;
            reestrData.CommonData["lrrname"] = uvd?.name_bellator;
            reestrData.CommonData["uvdadres"] = a_uvd?.addr_full;
            reestrData.CommonData["uvddolg"] = lrrwork?.dolg;
            reestrData.CommonData["uvdzvan"] = lrrwork?.zvan;
            // Plain-case worker fields; the _dp keys below carry the dative forms from dolg_dp,
            // zvan_dp and GetIOFam_DP.
            reestrData.CommonData["uvdfio"] = lrrwork?.GetIOFam();
            // CurrentUser is read without a null check, so it must be set before the call.
            reestrData.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
            reestrData.CommonData["isptel"] = ProgramContext.CurrentUser.telefon;
            reestrData.CommonData["uvddolgdp"] = lrrwork?.dolg_dp;
            reestrData.CommonData["uvdname"] = uvd?.name_uvd;
            reestrData.CommonData["uvdzvandp"] = lrrwork?.zvan_dp;
            reestrData.CommonData["uvdfiodp"] = lrrwork?.GetIOFam_DP();
            return reestrData;
        }
    }
}
