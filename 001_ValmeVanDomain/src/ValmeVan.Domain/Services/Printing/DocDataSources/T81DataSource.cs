/*
 * Builds the data for one printable document, looked up by its uidoc, from its parent mgo_kxo
 * record and the linked mgo_ul record. Alongside the document's own fields, it gathers the
 * entity's newest tipdoc 23 document, address, head, mgo_uvd unit, unit address and unit worker,
 * plus the signed-in user. Many fields fall back to fixed placeholder words when their record is
 * missing. The document's pr_task picks the action wording and clause number.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T81DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T81DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var templData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // Returns an empty result when the document or its parent is missing, since every
            // later lookup needs them.
            if (doc == null)
            {
                return templData;
            }

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (kxo == null)
            {
                return templData;
            }
            var UL = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);
            // The newest tipdoc 23 document of the entity by datedoc; only its date is used, for
            // dateprov.
            var Enf = UL == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 23 && s.ParentUid == UL.UidUl);
            // Newest active address of the entity by dateot, limited to tip 2 or 3 and pr_status
            // 1.
            var Adr = UL == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == UL.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var UL_NACH = UL == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == UL.NachUidKli);
            var UVD = UL == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == UL.UidUvd);
            var ADRUVD = UVD == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == UVD.UidUvd);
            var UVDIsp = UVD == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == UVD.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // The current day at print time in the current culture's short date format, not the
            // document's date.
            templData.CommonData["date"] = DateTime.Today.ToShortDateString();
            templData.CommonData["naspunkt"] = ADRUVD != null ? ADRUVD.obl : "";
            string act1 = "ДЕЙСТВИЕ1",
            act2 = "ДЕЙСТВИЕ2",
            punkt2 = "ПУНКТ";
            // Sets both wordings and the clause together, e.g. pr_task 3 gives act2 "Продлить" and
            // taskpunkt "28.4"; any other value keeps the defaults above.
            switch (doc.pr_task)
            {
                case 2:
                    act1 = "выдаче";
                    act2 = "Выдать";
                    punkt2 = "25.3";
                    break;
                case 3:
                    act1 = "продлении";
                    act2 = "Продлить";
                    punkt2 = "28.4";
                    break;
                case 4:
                    act1 = "переоформлении";
                    act2 = "Переоформить";
                    punkt2 = "27.4";
                    break;
            }
            templData.CommonData["act1"] = act1;
            templData.CommonData["act2"] = act2;
            templData.CommonData["taskpunkt"] = punkt2;
            templData.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            templData.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // When name_bellator is null, the concatenation leaves only the position and a
            // trailing space.
            templData.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + UVD?.name_bellator;
            templData.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            templData.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            templData.CommonData["ulname"] = UL != null ? UL.namekrat : "ПРЕДПРИЯТИЕ";
            templData.CommonData["zfio"] = UL_NACH != null ? UL_NACH.GetFIO() : "ГРАЖДАНИН";
            // Address and phone are joined, so a null telefon leaves the text ending in ", тел. ".
            templData.CommonData["zadres"] = Adr != null ? Adr.addr_full + ", тел. " + Adr.telefon : "АДРЕС";
            templData.CommonData["vhod1"] = doc.osn_nomdocstr;
            templData.CommonData["vhod2"] = doc.GetOsnDocND();
            // With no tipdoc 23 document the chain yields null and the fallback text is used; a
            // found document with a null datedoc prints the default date instead.
            templData.CommonData["dateprov"] = Enf?.datedoc.GetValueOrDefault().ToShortDateString() ?? "ДАТА ПРОВЕРКИ";
            // With no worker, lrrdolg becomes a space plus the unit name, while lrrzvan and lrrfio
            // stay null.
            templData.CommonData["lrrdolg"] = UVDIsp?.dolg + " " + UVD?.name_bellator;
            templData.CommonData["lrrzvan"] = UVDIsp?.zvan;
            templData.CommonData["lrrfio"] = UVDIsp?.GetIOFam();
            templData.CommonData["LicNum"] = doc.GetDocSND();
            templData.CommonData["rukfamio"] = UL_NACH != null ? UL_NACH.GetFamIO() : "ГРАЖДАНИН";
            return templData;
        }
    }
}
