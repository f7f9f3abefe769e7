/*
 * Manages document records (mgo_doc) on top of an injected EF context and a set of repositories.
 * It maps document types to template kinds and links group documents to their child objects
 * through link tables. It also copies a document to matching person cards in other organizations,
 * turns protocol test results into per-person documents, and hands out sequential numbers through
 * raw SQL MAX queries. Several methods fetch EmployesFacade from InjectionKernelHelper after
 * writing, so it can recalculate the affected cards. HandleProtocols must point the clients
 * repository at the results repository's context before running its joined query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.EntityKeys;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;
using System.Data.Entity;
using System.Globalization;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Every collaborator comes in through the constructor. The methods read and write through
    /// these shared instances, so changes made by one method are visible to the next method called
    /// on the same facade.
    /// </summary>
    public class DocumentsFacade
    {
        #region Поля и конструкторы

        /// <summary>
        /// Used for direct LINQ queries, next to the repositories, in CopyDocToSovmestitel,
        /// CreatePrikazPriemUvolen and CheckDataFromChop.
        /// </summary>
        private BellatorContext _context;
        /// <summary>
        /// These four repositories write the link rows (mgo_dk, mgo_dh, mgo_dg, mgo_dd) that
        /// SaveGroupDataForDocument creates between a group document and its child objects.
        /// </summary>
        private IDkDocumentsRepository _dkRepos;
        private IDhDocumentsRepository _dhRepos;
        private IDgDocumentsRepository _dgRepos;
        private IDdDocumentsRepository _ddRepos;
        /// <summary>
        /// Main repository for mgo_doc rows. Every create, update and status change of a document
        /// in this class goes through it.
        /// </summary>
        private IDocumentsRepository _docRepos;
        private IClientsRepository _clientsRepos;
        private IResultsRepository _resultsRepos;
        private IEmployeesRepository _emplRepos;
        private IOrganizationsRepository _orgRepos;
        private ITipOrgRepository _tiporgRepos;
        private IUvdRepository _uvdRepository;
        /// <summary>
        /// Dictionary source: HandleProtocols reads the rdesc text of the entry whose nomsl is 7003
        /// and whose valsl equals the document type.
        /// </summary>
        private IMainDictionary _dicRepos;        

        /// <summary>
        /// Only stores the references; it performs no checks and no work.
        /// </summary>
        public DocumentsFacade(BellatorContext context,
            IDkDocumentsRepository dkRepos, IDhDocumentsRepository dhRepos, IDgDocumentsRepository dgRepos,
            IDdDocumentsRepository ddRepos, IDocumentsRepository docRepos,
            IClientsRepository clientsRepos, IResultsRepository resultsRepos, IEmployeesRepository emplRepos,
            IOrganizationsRepository orgRepos, ITipOrgRepository tiporgRepos, IUvdRepository uvdRepository,
            IMainDictionary dicRepos)
        {
            // The fields are assigned in arbitrary order; no assignment depends on another.
            _context = context;
            _tiporgRepos = tiporgRepos;
            _uvdRepository = uvdRepository;
            _orgRepos = orgRepos;
            _dkRepos = dkRepos;
            _dhRepos = dhRepos;
            _dgRepos = dgRepos;
            _ddRepos = ddRepos;
            _docRepos = docRepos;
            _clientsRepos = clientsRepos;
            _resultsRepos = resultsRepos;
            _emplRepos = emplRepos;
            _dicRepos = dicRepos;
        }

        #endregion

        #region Класс - вид шаблона документа

        /// <summary>
        /// Result of GetDocumentKindByType: NumTemplate groups many document types under one code,
        /// Template is the name built from that code, and DocStatusIni and PrTaskIni are the
        /// initial status and task values for the kind.
        /// </summary>
        public class DocumentKind
        {
            public short NumTemplate { get; set; }
            public short DocStatusIni { get; set; }
            public short PrTaskIni { get; set; }
            public string Template { get; set; }
        }

        #endregion

        #region Служебные методы

        #region Методы для обработки группы документов

        /// <summary>
        /// Определяет принадлежность документа определенному типу
        /// </summary>
        /// <param name="docType">тип документа</param>
        public static DocumentKind GetDocumentKindByType(short? docType)
        {
            // A fresh object is built on every call, so callers can change the returned instance
            // without affecting later calls.
            DocumentKind docKind = new DocumentKind();
            // Stays 0 when docType is null or not listed in the switch, which gives NumTemplate 0
            // and the template name "DocTemplate_0".
            short numb = 0;
            // Initial status and task default to 1; only the cases that assign them change them.
            short docStatusIni = 1;
            short prTaskIni = 1;
            // Switch on a nullable short: a null value matches no case and falls through with the
            // defaults.
            switch (docType)
            {
                //приказы о предоставлении(двойной)
                case 31:
                // Types 31, 57 and 61 share template code 31; for example, type 57 yields
                // NumTemplate 31 and Template "DocTemplate_31".
                case 57:
                case 61: numb = 31; break;
                //приказы о реализации РСЛО(одинарный)
                case 1:
                // Ten different types collapse to code 1 with the default status and task.
                case 5:
                case 6:
                case 7:
                case 38:
                case 66:
                case 67:
                case 211:
                case 212:
                case 301: numb = 1; break;
                //приказы об аннулировании(одинарный)
                case 4:
                // Types 4, 9 and 302 map to code 4.
                case 9:
                case 302: numb = 4; break;
                //приказ об изъятии оружия
                case 8: numb = 8; break;
                //приказы об освобождении от уголовной ответственности
                case 10:
                // Types 10, 20, 21, 26, 36 and 51 map to code 20, which is not the first type
                // listed in the group.
                case 20:
                case 21:
                case 26:
                case 36:
                case 51: numb = 20; break;
                // приказы ненадлежащие хранение оружия/патронов
                case 18:
                // These six types, and type 128 below, share code 18 and set the initial task to
                // 2.
                case 104:
                case 105:
                case 113:
                case 114:
                case 117: numb = 18; prTaskIni = 2; break;
                //Приказы об отстранении
                case 128: numb = 18; prTaskIni = 2; break;
                //результат проверки РСЛО(двойной)
                case 23: numb = 23; break;
                //сообщения о снятии с учета(двойной)
                case 27: numb = 27; break;
                //заключение об несоблюдении(двойной)
                case 28: numb = 28; docStatusIni = 34; break;
                //документ о продлении(одинарный)
                case 39: numb = 39; break;
                //приказы на общее хранение оружия/патронов(двойной)
                case 52:
                // Seven types collapse to code 214, which is neither the first nor the last value
                // of the group.
                case 53:
                case 65:
                case 214:
                case 300:
                case 303:
                case 304: numb = 214; break;
                //приказы о переоформлении
                case 106: numb = 106; prTaskIni = 2; break;
                //приказы о предоставлении(на прод 10 лет)
                case 101:
                // Types 101 and 103 map to code 101 with task 2.
                case 103:
                    numb = 101; prTaskIni = 2; break;
                //приказы о продлении на прод 5 лет
                case 102:
                // Types 102 and 116 map to code 116; for example, type 102 gives
                // "DocTemplate_116".
                case 116: numb = 116; prTaskIni = 2; break;
                //приказ о направление на походную палатку
                case 305: numb = 305; break;
                //приказ наложении взыскания уволить
                //приказ о прекращении действия разрешения в следствии несоблюдения порядка (уволить)
                //приказы о прекращении действия разрешения (уволить)
                case 306: numb = 306; prTaskIni = 2; break;
                //приказы о ненадлжашее хранении с приложениями
                case 307: numb = 307; break;
                //предостережения
                case 19: numb = 19; prTaskIni = 2; break;
                //меры объемения РСЛО(одинарный)
                case 29: numb = 29; break;
                //о лишении(одинарный)
                case 30: numb = 30; break;
                //приказ об отзыве лицензии(одинарный)
                case 33: numb = 33; break;
                //постановление о запрете(двойной)
                case 129: numb = 129; prTaskIni = 2; break;
                //приказы о приеме и передаче(одинарный)
                case 22:
                // Types 22 and 142 share code 22.
                case 142: numb = 22; break;
                //приказы в резерв(одинарный)
                case 11: numb = 11; break;
                //решение о привлечении лица к АО(двойной)
                case 12: numb = 12; docStatusIni = 34; break;
                //приказ о приостановлении(двойной)
                case 14:
                // Types 14, 58 and 217 map to code 217.
                case 58:
                case 217: numb = 217; break;
                //Приказы о предоставлении охранного свидетельства
                case 15:
                // Types 15 and 17 map to code 17.
                case 17: numb = 17; break;
                //постановление о привлечении лица к АО(двойной)
                case 16: numb = 16; prTaskIni = 2; break;
                //приказы о снятии с учета(одинарный)
                case 24:
                // Types 24 and 35 map to code 35.
                case 35: numb = 35; break;
                //акты изъятия РСЛО(одинарный)
                case 40: numb = 40; break;
                //Сообщение о выявленных нарушениях
                case 47:
                // This is the one group that overrides both defaults: types 47 and 48 get code 48,
                // status 11 and task 2.
                case 48: numb = 48; docStatusIni = 11; prTaskIni = 2; break;
                //Акты приема-передачи
                case 55: numb = 55; break;
                //Уведомление терр КЛРР и ЦЛРР
                case 68:
                // Types 68 and 69 share code 68.
                case 69: numb = 68; break;
                //Справка из ГИАЦ
                case 70: numb = 70; docStatusIni = 11; break;
                //Протоколы АО
                case 205: numb = 205; break;
            }
            // The result is copied from the locals after the switch, so the cases only need to
            // change the values that differ from the defaults.
            docKind.DocStatusIni = docStatusIni;
            docKind.PrTaskIni = prTaskIni;
            docKind.NumTemplate = numb;
            // The template name is the fixed prefix plus the code in decimal, for example 214
            // gives "DocTemplate_214".
            docKind.Template = "DocTemplate_" + numb;
            return docKind;
        }

        /// <summary>
        /// Сохраняет перечень объектов, к которым относится групповой документ
        /// </summary>
        /// <param name="docId">Ключ документа</param>
        /// <param name="childItemType">Тип объектов</param>
        /// <param name="childItems">Список объектов</param>
        public void SaveGroupDataForDocument(Guid docId, Type childItemType, List<Object> childItems)
        {
            // A null type, a null list or an empty list does nothing. A type outside the four
            // handled ones is also ignored without an error.
            if (childItemType != null && childItems != null && childItems.Count > 0)
            {
                // The check is exact type equality, not assignability, so the list must be
                // declared with exactly one of the four entity types.
                if (childItemType == typeof(mgo_doc))
                {
                    // Each element is cast to the declared type; an element of another type throws
                    // InvalidCastException, and the rows already passed to the repository stay
                    // queued.
                    foreach (var item in childItems)
                    {
                        // An mgo_dd row links the group document (uidoc) to a listed document
                        // (list_uidoc). HandleRslaCancellation later walks these rows.
                        var dd = new mgo_dd();
                        dd.uidoc = docId;
                        dd.list_uidoc = ((mgo_doc)item).uidoc;
                        _ddRepos.AddOrUpdateEntity(dd);
                    }
                }
                else if (childItemType == typeof(mgo_kxo_or))
                {
                    foreach (var item in childItems)
                    {
                        // An mgo_dg row links the group document to a record through UidKxoor.
                        var dg = new mgo_dg();
                        dg.uidoc = docId;
                        dg.UidKxoor = ((mgo_kxo_or)item).UidKxoor;
                        _dgRepos.AddOrUpdateEntity(dg);
                    }
                }
                else if (childItemType == typeof(mgo_ohrobj))
                {
                    foreach (var item in childItems)
                    {
                        // An mgo_dh row links the group document to a secured object through
                        // UidOhrobj.
                        var dh = new mgo_dh();
                        dh.uidoc = docId;
                        dh.UidOhrobj = ((mgo_ohrobj)item).UidOhrobj;
                        _dhRepos.AddOrUpdateEntity(dh);
                    }
                }
                else if (childItemType == typeof(mgo_kli))
                {
                    foreach (var item in childItems)
                    {
                        // For cards the link row does more than point at the card: it also copies
                        // kodkat, vidpp and datepp from the card as they are at call time.
                        var kli = (mgo_kli)item;
                        var dk = new mgo_dk();
                        dk.uidoc = docId;
                        dk.UidKli = kli.UidKli;
                        dk.kodkat = kli.kodkat;
                        dk.vidpp = kli.vidpp;
                        dk.datepp = kli.datepp;
                        _dkRepos.AddOrUpdateEntity(dk);
                    }
                }
            }
        }

        /// <summary>
        /// Копирует документ в учетные карточки этого же лица в других организациях (совместителей)
        /// </summary>
        /// <param name="docs">Список документов</param>
        public string CopyDocToSovmestitel(List<mgo_doc> docs)
        {
            // Collects one message line per matching card; the caller gets this text back as a
            // report.
            StringBuilder sb = new StringBuilder();
            var updatedKlis = new List<mgo_kli>();
            // Only the first document in the list drives the copy; its ParentUid must be a person
            // card key.
            var firstDoc = docs.FirstOrDefault();
            // The source card and its organization are loaded once; their names and organization
            // type serve as the matching criteria for the loop below.
            var parentKli = _context.mgo_kli.FirstOrDefault(w => w.UidKli == firstDoc.ParentUid);
            var parentOrg = _context.mgo_ul.FirstOrDefault(w => w.UidUl == parentKli.UidUl);
            // A card counts as the same person when f, i and o match after trimming and
            // lower-casing and the birthday is equal. The source card itself is excluded, and only
            // cards with pr_status 1 or 2 are considered. ToList materializes the matches, so the
            // queries inside the loop run against a closed result set.
            foreach (var kli in _context.mgo_kli.Where(w => w.UidKli != parentKli.UidKli
                                                           && w.f.Trim().ToLower() == parentKli.f.Trim().ToLower()
                                                           && w.i.Trim().ToLower() == parentKli.i.Trim().ToLower()
                                                           && w.o.Trim().ToLower() == parentKli.o.Trim().ToLower()
                                                           && w.birthday == parentKli.birthday
                                                           && (w.pr_status == 1 || w.pr_status == 2)).ToList())
            {
                // The target organization is loaded per card so its type can be checked and its
                // short name used in the message.
                var org = _context.mgo_ul.FirstOrDefault(w => w.UidUl == kli.UidUl);
                // A copy counts as a duplicate when the target card already has a document with
                // the same type, number string and date; such a card gets an "already exists" line
                // instead.
                if (!_context.mgo_doc.Any(w => w.ParentUid == kli.UidKli && w.tipdoc == firstDoc.tipdoc &&
                                               w.nomdocstr == firstDoc.nomdocstr && w.datedoc == firstDoc.datedoc))
                {
                    // Documents are copied only between organizations of the same type, or from
                    // type 2 into type 107. For example, source 2 and target 107 is copied, while
                    // source 107 and target 2 is skipped. Skipped cards add no line to the report.
                    if (org.tiporg != parentOrg.tiporg && !(parentOrg.tiporg == 2 && org.tiporg == 107))
                        continue;

                    // The source is reloaded with AsNoTracking, so the entity is not tracked by
                    // the context; giving it a new key and parent turns it into a new record
                    // without changing the original.
                    mgo_doc newDoc = _context.mgo_doc.AsNoTracking().FirstOrDefault(w => w.uidoc == firstDoc.uidoc);
                    newDoc.uidoc = Guid.NewGuid();
                    newDoc.ParentUid = kli.UidKli;
                    newDoc.DateAdd = DateTime.Now;
                    // The copy gets current program, user and time stamps, plus a note naming the
                    // source organization, which replaces any note copied from the original.
                    newDoc.ProgType = (short)ProgramContext.ProgramType;
                    newDoc.inspector = ProgramContext.CurrentUser.login;
                    newDoc.prim = "Добавлен из " + parentOrg.namekrat;
                    _docRepos.AddOrUpdateEntity(newDoc);
                    updatedKlis.Add(kli);
                    sb.AppendLine("Документ добавлен в " + org.namekrat);
                }
                else
                {
                    sb.AppendLine("Такой документ уже есть в " + org.namekrat);
                }
            }
            // The recalculation runs once, over all cards that actually received a copy, and is
            // skipped when nothing was added.
            if (updatedKlis.Any())
            {
                var caM = InjectionKernelHelper.Get<EmployesFacade>();
                caM.RecalcPeriodicCheckTerm(updatedKlis);
                caM.RecalcWithGunFlag(updatedKlis);
            }
            // The builder is empty only when no matching card was found, or when every match was
            // skipped by the type filter.
            if (String.IsNullOrEmpty(sb.ToString()))
            {
                sb.AppendLine("Совместители не найдены.");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Создает документ по данным протокола
        /// </summary>
        /// <param name="prot">Протокол</param>
        /// <param name="uidUvd">Ключ подразделения</param>
        /// <param name="docType">Тип документа</param>
        public mgo_doc CreateProtocolDoc(Protocol prot, Guid uidUvd, short? docType)
        {
            // With a null protocol the method returns null and writes nothing.
            mgo_doc doc = null;
            if (prot != null)
            {
                doc = new mgo_doc();
                doc.DateAdd = DateTime.Now;
                doc.ProgType = (short)ProgramContext.ProgramType;
                doc.inspector = ProgramContext.CurrentUser.login;
                doc.datedoc = prot.ProtocolDate;
                doc.seria = prot.ProtocolSerial;
                doc.nomdocstr = prot.ProtocolNumber;
                // The document hangs off the unit key with ParentType 1, and its date, series and
                // number come from the protocol. DeleteProtocolDoc uses these same fields to find
                // the document again.
                doc.ParentUid = uidUvd;
                doc.ParentType = 1;
                doc.tipdoc = docType;
                doc.vidana = prot.ComisName;
                doc.osn_vidana = prot.NouName;
                doc.keyso = prot.NouCode;
                doc.vidana_code = prot.RegionCode;
                // New protocol documents start with status 12 and task 0. HandleProtocols later
                // sets status 14 once the results have been processed.
                doc.doc_status = 12;
                doc.pr_task = 0;
                _docRepos.AddOrUpdateEntity(doc);
            }
            return doc;
        }

        /// <summary>
        /// Помечает документ протокола как удаленный
        /// </summary>
        /// <param name="prot">Протокол</param>
        /// <param name="uidUvd">Ключ подразделения</param>
        /// <param name="docType">Тип документа</param>
        /// <param name="canDeleteChild">Проверка возможности удаления дочерних записей</param>
        public mgo_doc DeleteProtocolDoc(Protocol prot, Guid uidUvd, short? docType, Predicate<string> canDeleteChild)
        {
            // Returns null when the protocol is null or no document matches.
            mgo_doc doc = null;
            if (prot != null)
            {
                // The match uses date, number, unit, type, commission name and organization name.
                // The series is compared only when the protocol has one, so a protocol without a
                // series matches documents with any series. With several matches, FirstOrDefault
                // takes one of them.
                doc = _docRepos.Entities.FirstOrDefault(d => d.datedoc == prot.ProtocolDate
                                                            && (prot.ProtocolSerial == null || d.seria == prot.ProtocolSerial)
                                                            && d.nomdocstr == prot.ProtocolNumber
                                                            && d.ParentUid == uidUvd
                                                            && d.tipdoc == docType
                                                            && d.vidana == prot.ComisName
                                                            && d.osn_vidana == prot.NouName);
                if (doc != null)
                {
                    // The record is kept and saved with status 33; nothing is deleted here.
                    doc.doc_status = 33;
                    _docRepos.AddOrUpdateEntity(doc);
                }
            }
            return doc;
        }
        
        /// <summary>
        /// Обработка результатов тестов - создание документов на основе протоколов АО
        /// </summary>
        /// <param name="items">Список документов</param>
        /// <param name="logAction">Метод для заполнения лога и обновления прогресса выполнения операции</param>
        public string HandleProtocols<T>(List<T> items, Action<string> logAction)
        {
            // summ is the progress percentage that has accumulated so far; step is how much each
            // processed result record adds.
            double summ = 0.0d;
            double step = 0.0d;
            // Progress is reported as text with two decimals, formatted in the current culture,
            // starting at "0.00%".
            logAction(summ.ToString("F2") + "%");
            StringBuilder sb = new StringBuilder();
            // The generic list is cast through object; for any T other than mgo_doc the as-cast
            // yields null, and the method only reports that the operation is not supported.
            var documents = (object)items as List<mgo_doc>;
            if (documents != null)
            {
                foreach (mgo_doc mgoDoc in documents)
                {
                    // Only documents of types 31, 57 and 61 that have a non-blank number are
                    // processed; every other document adds a line to the report.
                    if ((mgoDoc.tipdoc == 31 || mgoDoc.tipdoc == 57 || mgoDoc.tipdoc == 61) && !String.IsNullOrWhiteSpace(mgoDoc.nomdocstr) )
                    {
                        // Result rows point back to the protocol document through protocol_id,
                        // which holds the document's own key.
                        var protocolId = mgoDoc.uidoc;
                        // With no dictionary entry mDesc is null, and string concatenation turns
                        // it into an empty prefix in the note text.
                        var mDesc = _dicRepos.Entities.FirstOrDefault(
                            s => s.nomsl == 7003 && s.valsl == mgoDoc.tipdoc)?.rdesc;

                        // Both repositories must use the same context so that the query over both
                        // entity sets is translated as one database query.
                        _clientsRepos.Context = _resultsRepos.Context;

                        // Results are collected here and flagged as processed after the loop; a
                        // record whose processing throws is never added.
                        List<mgo_results> resultsForUpdate = new List<mgo_results>();
                        // A separate count with the same join and projection fixes the progress
                        // step before the records are enumerated.
                        int count = (from r in _resultsRepos.Entities
                                     from c in _clientsRepos.Entities
                                     where c.UidClient == r.UidClient
                                           && r.protocol_id == protocolId
                            select
                                new
                                {
                                    r,
                                    c.f,
                                    c.i,
                                    c.o,
                                    c.birthday,
                                    c.svid_serial,
                                    c.protNumber,
                                    c.totalResult
                                }).Count();

                        // For example, 4 records give a step of 25 per record. With 0 records the
                        // double division gives infinity, but the loop body never runs, so the
                        // next report is the final "100%".
                        step = 100.0d / (double)count;

                        // The same join again, this time kept as a deferred query and enumerated
                        // by the foreach below.
                        var data = (from r in _resultsRepos.Entities
                                    from c in _clientsRepos.Entities
                                    where c.UidClient == r.UidClient && r.protocol_id == protocolId
                                    select
                                        new
                                        {
                                            r,
                                            c.f,
                                            c.i,
                                            c.o,
                                            c.birthday,
                                            c.svid_serial,
                                            c.protNumber,
                                            c.totalResult
                                        });
                        foreach (var firstItem in data)
                                    {
                            // Each result record is wrapped on its own, so a failure on one person
                            // is logged and reported without stopping the others.
                            try
                            {
                                // Получаем учетную карточку по персональным данным
                                var klis = _emplRepos.Entities.Where(e => ((e.f.Trim().ToLower() == firstItem.f.Trim().ToLower()
                                                                            && e.i.Trim().ToLower() == firstItem.i.Trim().ToLower()
                                                                            && e.o.Trim().ToLower() == firstItem.o.Trim().ToLower()
                                                                            && e.birthday == firstItem.birthday
                                                                          )
                                                                          ||
                                                                          (
                                                                            e.f.Trim().ToLower() == firstItem.f.Trim().ToLower()
                                                                            && e.i.Trim().ToLower() == firstItem.i.Trim().ToLower()
                                                                            && e.birthday == firstItem.birthday
                                                                          ))
                                                                          && (e.pr_status == 1 || e.pr_status == 2)
                                ).ToList();

                                // In effect a card matches when f, i and birthday match after
                                // trimming and lower-casing, and pr_status is 1 or 2; o is not
                                // required by the second branch. Several cards can match, and each
                                // one is processed.
                                if (klis.Count > 0)
                                {
                                    foreach (var employee in klis)
                                    {
                                        if (employee != null)
                                        {
                                            // Result code 1 means totalResult was true; false or
                                            // null both give 2.
                                            short result = firstItem.totalResult.GetValueOrDefault() ? (short)1 : (short)2;

                                            // Определяем категорию граждан
                                            short catNo = 51; // обычный гражданин
                                            // RankResult is lower-cased before parsing; a null
                                            // RankResult throws here, and the catch below logs it
                                            // for that record.
                                            var category = firstItem.r.RankResult.ToLower();

                                            // Обрабатываем сотрудников газпрома!!
                                            if (category.Contains("газпром"))
                                                category = category.Replace("газпром", "");

                                            // One fixed marker substring is removed first. A
                                            // category containing "r" goes to the switch: "r5"
                                            // gives 52, "r6" gives 53, and any other "r" value
                                            // such as "r7" keeps 51. A category without "r" but
                                            // with "k" is parsed as a number.
                                            if (category.Contains("r"))
                                            {
                                                switch (category)
                                                {
                                                    case "r4":
                                                        catNo = 51;
                                                        break;// обычный гражданин
                                                    case "r5":
                                                        catNo = 52;
                                                        break; // северянин
                                                    case "r6":
                                                        catNo = 53;
                                                        break; // гражданин в районах крайнего севера
                                                }
                                            }
                                            else if (category.Contains("k"))
                                            {
                                                // The number is whatever remains after removing
                                                // every "k", so "k12" gives 12. A non-numeric
                                                // remainder throws FormatException, which is caught
                                                // per record.
                                                catNo = Int16.Parse(category.Replace("k", ""));
                                            }

                                            // Определяем тип организации, которая прислала данные (к какой категории относится организация)
                                            var org = _orgRepos.Entities.FirstOrDefault(o => o.UidUl == employee.UidUl);
                                            // Holds the category codes allowed for the
                                            // organization type, taken from the tiporg table rows
                                            // with a matching type.
                                            List<short> kodkat;
                                            // A card without an organization gets an empty list,
                                            // so nothing is created for it.
                                            if (org != null)
                                            {
                                                kodkat = _tiporgRepos.Entities
                                                    .Where(t => (int?) t.tiporg == org.tiporg)
                                                    .Select(t => t.kodkategorii)
                                                    .ToList();
                                            }
                                            else
                                            {
                                                kodkat = new List<short>();
                                            }
                                            // A document is written only when the parsed category
                                            // is among the codes allowed for the card's
                                            // organization type.
                                            if (kodkat.Contains(catNo))
                                            {
                                            // Соискатель не может быть из Газпрома!
                                            if ((mgoDoc.tipdoc == 31 || mgoDoc.tipdoc == 61) 
                                                && org.tiporg != 2)
                                            {
                                                // Types 31 and 61, for organizations whose type is
                                                // not 2, produce a type 24 record on the card, dated
                                                // with the test date.
                                                var tipdoc = (short)24;
                                                var datedoc = firstItem.r.TestDate;
                                                var keyso = firstItem.r.NouCodeResult;
                                                var num = firstItem.r.TestNumber.ToString();
                                                // The number is the organization code from its
                                                // fourth character on, plus "/" and the test number;
                                                // for example code "ABC123" and test 7 give "123/7".
                                                // A code shorter than 3 characters throws and is
                                                // caught.
                                                var number = keyso.Substring(3) + "/" + num;
                                                // An existing type 24 record on the same card with
                                                // the same date is updated instead of adding a
                                                // second one.
                                                var key =
                                                    _docRepos.Entities.FirstOrDefault(
                                                        w =>
                                                            w.ParentUid == employee.UidKli && w.tipdoc == tipdoc &&
                                                            w.datedoc == datedoc);

                                                // The note reads as the dictionary description, then
                                                // series, number, the short date of the protocol and
                                                // its region code in parentheses.
                                                var prim = mDesc + ": " + mgoDoc.seria + " № " + mgoDoc.nomdocstr +
                                                           " от " + mgoDoc.datedoc.GetValueOrDefault().ToShortDateString() +
                                                           " (" + mgoDoc.vidana_code + ")";

                                                // Статус "Действующее"
                                                short pprStatus = 1; // результат - выдача (или дубликат) по результатам проверки

                                                // Если категория заявителя "без оружия" - устанавливаем статус "Изъятие РСЛо"
                                                if (!String.IsNullOrEmpty(InjectionKernelHelper.Get<EmployesFacade>()
                                                        .CheckForAddAktPp(employee.UidKli, (short?)catNo)))
                                                {
                                                    // A non-empty answer from CheckForAddAktPp switches
                                                    // the status from 1 to 21 and appends an explanation
                                                    // to the note.
                                                    pprStatus = 21;
                                                    prim += ". Акт с категорией 'без оружия'. Для перевода в статус 'Действующий' необходимо изъять РСЛа";
                                                }

                                                if (key != null)
                                                {
                                                    // On update pr_hand is cleared, DateAdd keeps its
                                                    // old value, and the number is overwritten with the
                                                    // newly built one.
                                                    key.pr_hand = null;
                                                    key.DateEdit = DateTime.Now;
                                                    key.ProgType = (short)ProgramContext.ProgramType;
                                                    key.inspector = ProgramContext.CurrentUser.login;
                                                    key.doc_status = pprStatus;
                                                    key.pr_task = 0;
                                                    key.vidpp = (short?)firstItem.r.VidPpResult;
                                                    key.kodkat = catNo;
                                                    key.result = result;
                                                    key.vidana = mgoDoc.vidana;
                                                    key.vidana_code = mgoDoc.vidana_code;
                                                    // osn_uidoc and the anul_* fields tie the record
                                                    // back to the protocol document it came from.
                                                    key.osn_uidoc = mgoDoc.uidoc;
                                                    key.keyso = keyso;
                                                    key.anul_seria = mgoDoc.seria;
                                                    key.anul_nomdocstr = mgoDoc.nomdocstr;
                                                    key.anul_datedoc = mgoDoc.datedoc;
                                                    key.prim = prim;
                                                    key.nomdocstr = number;
                                                    _docRepos.AddOrUpdateEntity(key);
                                                }
                                                else
                                                {
                                                    // ParentType 4 marks the card as the owner; the new
                                                    // record holds the same values that the update
                                                    // branch would write.
                                                    mgo_doc doc = new mgo_doc
                                                                  {
                                                                      ParentUid = employee.UidKli,
                                                                      ParentType = 4,
                                                                      DateAdd = DateTime.Now,
                                                                      ProgType = (short)ProgramContext.ProgramType,
                                                                      inspector = ProgramContext.CurrentUser.login,
                                                                      doc_status = pprStatus,
                                                                      pr_task = 0,
                                                                      tipdoc = tipdoc,
                                                                      nomdocstr = number,
                                                                      datedoc = datedoc,
                                                                      vidpp = (short?)firstItem.r.VidPpResult,
                                                                      kodkat = catNo,
                                                                      result = result,
                                                                      vidana = mgoDoc.vidana,
                                                                      vidana_code = mgoDoc.vidana_code,
                                                                      osn_uidoc = mgoDoc.uidoc,
                                                                      keyso = keyso,
                                                                      anul_seria = mgoDoc.seria,
                                                                      anul_nomdocstr = mgoDoc.nomdocstr,
                                                                      anul_datedoc = mgoDoc.datedoc,
                                                                      prim = prim
                                                                  };
                                                    _docRepos.AddOrUpdateEntity(doc);
                                                }
                                                // The result is flagged only after the document
                                                // write has been queued.
                                                resultsForUpdate.Add(firstItem.r);

                                                // The card is recalculated right away, one card at a
                                                // time, rather than in one batch at the end.
                                                var caM = InjectionKernelHelper.Get<EmployesFacade>();
                                                var kliesForUpdate = new List<mgo_kli> { employee };
                                                caM.RecalcPeriodicCheckTerm(kliesForUpdate);
                                                caM.RecalcWithPriglFlag(kliesForUpdate);
                                                // Moves on to the next matching card; the type 57
                                                // branch below can only be reached by type 57
                                                // documents, or by types 31 and 61 when the
                                                // organization type is 2, where it does nothing.
                                                continue;
                                            }
                                            // Type 57 protocols maintain a type 55 record per
                                            // card, found by the protocol's series, number and
                                            // date stored in the osn_* fields.
                                            if (mgoDoc.tipdoc == 57)
                                            {
                                                // ищем ссылки на результаты из ГИАЦа
                                                var item = _docRepos.Entities.FirstOrDefault(w => w.ParentUid == employee.UidKli &&
                                                                                                     w.tipdoc == 55 &&
                                                                                                     w.osn_seria == mgoDoc.seria &&
                                                                                                     w.osn_nomdocstr == mgoDoc.nomdocstr &&
                                                                                                     w.osn_datedoc == mgoDoc.datedoc);
                                                // Update path: series and number come from the
                                                // client's certificate series and protocol number,
                                                // not from the protocol document. No recalculation
                                                // is done on this path.
                                                if (item != null)
                                                {
                                                    item.DateEdit = DateTime.Now;
                                                    item.inspector = ProgramContext.CurrentUser.login;
                                                    item.vidpp = (short?)firstItem.r.VidPpResult;
                                                    item.kodkat = catNo;
                                                    item.result = result;
                                                    item.osn_vidana = mgoDoc.vidana;
                                                    item.seria = firstItem.svid_serial;
                                                    item.datedoc = mgoDoc.datedoc;
                                                    item.nomdocstr = firstItem.protNumber;
                                                    item.ParentUid = employee.UidKli;
                                                    item.osn_seria = mgoDoc.seria;
                                                    item.osn_nomdocstr = mgoDoc.nomdocstr;
                                                    item.osn_datedoc = mgoDoc.datedoc;
                                                    item.tipdoc = 55;
                                                    _docRepos.AddOrUpdateEntity(item);
                                                    resultsForUpdate.Add(firstItem.r);
                                                }
                                                else
                                                {
                                                    //Впервые встретилась справка из ГИАЦа на данное лицо. 
                                                    if (!String.IsNullOrEmpty(firstItem.svid_serial) && !String.IsNullOrEmpty(firstItem.svid_serial))
                                                    {
                                                        // A new type 55 record is created only when the
                                                        // client has a certificate series; otherwise nothing
                                                        // is written and the result stays unflagged.
                                                        mgo_doc item1 = new mgo_doc
                                                        {
                                                            DateAdd = DateTime.Now,
                                                            ProgType = (short)ProgramContext.ProgramType,
                                                            inspector = ProgramContext.CurrentUser.login,
                                                            ParentUid = employee.UidKli,
                                                            ParentType = 4,
                                                            osn_seria = mgoDoc.seria,
                                                            osn_nomdocstr = mgoDoc.nomdocstr,
                                                            osn_datedoc = mgoDoc.datedoc,
                                                            tipdoc = 55,
                                                            vidpp = (short?)firstItem.r.VidPpResult,
                                                            kodkat = catNo,
                                                            result = result,
                                                            osn_vidana = mgoDoc.vidana,
                                                            datedoc = mgoDoc.datedoc,
                                                            nomdocstr = firstItem.protNumber,
                                                            seria = firstItem.svid_serial,
                                                            osn_uidoc = mgoDoc.uidoc,
                                                            doc_status = 1,
                                                            pr_task = 0
                                                        };

                                                        // The card is recalculated only after a new type 55
                                                        // record is created, not after an update.
                                                        _docRepos.AddOrUpdateEntity(item1);
                                                        resultsForUpdate.Add(firstItem.r);
                                                        EmployesFacade empCalc = InjectionKernelHelper.Get<EmployesFacade>();
                                                        var kliesForUpdate = new List<mgo_kli> { employee };
                                                        empCalc.RecalcPeriodicCheckTerm(kliesForUpdate);
                                                        empCalc.RecalcWithPriglFlag(kliesForUpdate);
                                                    }
                                                }
                                            }
                                            }
                                    }
                                }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The report line carries the person's name fields and the full
                                // exception text; the same text also goes to the log.
                                sb.AppendLine("Ошибка при обработке клиента " + firstItem.f + " " + firstItem.i + " " +
                                              firstItem.o + ": " +
                                              ex);
                                Logger.WriteLog(ex.ToString(), "");
                            }

                                    // Прогресс-бар
                                    summ += step;
                                    // Progress advances after every result record, whether or not
                                    // it created anything or failed.
                                    logAction(summ.ToString("F2") + "%");
                                }
                        // Only the results collected above are marked IsDocCreated, so records
                        // that were skipped or failed stay open for a later run.
                        foreach (var updatedResult in resultsForUpdate)
                        {
                            updatedResult.IsDocCreated = true;
                            _resultsRepos.AddOrUpdateEntity(updatedResult);
                        }
                        // The protocol document gets status 14 once its records are processed,
                        // even when some of them failed.
                        mgoDoc.doc_status = 14;
                        _docRepos.AddOrUpdateEntity(mgoDoc);
                        continue;
                    }
                    // Reached only when the type or number check above failed, because the success
                    // path ends with continue.
                    sb.AppendLine("Нет номера документа или неправильный тип документа.");
                }
                // The final report is sent once after all documents, even if rounding left summ
                // short of 100.
                logAction("100%");
            }
            else
            {
                sb.AppendLine("Операция не поддерживается данным типом.");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Получает новый номер для группового документа с учетом организации, к которой принадлежит документ
        /// </summary>
        /// <param name="tipdoc">Тип документа</param>
        /// <param name="uidUl">Ключ юр.лица</param>
        public string GetNewGroupDocumentNumber(short tipdoc, Guid uidUl)
        {
            // Numbering starts at 1 when no usable number exists for this type, year and
            // organization.
            int numb = 1;
            // The query gathers the numbers of documents of this type dated this year that belong
            // to the organization itself or to any uch, kli, kxo or ohrobj row linked to it. Only
            // numbers made of digits, optionally preceded by a minus, are kept. MAX compares the
            // strings as text, which follows numeric order for the zero-padded four-digit numbers
            // this method produces, for example "0010" over "0009".
            var val = DatabaseHelper.ExecuteScalarCommand(String.Format(@"
                    SELECT max(uni.nomdocstr) from
                    (
                    (
                     SELECT nomdocstr from mgo_doc as d
                     JOIN mgo_ul as u
                     ON d.ParentUid = u.UidUl
                     WHERE tipdoc={0} AND YEAR(datedoc)={1} AND u.UidUl='{2}'
                    )
                     UNION
                    (
                     SELECT nomdocstr from mgo_doc as d
                     JOIN mgo_uch as k
                     ON d.ParentUid = k.UidUch
                     WHERE tipdoc={0} AND YEAR(datedoc)={1} AND k.UidUl='{2}'
                    )
                     UNION
                    (
                     SELECT nomdocstr from mgo_doc as d
                     JOIN mgo_kli as k
                     ON d.ParentUid = k.UidKli
                     WHERE tipdoc={0} AND YEAR(datedoc)={1} AND k.UidUl='{2}'
                    )
                     UNION
                    (
                     SELECT nomdocstr from mgo_doc as d
                     JOIN mgo_kxo as k
                     ON d.ParentUid = k.UidKxo
                     WHERE tipdoc={0} AND YEAR(datedoc)={1} AND k.UidUl='{2}'
                    )
                     UNION
                    (
                     SELECT nomdocstr from mgo_doc as d
                     JOIN mgo_ohrobj as k
                     ON d.ParentUid = k.UidOhrobj
                     WHERE tipdoc={0} AND YEAR(datedoc)={1} AND k.UidUl='{2}'
                    )

                    ) as uni
                    WHERE                 
                    uni.nomdocstr REGEXP '^-?[0-9]+$';
                ", tipdoc, DateTime.Now.Year, uidUl.ToString()));
            // With no rows MAX returns NULL, which arrives as null or a DBNull value; neither
            // parses, so numbering stays at 1 and "0001" is returned.
            if (val != null)
            {
                var num = 0;
                if (int.TryParse(val.ToString(), out num))
                {
                    // Only a positive maximum moves the sequence on; a stored "-5" or "0" still
                    // gives "0001".
                    if (num >= numb)
                    {
                        numb = num + 1;
                    }
                }
            }
            // Pads to at least four digits: 12 gives "0012", while 12345 stays "12345" without
            // being cut.
            return numb.ToString("0000", CultureInfo.CreateSpecificCulture("ru-RU"));
        }

        // Нумерация документов групповой обработки
        public string GetNewNumberForTipDoc(short tipdoc)
        {
            int numb = 1;
            // Same scheme as GetNewGroupDocumentNumber, but across all organizations: the highest
            // numeric number of this type in the current year, plus one.
            var val = DatabaseHelper.ExecuteScalarCommand(String.Format(@"select max(nomdocstr) from mgo_doc
                where tipdoc={0} 
				and YEAR(datedoc)={1}
                and nomdocstr REGEXP '^-?[0-9]+$'", tipdoc, DateTime.Now.Year));
            if (val != null)
            {
                var num = 0;
                if (int.TryParse(val.ToString(), out num))
                {
                    if (num >= numb)
                    {
                        numb = num + 1;
                    }
                }
            }
            return numb.ToString("0000", CultureInfo.CreateSpecificCulture("ru-RU"));
        }

        public string GetNewNumberLchod()
        {
            int numb = 1;
            // Types 8 and 39 share one sequence, counted from a fixed start date. Each number is
            // trimmed and left-padded to five characters before MAX, so that comparing them as
            // text matches numeric order for up to five digits.
            var val = DatabaseHelper.ExecuteScalarCommand(@"select max(lpad(trim(nomdocstr),5,'0')) from mgo_doc
                where                 
                nomdocstr REGEXP '^-?[0-9]+$'
                and (tipdoc = 8 or tipdoc = 39)
                and datedoc >= '2013-07-01'");
            if (val != null)
            {
                var num = 0;
                if (int.TryParse(val.ToString(), out num))
                {
                    if (num >= numb)
                    {
                        numb = num + 1;
                    }
                }
            }
            // Returns a five-digit zero-padded string, for example 42 becomes "00042".
            return numb.ToString("00000", CultureInfo.CreateSpecificCulture("ru-RU"));
        }

        /// <summary>
        /// Создает документ и перечень организаций, привязанных к каждой матчасти, указанной в приказе дкоружия
        /// </summary>
        /// <param name="doc">Документ</param>
        /// <param name="guns">Перечень матчастей, относящихся к приказу дкоружия</param>
        public List<Guid> CreateDocumentForEachGun(mgo_doc doc, List<mgo_kxo_or> guns)
        {
            // One child document is created for each item in guns; an empty list creates nothing
            // and returns an empty list.
            var createdDocuments = new List<Guid>();
            foreach (var gun in guns)
            {
                var childDoc = new mgo_doc();
                childDoc.DateAdd = DateTime.Now;
                childDoc.ProgType = (short)ProgramContext.ProgramType;
                // Inspector, dates, status, task, parent and base fields are copied from the
                // source document, while the program type and DateAdd are taken fresh.
                childDoc.inspector = doc.inspector;
                childDoc.datedoc = doc.datedoc;
                childDoc.doc_status = doc.doc_status;
                childDoc.pr_task = doc.pr_task;
                childDoc.ParentUid = doc.ParentUid;
                childDoc.ParentType = doc.ParentType;
                childDoc.tipdoc = doc.tipdoc;
                childDoc.dateot = doc.dateot;
                childDoc.datedo = doc.datedo;
                childDoc.vidana = doc.vidana;
                childDoc.osn_nomdocstr = doc.osn_nomdocstr;
                childDoc.osn_datedoc = doc.osn_datedoc;
                // The organization key is taken from the source document and used to number each
                // child inside that organization's sequence.
                Guid ulKey = EntityKeyHelper.GetOrganizationLinkKey<mgo_doc>(doc);
                childDoc.nomdocstr = GetNewGroupDocumentNumber(childDoc.tipdoc.GetValueOrDefault(), ulKey);
                _docRepos.AddOrUpdateEntity(childDoc);
                createdDocuments.Add(childDoc.uidoc);
                // Each child gets a card link taken from DkDocumentsPrikaz of the source, so the
                // source must have that navigation loaded.
                var dk = new mgo_dk();
                dk.uidoc = childDoc.uidoc;
                dk.UidKli = doc.DkDocumentsPrikaz.UidKli;
                _dkRepos.AddOrUpdateEntity(dk);
                // The child is then linked to exactly one gun, through an mgo_dg row.
                SaveGroupDataForDocument(childDoc.uidoc, typeof(mgo_kxo_or), new List<Object>() { gun });
            }

            return createdDocuments;
        }

        /// <summary>
        /// Создает документ и перечень организаций, привязанных к каждому объекту охраны, указанному в приказе
        /// </summary>
        /// <param name="parentKey">Ключ объекта - родителя</param>
        /// <param name="tipDoc">Тип документа</param>
        /// <param name="objects">Список объектов охраны</param>
        public List<Guid> CreateDocumentForEachSecuredObject(Guid parentKey, short tipDoc, List<mgo_ohrobj> objects)
        {
            // One new document is created for each secured object, and each one is linked to that
            // object alone.
            var createdDocuments = new List<Guid>();
            foreach (var obj in objects)
            {
                var doc = new mgo_doc();
                doc.DateAdd = DateTime.Now;
                doc.ProgType = (short)ProgramContext.ProgramType;
                doc.inspector = ProgramContext.CurrentUser.login;
                // The document is dated now, with status 1, task 1 and ParentType 2 under
                // parentKey, and numbered in the organization's sequence for tipDoc.
                doc.datedoc = DateTime.Now;
                doc.doc_status = 1;
                doc.pr_task = 1;
                doc.tipdoc = tipDoc;
                doc.ParentUid = parentKey;
                doc.ParentType = 2;
                // The organization key is computed from the new document, so it comes from the
                // ParentUid and ParentType set just above.
                Guid ulKey = EntityKeyHelper.GetOrganizationLinkKey<mgo_doc>(doc);
                doc.nomdocstr = GetNewGroupDocumentNumber(tipDoc, ulKey);
                _docRepos.AddOrUpdateEntity(doc);
                createdDocuments.Add(doc.uidoc);
                SaveGroupDataForDocument(doc.uidoc, typeof(mgo_ohrobj), new List<Object>() { obj });
            }

            return createdDocuments;
        }

        #endregion

        /// <summary>
        /// Получает расчетную дату проверки ЛКО
        /// </summary>
        /// <param name="datedoc">Базовая дата (дата основания).</param>
        /// <param name="tipDoc">The tip doc.</param>
        /// <param name="prTask">The pr task.</param>
        /// <param name="dsRepos">Репозиторий сроков документов</param>
        public DateTime? CalcTermByDate(DateTime? datedoc, short tipDoc, short prTask,
            IDocSrokRepository dsRepos)
        {
            // Returns null when datedoc is null or no term row exists for this type and task.
            DateTime? result = null;
            if (datedoc != null)
            {
                // The term is found by document type and task; if several rows match,
                // FirstOrDefault takes one.
                var term = dsRepos.Entities.FirstOrDefault(d => d.tipdoc == tipDoc && d.pr_task == prTask);
                if (term != null)
                {
                    // Years are added first, then months, then days, and a missing part counts as
                    // 0. When the month step lands on a shorter month, the day is clamped, for
                    // example the 31st plus one month into a 30-day month gives the 30th, and the
                    // days are added after that.
                    var tmpDate = datedoc.Value;
                    tmpDate = tmpDate.AddYears((int)term.ryear.GetValueOrDefault());
                    tmpDate = tmpDate.AddMonths((int)term.rmonth.GetValueOrDefault());
                    result = tmpDate.AddDays((int)term.rday.GetValueOrDefault());
                }
            }
            return result;
        }

        /// <summary>
        /// Обработка аннулирований приказов
        /// </summary>
        /// <param name="documents">Список документов</param>
        /// <param name="status">Статус, который будет проставлен РСЛам/охранным свид</param>
        public void HandleRslaCancellation(List<mgo_doc> documents, short status)
        {
            // Only documents of type 4 are processed; all others in the list are passed over.
            foreach (var doc in documents)
            {
                if (doc.tipdoc == 4)
                {
                    var doc1 = doc;
                    // The mgo_dd rows of the cancelling document list the documents it cancels.
                    var ddsToProcess = _ddRepos.Entities.Where(i => i.uidoc == doc1.uidoc);
                    foreach (var dd in ddsToProcess)
                    {
                        var doc2 = dd;
                        // Each listed document that still exists gets the given status, with the
                        // cancelling document's date as dt_status.
                        var rsla = _docRepos.Entities.FirstOrDefault(e => e.uidoc == doc2.list_uidoc);
                        if (rsla != null)
                        {
                            rsla.doc_status = status;
                            rsla.dt_status = doc.datedoc;
                            _docRepos.AddOrUpdateEntity(rsla);
                            // The owning cards are recalculated once for each listed document, so
                            // a card that owns several of them is recalculated several times.
                            var empl = _emplRepos.Entities.Where(k => k.UidKli == rsla.ParentUid).ToList();
                            var caM = InjectionKernelHelper.Get<EmployesFacade>();
                            caM.RecalcPeriodicCheckTerm(empl);
                            caM.RecalcWithGunFlag(empl);
                        }
                    }
                    // The cancelling document is reloaded before its status is set to 14 with the
                    // current time and user, so a document that is no longer stored is left alone.
                    var docToProcess = _docRepos.GetEntityByEntity(doc);
                    if (docToProcess != null)
                    {
                        _docRepos.ChangeStatus(docToProcess, new StatusData
                                                             {
                                                                 Status = 14 // исполнено
                                                                 ,
                                                                 StatusDateDo = DateTime.Now,
                                                                 LoginStatus = ProgramContext.CurrentUser.login
                                                             });
                    }
                }
            }
        }

        /// <summary>
        /// Перемещение документов в архив
        /// </summary>
        /// <param name="klis"></param>
        public void ArchiveLKO(List<mgo_kli> klis)
        {
            // Each card is reloaded first, and only cards whose stored pr_status is 3 are handled.
            foreach (mgo_kli k in klis)
            {
                mgo_kli kli = _emplRepos.GetEntityByEntity(k);
                if (kli.pr_status == 3)
                {
                    // Open type 14 documents on the card are set to status 14. ToList loads them
                    // before any status changes, and documents already in status 14 are not
                    // touched again.
                    foreach (
                        var doc in
                            _docRepos.EntitiesWithTracking.Where(
                                d => d.ParentUid == kli.UidKli && d.tipdoc == 14 && d.doc_status != 14).ToList())
                    {
                        _docRepos.ChangeStatus(doc, new StatusData
                                                    {
                                                        Status = 14,
                                                        StatusDateDo = DateTime.Now,
                                                        LoginStatus = ProgramContext.CurrentUser.login
                                                    });
                    }
                }

            }
        }

        /// <summary>
        /// Создание распоряжений о приеме/увольнении
        /// </summary>
        /// <param name="klis"></param>
        public void CreatePrikazPriemUvolen(List<mgo_kli> klis)
        {
            // Cards are reloaded; status 3 gets a type 69 document and status 1 a type 68
            // document, while other statuses get nothing.
            foreach (mgo_kli k in klis)
            {
                mgo_kli kli = _emplRepos.GetEntityByEntity(k);
                if (kli.pr_status == 3)
                {
                    // A type 69 document with the card's datedo date and datedo_doc number counts
                    // as already present; it is read without tracking, only for this check.
                    var doc = _context.mgo_doc.AsNoTracking().Where(s => s.ParentUid == kli.UidKli && s.tipdoc == 69 && s.datedoc == kli.datedo && s.nomdocstr == kli.datedo_doc).FirstOrDefault();
                    if (doc == null)
                    {
                        // The status 3 branch takes the card's values as they are, whereas the
                        // status 1 branch below requires both a date and a number.
                        var doc2 = new mgo_doc
                        {
                            ParentUid = kli.UidKli,
                            ParentType = 4,
                            DateAdd = DateTime.Now,
                            ProgType = (short)ProgramContext.ProgramType,
                            inspector = ProgramContext.CurrentUser.login,
                            datedoc = kli.datedo,
                            nomdocstr = kli.datedo_doc,
                            tipdoc = 69,
                            doc_status = 1,
                            pr_task = 0,
                            pr_hand = "1"
                        };

                        _docRepos.AddOrUpdateEntity(doc2);
                    }
                }
                else if (kli.pr_status == 1)
                {
                    // A type 68 document matching the card's dateot and dateot_doc counts as
                    // already present.
                    var doc = _context.mgo_doc.AsNoTracking().Where(s => s.ParentUid == kli.UidKli && s.tipdoc == 68 && s.datedoc == kli.dateot && s.nomdocstr == kli.dateot_doc).FirstOrDefault();
                    if (doc == null)
                    {
                        // No document is created unless the card has both a start date and a
                        // non-blank number.
                        if (kli.dateot != null && !String.IsNullOrWhiteSpace(kli.dateot_doc))
                        {
                            var doc2 = new mgo_doc
                            {
                                ParentUid = kli.UidKli,
                                ParentType = 4,
                                DateAdd = DateTime.Now,
                                ProgType = (short)ProgramContext.ProgramType,
                                inspector = ProgramContext.CurrentUser.login,
                                datedoc = kli.dateot,
                                nomdocstr = kli.dateot_doc,
                                tipdoc = 68,
                                doc_status = 1,
                                pr_task = 0,
                                pr_hand = "1"
                            };

                            _docRepos.AddOrUpdateEntity(doc2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Метод в котором проверяются и корректируются справки из ГИАЦ для протоколов старого образца
        /// в связи с тем что в старом образце было указано количество сданных тестов, а не общий результат
        /// </summary>
        /// <param name="documents">Лист документов</param>
        public void CheckDataFromChop(List<mgo_doc> documents)
        {
            // Each document is reloaded, and any document that still exists is saved at the end,
            // whichever branch ran.
            foreach (var doc in documents)
            {
                var mdoc = _docRepos.GetEntityByEntity(doc);
                if (mdoc != null)
                {
                    // Only type 24 or 35 documents with pr_hand "1" are re-checked. Other
                    // documents fall to the else branch, which only refreshes their stamps.
                    if ((mdoc.tipdoc == 24 || mdoc.tipdoc == 35) && mdoc.pr_hand == "1")
                    {
                        // Documents issued for another region keep all their data, but they are
                        // still saved unchanged below.
                        if (mdoc.vidana_code == ProgramContext.CurrentUvd.region)
                        {
                            // The client lookup compares the card's f, i, o and birthday exactly,
                            // with no trimming or case folding, unlike the matching in
                            // HandleProtocols.
                            var employee = _context.mgo_kli.FirstOrDefault(w => w.UidKli == mdoc.ParentUid);

                            // The pair is the first client with those details who has a result
                            // dated on the document's date.
                            var client = (from cli in _context.mgo_clients.Where(c => c.f == employee.f && c.i == employee.i && c.o == employee.o && c.birthday == employee.birthday)
                                          join result in _context.mgo_results.Where(w => w.TestDate == mdoc.datedoc) on cli.UidClient equals result.UidClient
                                          select new { cli, res = result }
                                          ).FirstOrDefault();
                            if (client != null)
                            {
                                //Определим из какой организации пришла справка и к какой категории вместо этого можно отнести соискателя
                                var category = client.res.RankResult.ToLower();
                                // The category is parsed in the same way as in HandleProtocols:
                                // r4, r5 and r6 give 51 to 53, and a "k" value gives its number.
                                short catNo = 51; // обычный гражданин

                                // Обрабатываем сотрудников газпрома!!
                                if (category.Contains("газпром"))
                                    category = category.Replace("газпром", "");

                                if (category.Contains("r"))
                                {
                                    switch (category)
                                    {
                                        case "r4":
                                            catNo = 51;
                                            break;// обычный гражданин
                                        case "r5":
                                            catNo = 52;
                                            break; // северянин
                                        case "r6":
                                            catNo = 53;
                                            break; // гражданин в районах крайнего севера
                                    }
                                }
                                else if (category.Contains("k"))
                                {
                                    catNo = Int16.Parse(category.Replace("k", ""));
                                }

                                // Определяем тип организации, которая прислала данные (к какой категории относится организация)
                                var org = _context.mgo_ul.FirstOrDefault(o => o.UidUl == employee.UidUl);
                                List<short> kodkat;
                                if (org != null)
                                {
                                    kodkat = _context.mgo_tiporg.Where(t => (int?)t.tiporg == org.tiporg)
                                        .Select(t => t.kodkategorii)
                                        .ToList();
                                }
                                else
                                {
                                    kodkat = new List<short>();
                                }

                                // The document is corrected only when the category is allowed for
                                // the organization type and the protocol document still exists.
                                if (kodkat.Contains(catNo)) 
                                {
                                    //Справка из ГИАЦа
                                    var keyso = client.res.NouCodeResult;
                                    // The number is built as in HandleProtocols: the organization
                                    // code from its fourth character on, "/" and the test number.
                                    var num = client.res.TestNumber.ToString();
                                    var number = keyso.Substring(3) + "/" + num;
                                    // The protocol is the document whose key equals the result's
                                    // protocol_id; its type selects the dictionary description
                                    // used in the note.
                                    var prot = _context.mgo_doc.FirstOrDefault(w => w.uidoc == client.res.protocol_id);
                                    if (prot != null)
                                    {
                                        var mDesc = _context.mgo_slov.FirstOrDefault(
                                            s => s.nomsl == 7003 && s.valsl == prot.tipdoc)?.rdesc;

                                        var prim = mDesc + ": " + prot.seria + " № " + prot.nomdocstr + " от " +
                                                   prot.datedoc.GetValueOrDefault().ToShortDateString() + " (" +
                                                   prot.vidana_code + ")";
                                        // The result is taken from the client's totalResult: true
                                        // gives 1, false or null gives 2.
                                        short result = (short)(client.cli.totalResult.GetValueOrDefault() ? 1 : 2);

                                        // Статус "Действующее"
                                        short pprStatus = 1; // результат - выдача (или дубликат) по результатам проверки

                                        // Если категория заявителя "без оружия" - устанавливаем статус "Изъятие РСЛо"
                                        if (!String.IsNullOrEmpty(
                                            InjectionKernelHelper.Get<EmployesFacade>()
                                                .CheckForAddAktPp(employee.UidKli, (short?)catNo)))
                                        {
                                            // Status 21 and the extra note are applied under the
                                            // same CheckForAddAktPp rule as in HandleProtocols.
                                            pprStatus = 21;
                                            prim +=
                                                ". Акт с категорией 'без оружия'. Для перевода в статус 'Действующий' необходимо изъять РСЛа";
                                        }

                                        //Корректируем данные в справке
                                        mdoc.pr_hand = null;
                                        // Unlike the update in HandleProtocols, DateAdd is also
                                        // reset here. Clearing pr_hand above keeps later runs from
                                        // processing this document again.
                                        mdoc.DateAdd = DateTime.Now;
                                        mdoc.DateEdit = DateTime.Now;
                                        mdoc.ProgType = (short)ProgramContext.ProgramType;
                                        mdoc.inspector = ProgramContext.CurrentUser.login;
                                        mdoc.doc_status = pprStatus;
                                        mdoc.pr_task = 0;
                                        mdoc.vidpp = (short?)client.res.VidPpResult;
                                        mdoc.kodkat = catNo;
                                        mdoc.result = result;
                                        mdoc.vidana = prot.vidana;
                                        mdoc.vidana_code = prot.vidana_code;
                                        mdoc.osn_uidoc = prot.uidoc;
                                        mdoc.keyso = keyso;
                                        mdoc.anul_seria = prot.seria;
                                        mdoc.anul_nomdocstr = prot.nomdocstr;
                                        mdoc.anul_datedoc = prot.datedoc;
                                        mdoc.prim = prim;
                                        mdoc.nomdocstr = number;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Documents outside the re-check only get new time stamps, ProgType 0 and
                        // the current user; their data is left as it is.
                        mdoc.DateAdd = DateTime.Now;
                        mdoc.DateEdit = DateTime.Now;
                        mdoc.ProgType = 0;
                        mdoc.inspector = ProgramContext.CurrentUser.login;
                    }
                    // Saved whether or not anything changed, so matched documents in other
                    // regions, or without a client, are written back as loaded.
                    _docRepos.AddOrUpdateEntity(mdoc);
                }
            } 
        }

        #endregion
    }
}
