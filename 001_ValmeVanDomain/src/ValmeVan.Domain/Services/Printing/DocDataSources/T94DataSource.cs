/*
 * Assembles the field values for a print template about an organisation's document, with the
 * wording chosen from the document's task and status. It loads the document, the owning
 * organisation, its latest active address and head client, and the head's most recent active
 * permit document. It also loads the workers of the organisation's department and, for the
 * department referenced by UidUvdlicens, one worker and its latest address. Each missing record is
 * replaced with fixed placeholder text in CommonData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T94DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T94DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables ret = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
                return ret;
            // These three stay null unless the records they depend on are found, and the outputs
            // that use them fall back to defaults.
            mgo_doc uldoc = null;
            mgo_workers isolrr = null;
            mgo_address urloaddr = null;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var uaddr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Only when the head is found: takes their newest Dopusk document with doc_status 1,
            // ordered by datedoc. It feeds "udlo".
            if (ruk != null)
                uldoc = _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(d => d.tipdoc == (int)EnumBellatorTypeDoc.Dopusk && d.ParentUid == ruk.UidKli && d.doc_status == 1);

            var bellatorUvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = bellatorUvd != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == bellatorUvd.UidUvd).ToList() : new List<mgo_workers>();
            var zdgl = (workers.FirstOrDefault(s => s.tip == 4 && s.arc != true));
            var ofpb = workers.FirstOrDefault(s => s.tip == 7 && s.arc != true);

            // This second department comes from UidUvdlicens, not UidUvd. Its tip 4 worker is
            // taken without the arc filter applied to zdgl, and its address is the newest tip 16
            // row with pr_status 1.
            var komuUvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            if (komuUvd != null)
            {
                isolrr = _context.mgo_workers.AsNoTracking().FirstOrDefault(s => s.UidUvd == komuUvd.UidUvd && s.tip == 4);
                urloaddr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 16 && s.ParentUid == komuUvd.UidUvd && s.pr_status == 1);
            }
            // Stays as the placeholder when neither switch matches.
            string act1 = "ДЕЙСТВИЕ";

            switch(doc.pr_task)
            {
                case (short)EnumBellatorTaskDoc.Create:
                    act1 = "оформлен документ, подтверждающий";
                    break;
                case (short)EnumBellatorTaskDoc.Prolong:
                    act1 = "продлен документ, подтверждающий";
                    break;
                case (short)EnumBellatorTaskDoc.Recreate:
                    act1 = "переоформлен документ, подтверждающий";
                    break;
                case (short)EnumBellatorTaskDoc.Duplicate:
                    act1 = "выдан дубликат документа, подтверждающий";
                    break;
                default:
                    break;
            }

            // Status is checked after the task, so Refused or Closed overrides the task wording.
            // For example, Prolong with Closed prints "прекращено действие документа,
            // подтверждающего".
            switch (doc.doc_status)
            {
                case (int)EnumBellatorStatusDoc.Refused:
                    act1 = "отказано в выдаче документа, подтверждающего";
                    break;
                case (int)EnumBellatorStatusDoc.Closed:
                    act1 = "прекращено действие документа, подтверждающего";
                    break;
                default:
                    break;
            }

            ret.CommonData["act1"] = act1;
            ret.CommonData["kdolg"] = "Должность";
            // isolrr is set only inside the komuUvd check, so komuUvd is non-null whenever this
            // branch runs.
            if (isolrr != null)
            {
                ret.CommonData["kdolg"] = isolrr.dolg_dp + " " + komuUvd.name_bellator;
            }
            ret.CommonData["kzvan"] = "Звание";
            if (isolrr != null)
            {
                ret.CommonData["kzvan"] = isolrr.zvan_dp;
            }
            ret.CommonData["kfio"] = "ФИО";
            if (isolrr != null)
            {
                ret.CommonData["kfio"] = isolrr.GetFamIO_DP();
            }
            ret.CommonData["kadres"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            if(urloaddr!= null)
            {
                ret.CommonData["kadres"] = urloaddr.addr_full;
            }
            // A null anul_datedoc is formatted as default(DateTime) rather than left empty.
            ret.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().ToShortDateString();
            ret.CommonData["ishnum"] = doc.anul_nomdocstr;
            ret.CommonData["namekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            ret.CommonData["namefull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            ret.CommonData["rukfio"] = ruk != null ? ruk.GetFIO() : "РУКОВОДИТЕЛЬ";

            ret.CommonData["uadres"] = uaddr != null ? uaddr.addr_full : "АДРЕС";
            

            // Each true flag appends its number, and numbers 2 to 7 carry a leading comma. For
            // example, flags 1, 3 and 5 set gives "1,3,5".
            string goruch = "";
            if (doc.chodservice1 == true)
                goruch += "1";
            if (doc.chodservice2 == true)
                goruch += ",2";
            if (doc.chodservice3 == true)
                goruch += ",3";
            if (doc.chodservice4 == true)
                goruch += ",4";
            if (doc.chodservice5 == true)
                goruch += ",5";
            if (doc.chodservice6 == true)
                goruch += ",6";
            if (doc.chodservice7 == true)
                goruch += ",7";
            ret.CommonData["uslugi"] = "- частная охранная деятельность (виды услуг п. " + goruch + ")";
            ret.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString();
            ret.CommonData["inn"] = ul?.inn;
            ret.CommonData["ogrn"] = ul?.ogrn;
            ret.CommonData["okpo"] = ul?.okpo;
            ret.CommonData["LicNumErul"] = doc.LicNumErul;
            ret.CommonData["LicNum"] = doc.nomdocstr;
            // The long date format follows the current culture.
            ret.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().ToLongDateString();
            // Empty when the head has no active Dopusk document.
            ret.CommonData["udlo"] = uldoc != null ? uldoc.GetDocSND() + " выдано " + uldoc.vidana : "";
            // zdgl is the first non-archived tip 4 worker of the organisation's own department. If
            // there is none, all three fields are empty strings.
            ret.CommonData["lrrdolg"] = zdgl != null ? zdgl.dolg : "";
            ret.CommonData["lrrzvan"] = zdgl != null ? zdgl.zvan : "";
            ret.CommonData["lrrfio"] = zdgl != null ? zdgl.GetIOFam() : "";
            return ret;
        }
    }
}
