/*
 * Builds print data for a decision about a document, chosen by the document's doc_status. It reads
 * the document, its organization, the head client from NachUidKli, and that client's newest active
 * tip-5 address and newest tipdoc-11 document. It also reads the uvd in the organization's UidUvd
 * and takes its first unarchived tip-19 worker as the signer. Statuses 20 and 37 set the three act
 * texts. Status 37 also sets LicStop from the document's own dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T117DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T117DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            mgo_address adKli = null;
            mgo_doc mgo_Pas = null;
            if (kli != null)
            {
                adKli = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == kli.UidKli && s.tip == 5 && s.pr_status == 1);
                // The tipdoc-11 document is the client's one with the latest datedoc; no status
                // filter is applied, so an inactive one can be chosen.
                mgo_Pas = _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(d => d.tipdoc == 11 && d.ParentUid == kli.UidKli);
            }

            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            var mgo_Ruk = workers.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            workers.FirstOrDefault(s => s.tip == 20 && s.arc != true);

            // For any status other than 20 or 37, act1 stays as a message asking to move the
            // document to one of those statuses first. act2 and act3 keep their fixed words.
            var act1 = "Необходимо сначала перевести документ в статус Прекращено действие или Отказ";
            var act2 = "ДЕЙСТВИЕ2";
            var act3 = "ДЕЙСТВИЕ3";
            // LicStop stays "." unless the status is 37, where it becomes the GetDocSNDateOt text
            // followed by "г.".
            var dateof = ".";

            switch (doc.doc_status)
            {
                case 20:
                    act1 = "Об отказе в выдаче лицензии на осуществление частной детективной (сыскной) деятельности";
                    act2 = "Отказать в выдаче";
                    act3 = "принятия решения об отказе в выдаче";
                    break;
                case 37:
                    act1 = "О прекращении действия лицензии на осуществление частной детективной (сыскной) деятельности";
                    act2 = "Прекратить действие";
                    act3 = "прекращения действия";
                    dateof = doc.GetDocSNDateOt() + "г.";
                    break;
            }

            result.CommonData["act1"] = act1;
            result.CommonData["act2"] = act2;
            result.CommonData["act3"] = act3;
            // The printed datedoc is two days after the stored one. For example, a stored 10 March
            // prints as 12 March in the long date format. A null datedoc prints as two days after
            // DateTime.MinValue.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().AddDays(2).ToLongDateString();
            result.CommonData["LicNum"] = doc.nomdocstr;
            result.CommonData["dateot"] = doc.dateot.GetValueOrDefault().ToLongDateString();
            result.CommonData["ChdFio"] = kli != null ? kli.GetFIO() : "ФИО";
            result.CommonData["ChdAdres"] = adKli != null ? adKli.addr_full : "АДРЕС";
            result.CommonData["ChdPassp"] = mgo_Pas != null ? mgo_Pas.GetPassportSNDV() : "ПАСПОРТ";
            result.CommonData["inn"] = ul.inn;
            result.CommonData["ogrn"] = ul.ogrn;
            result.CommonData["LicStop"] = dateof;
            result.CommonData["nameclrr"] = uvd != null ? uvd.name_bellator : "";
            // The signer's position uses the dolg_dp form, while the rank uses zvan and not
            // zvan_dp. All three lrr keys are empty when no tip-19 worker is found.
            result.CommonData["lrrdolg"] = mgo_Ruk!=null? mgo_Ruk.dolg_dp:"";
            result.CommonData["lrrzvan"] = mgo_Ruk != null ? mgo_Ruk.zvan : "";
            result.CommonData["lrrfio"] = mgo_Ruk != null ? mgo_Ruk.GetIOFam() : "";
            return result;
        }
    }
}
