/*
 * Builds the same organisation fields as the T66 source, plus inspection-office values and the
 * details of the signing user. The organisation's imns code selects an unarchived entry in
 * dictionary group 7025, whose texts fill kdolg and kadres; otherwise fixed Russian fallbacks are
 * used. The insp value comes from the static current user, so the output depends on who is logged
 * in.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T67DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T67DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl)
        {
            var r = new PrintDataWithTables();
            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (org == null)
                return r;

            //руководитель
            var ukl = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.NachUidKli);
            // The zero default keeps the position lookup running when the head or their position
            // is missing.
            short? kodDolg = 0;
            if (ukl != null)
            {
                if (ukl.dolg.HasValue)
                    kodDolg = ukl.dolg;
            }

            var dolg = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7016 && s.valsl == kodDolg);

            //адрес
            var ua = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == org.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            //имнс
            var s2 = _context.mgo_slov.AsNoTracking().FirstOrDefault(r2 => r2.arc == false && r2.nomsl == 7025 && r2.valsl == org.imns);
            // Keeps this fallback label unless the matched entry has a non-blank rdesc.
            r.CommonData["kdolg"] = "ИМНС";
            if (s2 != null)
            {
                if (!string.IsNullOrWhiteSpace(s2.rdesc))
                    r.CommonData["kdolg"] = s2.rdesc;
            }

            // Shows this message when no entry matches or its rdesc is blank; otherwise it is
            // replaced by the entry's rdescf.
            r.CommonData["kadres"] = "Не заполнено поле \"ИМНС\" в Предприятии";
            if (s2 != null)
            {
                if (!string.IsNullOrWhiteSpace(s2.rdesc))
                    r.CommonData["kadres"] = s2.rdescf;
            }

            //Шаблон
            r.CommonData["ulrukdolg"] = dolg?.rdescf;
            r.CommonData["ulnamekrat"] = org?.namekrat;
            r.CommonData["ulrukfamio"] = ukl != null ? ukl.GetFamIO() : "";

            r.CommonData["uladres"] = ua?.addr_full;
            // Joins the current user's name and phone number; a null phone leaves the text after
            // "тел." empty.
            r.CommonData["insp"] = ProgramContext.CurrentUser.GetIOFam() + " тел. " + ProgramContext.CurrentUser.telefon;

            return r;
        }
    }
}
