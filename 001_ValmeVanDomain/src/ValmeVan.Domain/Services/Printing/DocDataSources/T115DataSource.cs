/*
 * Gathers print data about an action on a document for an organization, along with the people and
 * addresses the text needs. From the document it reaches the organization. From the organization
 * it takes the newest active address with tip 1 or 3, the head client and that client's newest
 * active tipdoc-15 document. It also takes the uvd in UidUvd with its workers, and a second uvd in
 * UidUvdlicens with its tip-4 worker and newest tip-16 address. Each branch stops at the first row
 * it does not find, and the related keys then get fixed text or empty strings. The act1 wording is
 * chosen first from pr_task and then from doc_status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T115DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T115DataSource(BellatorContext context)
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
            mgo_address adLic = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            mgo_doc mgo_ChD = null;
            if (ruk != null)
                mgo_ChD = _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(d => d.tipdoc == 15 && d.ParentUid == ruk.UidKli && d.doc_status == 1);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // All workers of the uvd are loaded once into a list. The two picks below then search
            // that list in memory instead of running two more queries. The arc != true test drops
            // only workers whose arc is true.
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            var ioUvd = workers.FirstOrDefault(s => s.tip == 4 && s.arc != true);
            var ruUvd = workers.FirstOrDefault(s => s.tip == 7 && s.arc != true);

            var komuUvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            mgo_workers ruLic = null;
            mgo_address adLic2 = null;
            if (komuUvd != null)
            {
                // Unlike the picks above, this query has no arc filter and no ordering. If the uvd
                // has several tip-4 workers, the one returned depends on the row order the query
                // yields.
                ruLic = _context.mgo_workers.AsNoTracking().FirstOrDefault(s => s.UidUvd == komuUvd.UidUvd && s.tip == 4);
                adLic2 = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 16 && s.ParentUid == komuUvd.UidUvd && s.pr_status == 1);
            }

            var act1 = "ДЕЙСТВИЕ";
            // The doc_status switch runs after the pr_task switch, so status 20 or 37 overrides
            // any pr_task wording. For example, pr_task 3 with doc_status 37 prints the status-37
            // text, not the pr_task-3 text. If neither value matches, act1 keeps "ДЕЙСТВИЕ".
            switch (doc.pr_task)
            {
                case 2: act1 = "оформлен документ, подтверждающий"; break;
                case 3: act1 = "продлен документ, подтверждающий"; break;
                case 4: act1 = "переоформлен документ, подтверждающий"; break;
                case 8: act1 = "выдан дубликат документа, подтверждающий"; break;
            }

            switch (doc.doc_status)
            {
                case 20: act1 = "отказано в выдаче документа, подтверждающего"; break;
                case 37: act1 = "прекращено действие документа, подтверждающего"; break;
            }

            result.CommonData["act1"] = act1;
            result.CommonData["kdolg"] = "Должность";
            if (ruLic != null)
                result.CommonData["kdolg"] = ruLic.dolg_dp+ " " + komuUvd.name_bellator;

            result.CommonData["kzvan"] = "Звание";
            if (ruLic != null)
                result.CommonData["kzvan"] = ruLic.zvan_dp;

            result.CommonData["kfio"] = "ФИО";
            if (ruLic != null)
                result.CommonData["kfio"] = ruLic.GetFamIO_DP();

            // This message stays in kadres unless a tip-16 address was found for the uvd in
            // UidUvdlicens.
            result.CommonData["kadres"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            if (adLic2 != null)
                result.CommonData["kadres"] = adLic2.addr_full;

            // ishdate and ishnum come from the anul_* fields, not from datedoc and nomdocstr. A
            // null anul_datedoc prints as DateTime.MinValue.
            result.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().ToShortDateString();
            result.CommonData["ishnum"] = doc.anul_nomdocstr;
            result.CommonData["namekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["namefull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";           
            result.CommonData["rukfio"] = ruk != null ? ruk.GetFIO() : "РУКОВОДИТЕЛЬ";
            result.CommonData["uadres"] = adLic != null ? adLic.addr_full : "АДРЕС";
            // uslugi is the same fixed text for every document.
            result.CommonData["uslugi"] = "- частная детективная деятельность";
            result.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString();
            result.CommonData["inn"] = ul?.inn;
            result.CommonData["ogrn"] = ul?.ogrn;
            result.CommonData["okpo"] = ul?.okpo;
            result.CommonData["LicNum"] = doc.nomdocstr;
            result.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            // udchd joins the head client's tipdoc-15 document description with its vidana text.
            // It is empty when the organization, the client or that document is missing.
            result.CommonData["udchd"] = mgo_ChD != null ? mgo_ChD.GetDocSND() + " выдано " + mgo_ChD.vidana : "";
            result.CommonData["lrrdolg"] = ioUvd != null ? ioUvd.dolg : "";
            result.CommonData["lrrzvan"] = ioUvd != null ? ioUvd.zvan : "";
            result.CommonData["lrrfio"] = ioUvd != null ? ioUvd.GetIOFam() : "";
            return result;
        }


    }
}
