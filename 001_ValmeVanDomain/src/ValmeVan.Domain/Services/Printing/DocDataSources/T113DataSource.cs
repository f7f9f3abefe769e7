/*
 * Fills the field values for a licence print template from one document, its parent organisation,
 * the organisation's address and its mgo_uch rows. It writes organisation details, licence number
 * and dates, and a service list built from seven flags on the document. It adds texts for the
 * suspended, annulled and terminated states and a list of mgo_uch names. Finally it adds the
 * current user and today's date. A missing organisation gives placeholder text or null values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T113DataSource : ITemplateDataSource
    {

        private readonly BellatorContext _context;

        public T113DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var res = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc==uidoc);
            // An unknown document returns an empty result, so the template gets no values.
            if (doc == null) return res;
            //ПРЕДПРИЯТИЕ
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            //АДРЕС
            var ulad = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s=>s.dateot).FirstOrDefault(s => s.ParentUid==ul.UidUl
                && (s.tip==1
                    || s.tip==3) && s.pr_status==1);

            // Without an organisation an empty list is used, so the uchred field below becomes an
            // empty string.
            var cn = ul == null ? new List<mgo_uch>() : _context.mgo_uch.AsNoTracking().Where(s => s.UidUl == ul.UidUl
                && s.pr_status == 1).ToList();
            res.CommonData["vidana"]=doc.vidana;
            res.CommonData["NameKrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            res.CommonData["NameFull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            res.CommonData["uadres"] = ulad != null ? ulad.addr_full : "АДРЕС";
            // These fields are null rather than placeholder text when the organisation is missing.
            res.CommonData["inn"]=ul?.inn;
            res.CommonData["ogrn"]=ul?.ogrn;
            res.CommonData["okpo"]=ul?.okpo;
            res.CommonData["LicNum"]=doc.nomdocstr;
            res.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            // Null licence dates print as DateTime.MinValue.
            res.CommonData["dateot"] = doc.dateot.GetValueOrDefault().ToShortDateString();
            res.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString();
            var sb = new StringBuilder();
            // For each flag that is exactly true, one line "N text" is added. The text is the
            // non-archived entry N of dictionary 7050. If no entry exists, the line holds only the
            // number and a space.
            if (doc.chodservice1 == true)
            {
                sb.AppendLine("1 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 1).Select(s=>s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice2 == true)
            {
                sb.AppendLine("2 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 2).Select(s => s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice3 == true)
            {
                sb.AppendLine("3 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 3).Select(s => s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice4 == true)
            {
                sb.AppendLine("4 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 4).Select(s => s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice5 == true)
            {
                sb.AppendLine("5 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 5).Select(s => s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice6 == true)
            {
                sb.AppendLine("6 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 6).Select(s => s.rdescf).FirstOrDefault());
            }
            if (doc.chodservice7 == true)
            {
                sb.AppendLine("7 " + _context.mgo_slov.AsNoTracking().Where(r => r.arc==false && r.nomsl == 7050 && r.valsl == 7).Select(s => s.rdescf).FirstOrDefault());
            }
            res.CommonData["uslugi"] = sb.ToString();
            // Only one of these three texts can show a date, because each one checks a different
            // status. A null dt_status prints as DateTime.MinValue.
            res.CommonData["LicStop"] = doc.doc_status == (int) DocStatus.Действует_приостановлена
                ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana
                : "-";
            res.CommonData["LicAnnul"] = doc.doc_status == (int) DocStatus.Действует_аннулирована
                ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana
                : "-";
            res.CommonData["LicTermination"] = doc.doc_status == (int) DocStatus.Действует_прекращена
                ? doc.dt_status.GetValueOrDefault().ToShortDateString() + " " + doc.osn_vidana
                : "-";
            var st = new StringBuilder();
            // Each name is on its own line, in the order the query returns them.
            foreach (var cnt in cn)
            {
                st.AppendLine(cnt.rname);
            }
            res.CommonData["uchred"]= st.ToString();
            // This reads the current user from ProgramContext, so the result depends on who is
            // logged in when the method runs.
            res.CommonData["ifio"] = ProgramContext.CurrentUser.GetIOFam();
            res.CommonData["date"] = DateTime.Today.ToShortDateString();

            return res;
        }
    }
}
