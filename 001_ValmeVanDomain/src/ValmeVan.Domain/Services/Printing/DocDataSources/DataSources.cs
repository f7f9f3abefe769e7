/*
 * Two print data sources turn a document id into text values for a printed template, stored in the
 * CommonData map of a PrintDataWithTables. Each one loads the document and then walks a chain of
 * linked records: the parent mgo_kxo row, its mgo_ul row, that row's latest protocol, primary
 * address and head person, the mgo_uvd unit, the unit's address and its active wtRuk worker. The
 * two classes run the same queries and fill the same keys, and differ only in the taskpunkt
 * strings chosen per task type. All reads use AsNoTracking, and details of the signed-in user come
 * from ProgramContext.CurrentUser.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Контроль по выдаче, продлению с выездом (Т-79)
    /// </summary>
    public class T79DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Supplied through the constructor and only read here; every query opts out of change
        /// tracking.
        /// </summary>
        private readonly BellatorContext _context;

        public T79DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// If the document or its parent is not found, the result has nothing written to it. Any
        /// later record that is missing gives either capitalized placeholder text or empty/null
        /// values.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var tableData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // Returns the new empty result rather than null, so callers always receive an object.
            if (doc == null) return tableData;
            // The document's ParentUid is matched against mgo_kxo, and every other lookup depends
            // on that row.
            var gnk = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (gnk == null) return tableData;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == gnk.UidUl);
            // Picks the newest dt143Protocol document by datedoc whose parent is this mgo_ul row.
            // It is skipped (null) when there is no mgo_ul row.
            var protocol = ul == null ? null : _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == (int) TDocType.dt143Protocol && s.ParentUid == ul.UidUl);
            // Picks the newest address by dateot that belongs to the mgo_ul row, has type atUL or
            // atPlace, and has primary status.
            var adresul = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == (int) AddrType.atUL || s.tip == (int) AddrType.atPlace) && s.pr_status == (int) PRType.prPrimary);
            var nachUl = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var chief = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == gnk.UidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Any address type is accepted here, newest by dateot. Only its obl field is used, as
            // naspunkt.
            var adrlrrord = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The Where runs in the database. The tip and arc checks then run in memory on the
            // loaded list, and a null arc counts as not archived. No ordering is applied, so if
            // several workers match, the first row returned wins.
            var Worker = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)BellatorWorkerType.wtRuk && !s.arc.GetValueOrDefault());

            // Today's date, not the document date, fills the date key.
            tableData.CommonData["date"] = DateTime.Today.ToShortDateString();
            tableData.CommonData["naspunkt"] = adrlrrord != null
                   ? adrlrrord.obl
                   : "";
            // pr_task picks the wording and the taskpunkt string. Any unlisted value still fills
            // all three keys, using capitalized placeholders.
            switch (doc.pr_task)
            {
                case (int)TaskType.ttIssue:
                    tableData.CommonData["act1"] = "выдаче";
                    tableData.CommonData["act2"] = "Выдать";
                    tableData.CommonData["taskpunkt"] = "25.3";
                    break;
                case (int)TaskType.ttProlong:
                    tableData.CommonData["act1"] = "продлении";
                    tableData.CommonData["act2"] = "Продлить";
                    tableData.CommonData["taskpunkt"] = "28.4";
                    break;
                case (int)TaskType.ttReorg:
                    tableData.CommonData["act1"] = "переоформлении";
                    tableData.CommonData["act2"] = "Переоформить";
                    tableData.CommonData["taskpunkt"] = "27.4";
                    break;
                default:
                    tableData.CommonData["act1"] = "ДЕЙСТВИЕ1";
                    tableData.CommonData["act2"] = "ДЕЙСТВИЕ2";
                    tableData.CommonData["taskpunkt"] = "ПУНКТ";
                    break;
            }
            // A null datedoc becomes the default DateTime before formatting.
            tableData.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            tableData.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // Empty text is added for a null uvd, so the key still gets the user's dolg plus a
            // trailing space.
            tableData.CommonData["idolg"] = ProgramContext.CurrentUser.dolg+" "+uvd?.name_bellator;
            tableData.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            tableData.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();

            // The fixed capitalized strings in these lines stand in for a missing record, so the
            // key is never absent.
            tableData.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            tableData.CommonData["zfio"] = nachUl != null ? nachUl.GetFIO() : "ГРАЖДАНИН";
            // If telefon is null, the value ends with ", тел. " followed by nothing.
            tableData.CommonData["zadres"] = adresul != null ? adresul.addr_full+ ", тел. "+adresul.telefon : "АДРЕС";
            tableData.CommonData["vhod1"] = doc.osn_nomdocstr;
            tableData.CommonData["vhod2"] = doc.GetOsnDocND();

            // Filled from the latest protocol's date. A protocol with a null datedoc prints the
            // default DateTime's short date.
            tableData.CommonData["dateprov"] = protocol == null ? "ДАТА ПРОВЕРКИ" : protocol.datedoc.GetValueOrDefault().ToShortDateString();

            // With no worker and no unit, this becomes a single space. With a worker but no unit,
            // it becomes dolg followed by a space.
            tableData.CommonData["lrrdolg"] = Worker?.dolg + " " + uvd?.name_bellator;
            // These two keys are stored as null when no matching worker was found.
            tableData.CommonData["lrrzvan"] = Worker?.zvan;
            tableData.CommonData["lrrfio"] = Worker?.GetIOFam();
            tableData.CommonData["LicNum"] = doc.GetDocSND();
            tableData.CommonData["rukfamio"] = nachUl != null ? nachUl.GetFamIO() : "ГРАЖДАНИН";
            // The chief record loaded above is not written to any key.
            return tableData;
        }
    }
    /// <summary>
    /// Контроль по выдаче (Т-77)
    /// </summary>
    public class T77DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Supplied through the constructor and only read, as in T79DataSource.
        /// </summary>
        private readonly BellatorContext _context;

        public T77DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Runs the same lookup chain and null fallbacks as T79DataSource.GetTempladeData, with the
        /// same early returns.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var tableData = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return tableData;
            var gnk = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (gnk == null) return tableData;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == gnk.UidUl);
            var protocol = ul == null ? null : _context.mgo_doc.AsNoTracking()
                .OrderByDescending(d => d.datedoc)
                .FirstOrDefault(s => s.tipdoc == (int)TDocType.dt143Protocol && s.ParentUid == ul.UidUl);
            var adresul = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == (int)AddrType.atUL || s.tip == (int)AddrType.atPlace) && s.pr_status == (int)PRType.prPrimary);
            var nachUl = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var chief = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == gnk.UidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adrlrrord = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // As in T79DataSource, the unit filter runs in the database, while the tip and arc
            // checks run in memory without ordering.
            var Worker = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                .FirstOrDefault(s => s.tip == (int)BellatorWorkerType.wtRuk && !s.arc.GetValueOrDefault());

            tableData.CommonData["date"] = DateTime.Today.ToShortDateString();
            tableData.CommonData["naspunkt"] = adrlrrord != null
                   ? adrlrrord.obl
                   : "";
            // The three task types and their act1/act2 wording match T79DataSource. Only the
            // taskpunkt strings differ.
            switch (doc.pr_task)
            {
                case (int)TaskType.ttIssue:
                    tableData.CommonData["act1"] = "выдаче";
                    tableData.CommonData["act2"] = "Выдать";
                    tableData.CommonData["taskpunkt"] = "30.3";
                    break;
                case (int)TaskType.ttProlong:
                    tableData.CommonData["act1"] = "продлении";
                    tableData.CommonData["act2"] = "Продлить";
                    tableData.CommonData["taskpunkt"] = "33.5";
                    break;
                case (int)TaskType.ttReorg:
                    tableData.CommonData["act1"] = "переоформлении";
                    tableData.CommonData["act2"] = "Переоформить";
                    tableData.CommonData["taskpunkt"] = "32.5";
                    break;
                default:
                    tableData.CommonData["act1"] = "ДЕЙСТВИЕ1";
                    tableData.CommonData["act2"] = "ДЕЙСТВИЕ2";
                    tableData.CommonData["taskpunkt"] = "ПУНКТ";
                    break;
            }
            tableData.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            tableData.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            // A missing unit leaves dolg followed by a trailing space.
            tableData.CommonData["idolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            tableData.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            tableData.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();

            tableData.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            tableData.CommonData["zfio"] = nachUl != null ? nachUl.GetFIO() : "ГРАЖДАНИН";
            tableData.CommonData["zadres"] = adresul != null ? adresul.addr_full + ", тел. " + adresul.telefon : "АДРЕС";
            tableData.CommonData["vhod1"] = doc.osn_nomdocstr;
            tableData.CommonData["vhod2"] = doc.GetOsnDocND();

            // Same protocol date rule as T79DataSource: the placeholder appears only when no
            // protocol exists.
            tableData.CommonData["dateprov"] = protocol == null ? "ДАТА ПРОВЕРКИ" : protocol.datedoc.GetValueOrDefault().ToShortDateString();

            tableData.CommonData["lrrdolg"] = Worker?.dolg + " " + uvd?.name_bellator;
            tableData.CommonData["lrrzvan"] = Worker?.zvan;
            tableData.CommonData["lrrfio"] = Worker?.GetIOFam();
            tableData.CommonData["LicNum"] = doc.GetDocSND();
            // Falls back to the same placeholder used for zfio when the mgo_ul row or its head
            // person is missing.
            tableData.CommonData["rukfamio"] = nachUl != null ? nachUl.GetFamIO() : "ГРАЖДАНИН";
            // The result is returned even when many keys hold placeholders or nulls, and callers
            // cannot tell which lookups failed.
            return tableData;
        }
    }
}
