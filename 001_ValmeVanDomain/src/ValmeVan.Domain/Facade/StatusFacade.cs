/*
 * Checks records of five entity types (mgo_ul, mgo_kli, mgo_ohrobj, mgo_kxo, mgo_uch) against
 * their related addresses, documents, founders and other rows in the injected repositories, and
 * reports problems as newline-separated Russian messages. CheckNeededDataForStatus lists missing
 * required addresses and documents, taking their descriptions from the main dictionary; an empty
 * result means the record passes. TransferFromRegistrationToActual runs that check on each pending
 * employee and _objRepos record with pr_status 2 and moves the ones that pass to status 1,
 * reporting progress through a callback. CheckDataFromChopInRelatedTables dispatches to the
 * private Check* methods, which find related rows with ProgType 1, report each kind and write
 * ProgType 1 back onto the parent record. The program type in ProgramContext changes which checks
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text;
using System.Data;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Holds only repository references; every method queries the repositories' Entities at call
    /// time, so results reflect whatever those sources hold when the call runs.
    /// </summary>
    public class StatusFacade
    {
        #region ----------  Пол я  ----------

        private readonly IMainDictionary _dicRepos;
        private readonly IAddressesRepository _addrRepos;
        private readonly IDocumentsRepository _docRepos;
        private readonly IFoundersRepository _uchRepos;
        private readonly IOrganizationsRepository _orgRepos;
        /// <summary>
        /// _kliRepos supplies the pending list in TransferFromRegistrationToActual and is read and
        /// updated on the Check* path, while _kliRepos2 only receives the ChangeStatus calls there;
        /// _objRepos and _objRepos2 split their work the same way.
        /// </summary>
        private IEmployeesRepository _kliRepos;
        private IEmployeesRepository _kliRepos2;
        private ISecuredObjectsRepository _objRepos;
        private ISecuredObjectsRepository _objRepos2;
        private readonly IWeaponRoomsRepository _kxoRepos;
        private readonly IWeaponsRepository _orRepos;

        #endregion

        /// <summary>
        /// Read from ProgramContext.ProgramType on every access rather than cached, so a change of
        /// program type takes effect at once; when true, CheckNeededDataForStatus skips all of its
        /// checks.
        /// </summary>
        public bool IsPoliceDepartmentProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.PoliceDepartment;
            }
        }

        #region ----------  Конструкторы  ----------

        /// <summary>
        /// Stores each repository as given, with no null checks; a null repository fails only when
        /// a method that uses it runs.
        /// </summary>
        public StatusFacade(IMainDictionary dicRepos, IAddressesRepository addrRepos, IDocumentsRepository docRepos,
            IFoundersRepository uchRepos, IOrganizationsRepository orgRepos, IEmployeesRepository kliRepos, IEmployeesRepository kliRepos2,
            ISecuredObjectsRepository objRepos, ISecuredObjectsRepository objRepos2, IWeaponRoomsRepository kxoRepos, IWeaponsRepository orRepos)
        {
            _dicRepos = dicRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _uchRepos = uchRepos;
            _orgRepos = orgRepos;
            _kliRepos = kliRepos;
            _kliRepos2 = kliRepos2;
            _objRepos = objRepos;
            _objRepos2 = objRepos2;
            _kxoRepos = kxoRepos;
            _orRepos = orRepos;
        }

        #endregion

        #region ----------  Функции  ----------

        /// <summary>
        /// Adds one line for each missing item of each element of items and returns them joined; an
        /// empty string means every element passed. Each block compares typeof(T) exactly, so only
        /// the five handled types are checked, and any other T or an empty collection gives an
        /// empty string. Messages carry no record identity, so with several items the caller cannot
        /// tell which one failed.
        /// </summary>
        public string CheckNeededDataForStatus<T>(ObservableCollection<T> items)
        {
            var errors = new StringBuilder();
            // Under the police department program type every record passes, even when addresses or
            // documents are missing.
            if (IsPoliceDepartmentProgram)
            {
                return errors.ToString();
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                foreach (T item in items)
                {
                    var org = item as mgo_ul;

                    // An address with tip 3 satisfies both this check (tip 1 or 3) and the next
                    // one (tip 2 or 3), so a single tip 3 address with pr_status 1 clears both
                    // messages.
                    var addr1 = _addrRepos.Entities.FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.pr_status == 1 && s.ParentUid == org.UidUl);

                    if (addr1 == null)
                    {
                        // The message text comes from dictionary 7021 at the entry whose valsl
                        // equals the required address tip; if that entry is absent the line is
                        // still added, just without a description.
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 1);
                        var addrDescr = "";
                        if (dicdescr != null)
                        {
                            addrDescr = dicdescr.rdescf;
                        }
                        // AppendLine ends each message with the platform newline, so the caller
                        // gets one problem per line.
                        errors.AppendLine("Нет адреса: " + addrDescr);
                    }
                    var addr2 = _addrRepos.Entities.FirstOrDefault(s => (s.tip == 2 || s.tip == 3) && s.pr_status == 1 && s.ParentUid == org.UidUl);

                    if (addr2 == null)
                    {
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 2);
                        var addrDescr = "";
                        if (dicdescr != null)
                        {
                            addrDescr = dicdescr.rdescf;
                        }
                        errors.AppendLine("Нет адреса: " + addrDescr);
                    }
                    // Document, head and founder checks apply only to tiporg 107 and 108; other
                    // organization types are checked for the two addresses alone.
                    if (org != null && (org.tiporg == 107 || org.tiporg == 108))
                    {
                        if (org.tiporg == 107)
                        {
                            // Only a document with doc_status 1 counts; its description comes from
                            // dictionary 7003 at the entry whose valsl equals the tipdoc, a
                            // pattern each document check below repeats.
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == org.UidUl);

                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 8);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        if (org.tiporg == 108)
                        {
                            var docs2 = _docRepos.Entities.FirstOrDefault(s => (s.tipdoc == 39) && s.doc_status == 1 && s.ParentUid == org.UidUl);

                            if (docs2 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 39);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        // Guid.Empty in NachUidKli is treated as no head being set.
                        if (org.NachUidKli == Guid.Empty)
                        {
                            errors.AppendLine("Не указан Руководитель предприятия!");
                        }
                        // Any founder row with pr_status 1 for this UidUl is enough to pass.
                        if (_uchRepos.Entities.FirstOrDefault(s => s.pr_status == 1 && s.UidUl == org.UidUl) == null)
                        {
                            errors.AppendLine("Нет действующих учредителей!");
                        }
                    }
                }
            }
            if (typeof(T) == typeof(mgo_kli))
            {
                foreach (T item in items)
                {
                    var kli = item as mgo_kli;

                    // The employee's organization decides which checks apply; when none is found,
                    // org?.tiporg is null, so the address checks still run but every document
                    // check below is skipped by its org != null test.
                    var org = _orgRepos.Entities.FirstOrDefault(s => s.UidUl == kli.UidUl);

                    if (org?.tiporg != 132) // разработчик ПО
                    {
                        // Employees need both a tip 5 and a tip 8 address, each with pr_status 1.
                        var addr1 = _addrRepos.Entities.FirstOrDefault(s => s.tip == 5 && s.pr_status == 1 && s.ParentUid == kli.UidKli);

                        if (addr1 == null)
                        {
                            var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 5);
                            var addrDescr = "";
                            if (dicdescr != null)
                            {
                                addrDescr = dicdescr.rdescf;
                            }
                            errors.AppendLine("Нет адреса: " + addrDescr);
                        }
                        var addr2 = _addrRepos.Entities.FirstOrDefault(s => s.tip == 8 && s.pr_status == 1 && s.ParentUid == kli.UidKli);

                        if (addr2 == null)
                        {
                            var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 8);
                            var addrDescr = "";
                            if (dicdescr != null)
                            {
                                addrDescr = dicdescr.rdescf;
                            }
                            errors.AppendLine("Нет адреса: " + addrDescr);
                        }
                        // Documents 11, 40 and 55 are skipped under the Licenses program type,
                        // while documents 17 and 15 further down are required whatever the program
                        // type.
                        if (org != null && ProgramContext.ProgramType != ProgramTypes.Licenses)
                        {
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 11 && s.doc_status == 1 && s.ParentUid == kli.UidKli);
                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 11);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        // Example: outside Licenses, an employee of a tiporg 2 organization needs
                        // documents 11, 40, 55 and 17, and one of a tiporg 108 organization needs
                        // 11, 40 and 15.
                        if (org != null && (org.tiporg == 107 || org.tiporg == 108 || org.tiporg == 1 || org.tiporg == 2) && ProgramContext.ProgramType != ProgramTypes.Licenses)
                        {
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 40 && s.doc_status == 1 && s.ParentUid == kli.UidKli);
                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 40);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        if (org != null && (org.tiporg == 107 || org.tiporg == 2) && ProgramContext.ProgramType != ProgramTypes.Licenses)
                        {
                            // Unlike the other employee document checks, doc_status 14 is accepted
                            // here as well as 1.
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 55 && (s.doc_status == 1 || s.doc_status == 14) && s.ParentUid == kli.UidKli);
                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 55);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        if (org != null && (org.tiporg == 107 || org.tiporg == 2))
                        {
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 17 && s.doc_status == 1 && s.ParentUid == kli.UidKli);
                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 17);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                        if (org != null && (org.tiporg == 108 || org.tiporg == 1))
                        {
                            var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 15 && s.doc_status == 1 && s.ParentUid == kli.UidKli);
                            if (docs1 == null)
                            {
                                var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 15);
                                var docDescr = "";
                                if (dicdescr != null)
                                {
                                    docDescr = dicdescr.rdescf;
                                }
                                errors.AppendLine("Нет документа: " + docDescr);
                            }
                        }
                    }
                }
            }
            if (typeof(T) == typeof(mgo_ohrobj))
            {
                foreach (T item in items)
                {
                    var obj = item as mgo_ohrobj;

                    // mgo_ohrobj records need a tip 7 address and documents of tipdoc 22 and 21,
                    // whatever the organization or program type.
                    var addr1 = _addrRepos.Entities.FirstOrDefault(s => s.tip == 7 && s.pr_status == 1 && s.ParentUid == obj.UidOhrobj);

                    if (addr1 == null)
                    {
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 7);
                        var addrDescr = "";
                        if (dicdescr != null)
                        {
                            addrDescr = dicdescr.rdescf;
                        }
                        errors.AppendLine("Нет адреса: " + addrDescr);
                    }
                    // These two document checks accept any doc_status except 33, not only status 1
                    // as in the checks above.
                    var docs1 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 22 && s.doc_status != 33 && s.ParentUid == obj.UidOhrobj);
                    if (docs1 == null)
                    {
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 22);
                        var docDescr = "";
                        if (dicdescr != null)
                        {
                            docDescr = dicdescr.rdescf;
                        }
                        errors.AppendLine("Нет документа: " + docDescr);
                    }
                    var docs2 = _docRepos.Entities.FirstOrDefault(s => s.tipdoc == 21 && s.doc_status != 33 && s.ParentUid == obj.UidOhrobj);
                    if (docs2 == null)
                    {
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == 21);
                        var docDescr = "";
                        if (dicdescr != null)
                        {
                            docDescr = dicdescr.rdescf;
                        }
                        errors.AppendLine("Нет документа: " + docDescr);
                    }
                }
            }
            if (typeof(T) == typeof(mgo_kxo))
            {
                foreach (T item in items)
                {
                    var kxo = item as mgo_kxo;

                    // mgo_kxo records are checked only for an address of tip 6 with pr_status 1.
                    var addr1 = _addrRepos.Entities.FirstOrDefault(s => s.tip == 6 && s.pr_status == 1 && s.ParentUid == kxo.UidKxo);

                    if (addr1 == null)
                    {
                        var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 6);
                        var addrDescr = "";
                        if (dicdescr != null)
                        {
                            addrDescr = dicdescr.rdescf;
                        }
                        errors.AppendLine("Нет адреса: " + addrDescr);
                    }
                }
            }
            if (typeof(T) == typeof(mgo_uch))
            {
                foreach (T item in items)
                {
                    var uch = item as mgo_uch;

                    // ur_status is compared as a string, so values other than "1" and "2", or an
                    // item that is not an mgo_uch, add no messages.
                    if (uch != null && uch.ur_status == "1")
                    {
                        // Ordering by dateot descending makes FirstOrDefault pick the latest
                        // matching address, though only its presence is tested. Tip 9 satisfies
                        // both this check (9 or 11) and the next one (9 or 10).
                        var addr1 = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == uch.UidUch && d.pr_status == 1 && (d.tip == 9 || d.tip == 11));

                        if (addr1 == null)
                        {
                            var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 11);
                            var addrDescr = "";
                            if (dicdescr != null)
                            {
                                addrDescr = dicdescr.rdescf;
                            }
                            errors.AppendLine("Нет адреса: " + addrDescr);
                        }
                        var addr3 = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == uch.UidUch && d.pr_status == 1 && (d.tip == 9 || d.tip == 10));

                        if (addr3 == null)
                        {
                            var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 10);
                            var addrDescr = "";
                            if (dicdescr != null)
                            {
                                addrDescr = dicdescr.rdescf;
                            }
                            errors.AppendLine("Нет адреса: " + addrDescr);
                        }
                    }
                    else if (uch != null && uch.ur_status == "2")
                    {
                        // With ur_status "2" only a tip 10 address is required; a tip 9 address
                        // does not count here.
                        var addr1 = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == uch.UidUch && d.pr_status == 1 && d.tip == 10);

                        if (addr1 == null)
                        {
                            var dicdescr = _dicRepos.Entities.FirstOrDefault(d => d.nomsl == 7021 && d.valsl == 10);
                            var addrDescr = "";
                            if (dicdescr != null)
                            {
                                addrDescr = dicdescr.rdescf;
                            }
                            errors.AppendLine("Нет адреса: " + addrDescr);
                        }
                    }
                }
            }
            return errors.ToString();
        }

        /// <summary>
        /// Promotes each record with pr_status 2 in _kliRepos and _objRepos to status 1 when
        /// CheckNeededDataForStatus reports nothing for that record alone, stamping the current
        /// login and clearing StatusDateDo. Records that fail stay at pr_status 2 and no message
        /// about them is kept. logAction receives a percentage string before each record and a
        /// completion text at the end.
        /// </summary>
        public void TransferFromRegistrationToActual(Action<string> logAction)
        {
            double val = 0;
            double increase = 0;
            logAction(val.ToString("F2") + "%");
            // Read once, so every status change in this run carries the same login;
            // ProgramContext.CurrentUser must be set before the call.
            var login = ProgramContext.CurrentUser.login;
            var items1 = _kliRepos.Entities.Where(c => c.pr_status == 2);
            var items2 = _objRepos.Entities.Where(c => c.pr_status == 2);
            var count1 = items1.Count();
            var count2 = items2.Count();

            if (count1 + count2 > 0)
            {
                // Each record adds an equal share of 100. Example: 3 employees and 1 object give a
                // step of 25, logged as 25.00, 50.00, 75.00 and 100.00 percent, with the decimal
                // separator of the current culture. With no pending records the step stays 0 and
                // only 0.00% and the completion text are logged.
                increase = 100.0 / (count1 + count2);
            }
            foreach (var item in items1)
            {
                val += increase;
                logAction(val.ToString("F2") + "%");
                // Wrapping the single record in a one-item collection makes the messages refer to
                // it alone, so one failing record does not block the others.
                if (string.IsNullOrWhiteSpace(CheckNeededDataForStatus(new ObservableCollection<mgo_kli>(new[] { item }.ToList()))))
                {
                    _kliRepos2.ChangeStatus(item, new StatusData { Status = 1, StatusDateDo = null, LoginStatus = login });
                }
            }
            foreach (var item in items2)
            {
                val += increase;
                logAction(val.ToString("F2") + "%");
                if (string.IsNullOrWhiteSpace(CheckNeededDataForStatus(new ObservableCollection<mgo_ohrobj>(new[] { item }.ToList()))))
                {
                    _objRepos2.ChangeStatus(item, new StatusData { Status = 1, StatusDateDo = null, LoginStatus = login });
                }
            }
            logAction("Операция выполнена.");
        }

        /// <summary>
        /// Runs the related-table check for T and returns the collected messages, empty when
        /// nothing is flagged or T is none of the five handled types. The checks also save changes:
        /// each parent record with a flagged related row gets ProgType 1 written back through its
        /// repository. The as casts succeed because T equals the target type in each branch.
        /// </summary>
        public string CheckDataFromChopInRelatedTables<T>(ObservableCollection<T> items)
        {
            var result = new StringBuilder();
            if (typeof(T) == typeof(mgo_ul))
            {
                var ulitems = items.ToList() as List<mgo_ul>;
                CheckUl(ulitems, result);
            }
            if (typeof(T) == typeof(mgo_kli))
            {
                var kliitems = items.ToList() as List<mgo_kli>;
                CheckKli(kliitems, result);
            }
            if (typeof(T) == typeof(mgo_ohrobj))
            {
                var objitems = items.ToList() as List<mgo_ohrobj>;
                CheckOhrobj(objitems, result);
            }
            if (typeof(T) == typeof(mgo_uch))
            {
                var uchitems = items.ToList() as List<mgo_uch>;
                CheckUch(uchitems, result);
            }
            if (typeof(T) == typeof(mgo_kxo))
            {
                var kxoitems = items.ToList() as List<mgo_kxo>;
                CheckKxo(kxoitems, result);
            }

            return result.ToString();
        }

        /// <summary>
        /// For each mgo_ul, tests its own addresses and documents, then its employees, _objRepos
        /// records, founders and mgo_kxo rows, and runs the matching child check on each group, so
        /// flags found deeper are reported and saved as well.
        /// </summary>
        private void CheckUl(List<mgo_ul> items, StringBuilder result)
        {
            foreach (var item in items)
            {
                // The builder is shared across all items and nested calls, so growth past this
                // mark is what shows that this organization produced a message, including one from
                // a child check.
                var lengthBefore = result.Length;
                // A related row counts as flagged when its ProgType is 1 and it is not at status 8
                // (addresses and the child lists) or doc_status 33 (documents); the child checks
                // repeat these tests.
                var addr = _addrRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidUl && s.pr_status != 8 && s.ProgType == 1);
                if (addr != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные Адреса.");
                }
                var doc = _docRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidUl && s.doc_status != 33 && s.ProgType == 1);
                if (doc != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные Документы.");
                }
                // Employees with pr_status 8 are left out both from the direct ProgType test and
                // from the list handed to CheckKli.
                var kliitems = _kliRepos.Entities.Where(s => s.UidUl == item.UidUl && s.pr_status != 8).ToList();
                var klidoc = kliitems.FirstOrDefault(s => s.ProgType == 1);
                if (klidoc != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные Сотрудники.");
                }
                // CheckKli resets its once-only flags on each call, so its messages can appear
                // once for each organization in items.
                if (kliitems.Any())
                {
                    CheckKli(kliitems, result);
                }
                var objitems = _objRepos.Entities.Where(s => s.UidUl == item.UidUl && s.pr_status != 8).ToList();
                var objdoc = objitems.FirstOrDefault(s => s.ProgType == 1);
                if (objdoc != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные Охр. объекты.");
                }
                if (objitems.Any())
                {
                    CheckOhrobj(objitems, result);
                }
                var uchitems = _uchRepos.Entities.Where(s => s.UidUl == item.UidUl && s.pr_status != 8).ToList();
                var uchdoc = uchitems.FirstOrDefault(s => s.ProgType == 1);
                if (uchdoc != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные Учредители.");
                }
                if (uchitems.Any())
                {
                    CheckUch(uchitems, result);
                }
                var kxoitems = _kxoRepos.Entities.Where(s => s.UidUl == item.UidUl && s.pr_status != 8).ToList();
                var kxodoc = kxoitems.FirstOrDefault(s => s.ProgType == 1);
                if (kxodoc != null)
                {
                    result.AppendLine("ЮЛ: есть непроверенные КХО.");
                }
                if (kxoitems.Any())
                {
                    CheckKxo(kxoitems, result);
                }

                // Example: an organization whose only flag is a weapon under one of its mgo_kxo
                // rows still gets ProgType 1, because CheckKxo's message lengthened the builder.
                // The mark is saved even if the caller ignores the returned text.
                if (result.Length > lengthBefore)
                {
                    item.ProgType = 1;
                    _orgRepos.AddOrUpdateEntity(item);
                }
            }
        }

        /// <summary>
        /// Reports each kind of flagged row at most once per call through the reportShown flags,
        /// while still marking and saving every employee that has one.
        /// </summary>
        private void CheckKli(List<mgo_kli> items, StringBuilder result)
        {
            var reportShown1 = false;
            var reportShown2 = false;
            foreach (var item in items)
            {
                var addr = _addrRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidKli && s.pr_status != 8 && s.ProgType == 1);
                if (addr != null)
                {
                    if (!reportShown1)
                    {
                        result.AppendLine("Сотрудники: есть непроверенные Адреса.");
                        reportShown1 = true;
                    }
                }
                var doc = _docRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidKli && s.doc_status != 33 && s.ProgType == 1);
                if (doc != null)
                {
                    if (!reportShown2)
                    {
                        result.AppendLine("Сотрудники: есть непроверенные Документы.");
                        reportShown2 = true;
                    }
                }
                // An employee is saved with ProgType 1 when its address or its document is
                // flagged; employees without flags are not written.
                if (addr != null || doc != null)
                {
                    item.ProgType = 1;
                    _kliRepos.AddOrUpdateEntity(item);
                }
            }
        }

        /// <summary>
        /// Only documents are examined for mgo_ohrobj here; its addresses are not checked.
        /// </summary>
        private void CheckOhrobj(List<mgo_ohrobj> items, StringBuilder result)
        {
            var reportShown = false;
            foreach (var item in items)
            {
                var doc = _docRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidOhrobj && s.doc_status != 33 && s.ProgType == 1);
                if (doc != null)
                {
                    if (!reportShown)
                    {
                        result.AppendLine("Охр. объекты: есть непроверенные Документы.");
                        reportShown = true;
                    }
                }
                if (doc != null)
                {
                    item.ProgType = 1;
                    _objRepos.AddOrUpdateEntity(item);
                }
            }
        }

        /// <summary>
        /// Only addresses are examined for mgo_uch; its documents are not checked.
        /// </summary>
        private void CheckUch(List<mgo_uch> items, StringBuilder result)
        {
            var reportShown = false;
            foreach (var item in items)
            {
                var addr = _addrRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidUch && s.pr_status != 8 && s.ProgType == 1);
                if (addr != null)
                {
                    if (!reportShown)
                    {
                        result.AppendLine("Учредители: есть непроверенные Адреса.");
                        reportShown = true;
                    }
                }
                if (addr != null)
                {
                    item.ProgType = 1;
                    _uchRepos.AddOrUpdateEntity(item);
                }
            }
        }

        /// <summary>
        /// Adds a third test for weapons linked by UidKxo whose sostor is not 11 and whose ProgType
        /// is 1; any one of the three flags marks and saves the mgo_kxo row, and each message kind
        /// appears at most once per call.
        /// </summary>
        private void CheckKxo(List<mgo_kxo> items, StringBuilder result)
        {
            var reportShown1 = false;
            var reportShown2 = false;
            var reportShown3 = false;
            foreach (var item in items)
            {
                var addr = _addrRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidKxo && s.pr_status != 8 && s.ProgType == 1);
                if (addr != null)
                {
                    if (!reportShown1)
                    {
                        result.AppendLine("КХО: есть непроверенные Адреса.");
                        reportShown1 = true;
                    }
                }
                var doc = _docRepos.Entities.FirstOrDefault(s => s.ParentUid == item.UidKxo && s.doc_status != 33 && s.ProgType == 1);
                if (doc != null)
                {
                    if (!reportShown2)
                    {
                        result.AppendLine("КХО: есть непроверенные Документы.");
                        reportShown2 = true;
                    }
                }
                var or = _orRepos.Entities.FirstOrDefault(s => s.UidKxo == item.UidKxo && s.sostor != 11 && s.ProgType == 1);
                if (or != null)
                {
                    if (!reportShown3)
                    {
                        result.AppendLine("КХО: есть непроверенное Оружие.");
                        reportShown3 = true;
                    }
                }
                if (addr != null || doc != null || or != null)
                {
                    item.ProgType = 1;
                    _kxoRepos.AddOrUpdateEntity(item);
                }
            }
        }
        #endregion
    }
}
