/*
 * Builds the named values for a print template that answers a license applicant, from one mgo_doc
 * record found by its uidoc. It loads the document's mgo_ul, that ul's newest active address, the
 * mgo_uvd and its workers. The document's pr_task chooses the wording for act1 to act3. The flags
 * chodservice1 to chodservice7 each add one description from mgo_slov list 7050 to the uslugi
 * text. Registry, license and requisite fields come from the document and the ul, and signer and
 * phone fields come from the first active Регл worker and the current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Источник данных для Д-98 - Ответ заявителю лицензии о предоставлении, продлении, переоформлении лицензии или выдаче дубликата
    /// на частную охранную деятельность.
    /// </summary>
    public class T98DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every query in GetTempladeData goes through this context, and every one uses
        /// AsNoTracking.
        /// </summary>
        private readonly BellatorContext _context;

        public T98DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// If no document has this id, the result is returned with no CommonData keys at all.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var result = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return result;
            //
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // The address filter is tip 1 or 3 and pr_status 1, and among matches the latest
            // dateot is taken. The query is skipped when ul is null.
            var adr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl && s.pr_status == 1);
            var bellator = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = bellator == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == bellator.UidUvd).ToList();
            // Archive state null counts as not archived.
            var worker1 = workers.FirstOrDefault(s => s.tip == (int) MgoWorkTypes.Регл && (s.arc ?? false) == false);
            var worker2 = workers.FirstOrDefault(s => s.tip == (int)MgoWorkTypes.АдминИстПолн && (s.arc ?? false) == false);
            //
            var uslugi = "ДЕЙСТВИЕ1";
            var act2 = "ДЕЙСТВИЕ2";
            var act3 = "ДЕЙСТВИЕ3";

            // Only these four pr_task values replace the placeholder strings; any other value
            // leaves "ДЕЙСТВИЕ1" to "ДЕЙСТВИЕ3" in the output.
            switch (doc.pr_task)
            {
                case (short)MgoPrTask.НоваяЛицензия:
                    uslugi = "О предоставлении лицензии на осуществление частной охраной деятельности";
                    act2 = "Предоставить лицензию";
                    act3 = "оформления";
                    break;
                case (short)MgoPrTask.ПродлитьЛицензию:
                    uslugi = "О продлении срока действия лицензии на осуществление частной охранной деятельности";
                    act2 = "Продлить лицензию";
                    act3 = "продления";
                    break;
                case (short)MgoPrTask.Переоформление:
                    uslugi = "О переоформлении лицензии на осуществление частной охранной деятельности";
                    act2 = "Переоформить лицензию";
                    act3 = "переоформления";
                    break;
                case (short)MgoPrTask.ВыдачаДубликата:
                    uslugi = "О выдаче дубликата лицензии на осуществление частной охранной деятельности";
                    act2 = "Выдать дубликат лицензии";
                    act3 = "выдачи дубликата";
                    break;
            }


            result.CommonData["act1"] = uslugi;
            result.CommonData["act2"] = act2;
            result.CommonData["act3"] = act3;
            //
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            result.CommonData["LicNumErul"] = doc.LicNumErul;
            result.CommonData["LicNum"] = doc.nomdocstr;
            result.CommonData["dateot"] = doc.dateot.GetValueOrDefault().ToLongDateString();
            result.CommonData["NameFull"] = ul?.namefull ?? "ПРЕДПРИЯТИЕ";
            result.CommonData["uladres"] = adr?.addr_full ?? "АДРЕС";
            // Unlike NameFull and uladres, these three have no fallback and are stored as null
            // when ul is missing.
            result.CommonData["inn"] = ul?.inn;
            result.CommonData["ogrn"] = ul?.ogrn;
            result.CommonData["okpo"] = ul?.okpo;
            // Each flag is compared with == true, so null and false both skip its line. Lines are
            // added in order 1 to 7, each from the non-archived 7050 entry whose valsl equals the
            // flag's number. For example, flags 2 and 5 set give two lines, valsl 2 first. If an
            // entry is missing, AppendLine(null) adds only a line break.
            var sb = new StringBuilder();
            if (doc.chodservice1 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 1).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice2 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 2).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice3 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 3).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice4 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 4).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice5 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 5).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice6 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 6).Select(s => s.rdescf).FirstOrDefault());
            if (doc.chodservice7 == true) sb.AppendLine(_context.mgo_slov.AsNoTracking().Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 7).Select(s => s.rdescf).FirstOrDefault());
            result.CommonData["uslugi"] = sb.ToString();
            //
            result.CommonData["nameclrr"] = bellator?.name_bellator ?? "";
            result.CommonData["lrrdolg"] = worker1?.dolg_dp ?? "";
            result.CommonData["lrrzvan"] = worker1?.zvan ?? "";
            result.CommonData["lrrfio"] = worker1?.GetIOFam() ?? "";
            // The "ifamio" key receives the result of GetIOFam.
            result.CommonData["ifamio"] = ProgramContext.CurrentUser.GetIOFam();
            result.CommonData["itel"] = ProgramContext.CurrentUser.telefon;
            return result;          
        }
    }
}
