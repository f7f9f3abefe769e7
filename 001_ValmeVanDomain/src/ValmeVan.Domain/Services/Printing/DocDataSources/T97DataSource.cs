/*
 * Builds the named values for a print template from one mgo_doc record found by its uidoc. It
 * loads a chain of related records, each from the one before: the mgo_ul named by the document's
 * ParentUid, that ul's newest active address, the mgo_kli named by NachUidKli, the mgo_uvd and its
 * workers. When a link is missing, every later lookup is skipped and its fields get a placeholder
 * or an empty string. The document's doc_status chooses the wording for act1, act2, zay and
 * ulnamestop, and the current user from ProgramContext adds the signer fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T97DataSource : ITemplateDataSource
    {
        /// <summary>
        /// All queries in GetTempladeData go through this context, and every one uses AsNoTracking,
        /// so nothing loaded here is tracked for saving.
        /// </summary>
        private readonly BellatorContext _context;

        public T97DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// If no document has this id, the result is returned with no CommonData keys at all.
        /// Otherwise every key below is set.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;
            //
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Only addresses of this ul with tip 1 or 3 and pr_status 1 are considered, and the
            // one with the latest dateot is taken.
            var adr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl && s.pr_status == 1);
            var kli = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var bellator = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = bellator == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == bellator.UidUvd).ToList();
            // A worker whose arc is null counts as not archived. If several active Регл workers
            // match, the first one in list order is used.
            var worker1 = workers.FirstOrDefault(s => s.tip == (int)MgoWorkTypes.Регл && (s.arc ?? false) == false);
            var worker2 = workers.FirstOrDefault(s => s.tip == (int)MgoWorkTypes.АдминИстПолн && (s.arc ?? false) == false);
            //
            var kodDolg = (short?)0;
            if (kli != null && kli.dolg != null)
                kodDolg = kli.dolg;
            var uldolg = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7016 && s.valsl == kodDolg);
            //
            var act1 = "Необходимо сначала перевести документ в статус Прекращено действие или Отказ";
            var act2 = "ДЕЙСТВИЕ2";
            var zay = "ДЕЙСТВИЕ???";
            var ulname = "ПРЕДПРИЯТИЕ???";

            // Only Отказано and Исполнено replace the starting strings; any other status keeps
            // them. If ul is null, string concatenation treats the missing parts as empty, so
            // Отказано gives " (ОГРН , ИНН )".
            switch (doc.doc_status)
            {
                case (short)MgoDocStatus.Отказано:
                    act1 = "об отказе в выдаче лицензии на осуществление частной охраной деятельности";
                    act2 = "отказать в выдаче лицензии";
                    zay = "выдаче";
                    ulname = ul?.namekrat + " (ОГРН " + ul?.ogrn + ", ИНН " + ul?.inn + ")";
                    break;
                case (short)MgoDocStatus.Исполнено:
                    act1 = "о прекращении действия лицензии на осуществление частной охраной деятельности";
                    act2 = "прекратить действие лицензии";
                    zay = "прекращении действия";
                    ulname = ul?.namekrat + " " + doc.GetDocSNDateOt() + " и считать ее утратившей силу";
                    break;
            }

            result.CommonData["act1"] = act1;
            result.CommonData["act2"] = act2;
            result.CommonData["namelrr"] = bellator?.name_bellator ?? "";
            result.CommonData["lrrdolg"] = worker1?.dolg ?? "";
            result.CommonData["lrrzvan"] = worker1?.zvan ?? "";
            result.CommonData["lrrfio"] = worker1?.GetIOFam() ?? "";
            // A null datedoc becomes default(DateTime) before it is formatted.
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            // CurrentUser is used without a null check, so a user must be set in ProgramContext
            // before this method is called.
            result.CommonData["idolgdp"] = ProgramContext.CurrentUser.dolg_dp;
            result.CommonData["izvandp"] = ProgramContext.CurrentUser.zvan_dp;
            result.CommonData["ifamiodp"] = ProgramContext.CurrentUser.GetFamIO_DP();
            result.CommonData["idolg"] = ProgramContext.CurrentUser.dolg;
            result.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            result.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            // The fallback strings stand in for the company name, the address, the position and
            // the name whenever their lookup found nothing.
            result.CommonData["ulname"] = ul?.namekrat ?? "ПРЕДПРИЯТИЕ";
            result.CommonData["areg"] = adr?.addr_full ?? "АДРЕС";
            result.CommonData["uldolg"] = uldolg?.rdescf ?? "ДИРЕКТОР";
            result.CommonData["zfio"] = kli?.GetFIO() ?? "ФИО";
            result.CommonData["vhod"] = doc.GetOsnDocND();
            result.CommonData["zay"] = zay;
            result.CommonData["ulnamestop"] = ulname;
            return result;
        }
    }
}
