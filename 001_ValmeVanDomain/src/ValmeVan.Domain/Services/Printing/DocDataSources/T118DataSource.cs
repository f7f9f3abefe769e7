/*
 * Fills the template values for a letter whose wording depends on the document's status. It
 * follows the same chain as the other sources: document, parent entity, head client, the head's
 * newest active address, and department workers. It also adds signer fields read from
 * ProgramContext.CurrentUser instead of the document. doc_status 20 or 37 sets the subject, the
 * action, the request wording and the entity description. Any other status leaves an instruction
 * in act1, so the printed form itself shows that the document is not in a printable status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T118DataSource:ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T118DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var newPrintData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                // When the id is unknown, no keys are written, the current user's fields included.
                return newPrintData;
            }
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            mgo_address ruad = null;
            if (ruk != null)
            {
                // Of the head's tip 5 addresses with pr_status 1, the newest by dateot is used for
                // zadres.
                ruad = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                   .FirstOrDefault(s => s.ParentUid == ruk.UidKli && s.tip == 5 && s.pr_status == 1);
            }
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var workers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();
            // The first worker of tip 19 whose arc is not true, null included, signs for the
            // department.
            var worker = workers.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            var worker2 = workers.FirstOrDefault(s => s.tip == 20 && s.arc != true); 

            short? kodDolg = 0;
            if (ruk != null && ruk.dolg != null)
            {
                kodDolg = ruk.dolg;
            }


            var fr = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7016 && s.valsl == kodDolg);

            // This text stays in act1 for every status except 20 and 37.
            var text1 = "Необходимо сначала перевести документ в статус Прекращено действие или Отказ";
            var text2 = "ДЕЙСТВИЕ2";
            var text3 = "ДЕЙСТВИЕ3";
            var textzay = "ДЕЙСТВИЕ???";
            var textuj = "ПРЕДПРИЯТИЕ???";
            // text3 keeps its placeholder in both cases below, so act3 prints "ДЕЙСТВИЕ3" for
            // every status.
            switch (doc.doc_status)
            {
                case 20:
                    text1 = "об отказе в выдаче лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "отказать в выдаче лицензии";
                    textzay = "выдаче";
                    // Interpolation turns null parts into empty strings, so with no entity this
                    // prints " (ОГРИП , ИНН )" instead of failing.
                    textuj = $"{ul?.namekrat} (ОГРИП {ul?.ogrn}, ИНН {ul?.inn})";
                    break;
                case 37:
                    text1 = "о прекращении действия лицензии на осуществление частной детективной (сыскной) деятельности";
                    text2 = "прекратить действие лицензии";
                    textzay = "прекращении действия";
                    // For status 37, the entity's short name is followed by whatever
                    // GetDocSNDateOt returns for this same document.
                    textuj = $"{ul?.namekrat} {doc.GetDocSNDateOt()} и считать ее утратившей силу";
                    break;
            }

            newPrintData.CommonData["act1"] = text1;
            newPrintData.CommonData["act2"] = text2;
            newPrintData.CommonData["act3"] = text3;
            newPrintData.CommonData["namelrr"] = uvd != null ? uvd.name_bellator : "";
            newPrintData.CommonData["lrrdolg"] = worker != null ? worker.dolg : "";
            newPrintData.CommonData["lrrzvan"] = worker != null ? worker.zvan : "";

            newPrintData.CommonData["lrrfio"] = worker != null ? worker.GetIOFam() : "";

            // The document date is used as it is, with no day offset, and formatted by
            // GetDateQuoteDay.
            newPrintData.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();

            // These fields come from whoever is signed in when printing, so the same document
            // prints different signer data for different users. CurrentUser must be set before
            // this method runs.
            newPrintData.CommonData["idolgdp"] = ProgramContext.CurrentUser.dolg_dp;
            newPrintData.CommonData["izvandp"] = ProgramContext.CurrentUser.zvan_dp;
            newPrintData.CommonData["ifamiodp"] = ProgramContext.CurrentUser.GetFamIO_DP();
            newPrintData.CommonData["idolg"] = ProgramContext.CurrentUser.dolg;
            newPrintData.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            newPrintData.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            newPrintData.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            newPrintData.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            // The head's name and address fall back to generic placeholder words when the head or
            // address is missing.
            newPrintData.CommonData["zfio"] = ruk != null ? ruk.GetFIO() : "ГРАЖДАНИН";
            newPrintData.CommonData["zadres"] = ruad != null ? ruad.addr_full : "АДРЕС";
            // vhod holds the text GetOsnDocND builds from the document.
            newPrintData.CommonData["vhod"] = doc.GetOsnDocND();
            newPrintData.CommonData["zay"] = textzay;
            newPrintData.CommonData["ulnamestop"] = textuj;
            return newPrintData;
        }
    }
}
