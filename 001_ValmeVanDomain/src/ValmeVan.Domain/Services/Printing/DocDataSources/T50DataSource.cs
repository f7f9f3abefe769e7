/*
 * Builds the fields for an act about a client's certificate. It chooses one of five wordings
 * (issue, annulment, extension, change, duplicate) from the document's annulment date and its
 * latest payment record. It also fixes the date shown on the act. The unit, its address and its
 * worker are found through the same document → client → mgo_ul → mgo_uvd chain. The current user
 * supplies the inspector fields.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T50DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T50DataSource(BellatorContext context)
        {
            this._context = context;
        }


        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            mgo_doc doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return data;

            mgo_kli kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            mgo_ul ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            mgo_uvd uvd =  ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // адрес ЛРР
            mgo_address address =  uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // лрр который выдал удостоверение
            mgo_workers lrrizdo =  uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Picks the payment with the newest date_pay for this document. Its date and its
            // pr_task drive the wording and date below.
            mgo_plata_doc plata_doc =  _context.mgo_plata_doc.AsNoTracking().OrderByDescending(s => s.date_pay).FirstOrDefault(s => s.uidoc == doc.uidoc);
            // The act date is the payment date when one exists, otherwise the document date. If
            // that date is also null, it becomes DateTime.MinValue.
            string date = plata_doc?.date_pay != null ? plata_doc?.date_pay.Value.ToShortDateString() : doc.datedoc.GetValueOrDefault().ToShortDateString();
            data.CommonData["naspunkt"] = address?.obl;


            string actDoc = "о выдаче удостоверения";
            string actHead = "оформление удостоверения";
            string actText = "выдаче удостоверения";
            string actClose = "выдать удостоверение";

            // Annulment is checked first and overrides any payment-based wording and the date.
            // With a null datedoc the comparison is against DateTime.MinValue, so any set
            // anul_datedoc qualifies.
            if (doc.anul_datedoc != null && doc.anul_datedoc.Value >= doc.datedoc.GetValueOrDefault())
            {
                actDoc = "об аннулировании удостоверения";
                actHead = "аннулирование удостоверения";
                actText = "аннулированию удостоверения";
                actClose = "аннулировать удостоверение";
                date = doc.anul_datedoc.Value.ToShortDateString();
            }
            else if (plata_doc != null)
            {
                // pr_task is compared as text, so it matches whatever its ToString gives. Each of
                // the codes 3, 4 and 8 maps to one wording. Any other code, or no payment at all,
                // keeps the issuance wording set above.
                if (plata_doc.pr_task.ToString() == "3")
                {
                    actDoc = "о продлении удостоверения";
                    actHead = "продление удостоверения";
                    actText = "продлению удостоверения";
                    actClose = "продлить удостоверение";

                }
                if (plata_doc.pr_task.ToString() == "4")
                {
                    actDoc = "о внесении изменений в удостоверение";
                    actHead = "внесение изменений в удостоверение";
                    actText = "внесению изменений в удостоверение";
                    actClose = "внести изменения в удостоверение";
                }
                if (plata_doc.pr_task.ToString() == "8")
                {
                    actDoc = "о выдаче дубликата удостоверения";
                    actHead = "оформление дубликата удостоверения";
                    actText = "выдаче дубликата удостоверения";
                    actClose = "выдать дубликат удостоверения";
                }
            }
            data.CommonData["act1"] = actDoc;
            data.CommonData["act2"] = actHead;
            data.CommonData["act3"] = actText;
            data.CommonData["act4"] = actClose;
            // A null osn_datedoc prints as the minimum date, and a null osn_nomdocstr leaves the
            // text starting with " от ".
            data.CommonData["vhod"] = doc.osn_nomdocstr + " от " + doc.osn_datedoc.GetValueOrDefault().ToShortDateString();
            data.CommonData["lrrdolg"] = lrrizdo?.dolg + " " + uvd?.name_bellator;
            data.CommonData["lrrzvan"] = lrrizdo?.zvan;
            data.CommonData["lrrfio"] = lrrizdo?.GetIOFam();
            // CurrentUser is used without a null check. With no unit found, the unit name drops
            // out and leaves two spaces in the string.
            data.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator + " " + ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            data.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            data.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["sotrfio"] = kli?.GetFIO();
            // The certificate line uses dateot, while the act date above falls back to datedoc.
            data.CommonData["udlo"] = doc.seria + " № " + doc.nomdocstr + " от " + doc.dateot.GetValueOrDefault().ToShortDateString();
            data.CommonData["date"] = date; 
            return data;
        }

    }
}
