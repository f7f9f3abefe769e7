/*
 * Builds transfer packages for clients and imports one such package into a chosen organization as
 * a fresh set of records. UploadClientsFromChopToBellatorGet reads, for each client, its
 * organization, employee row, non-deleted addresses and active documents.
 * DownloadClientToOrganization takes one package and detaches the employee, the addresses and
 * selected documents from the unit of work. It gives them new keys, points them at the new client
 * key and organization, stamps current-user audit fields, and queues them with AddOrUpdateEntity.
 * It then adds generated documents and runs two recalculation services for the target
 * organization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Properties;
using DocStatus = ValmeVan.Domain.Properties.DocStatus;
using PrStatus = ValmeVan.Domain.Properties.PrStatus;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Сервис копирования клиентов
    /// </summary>
    public class ClientCopyService : IClientCopyService
    {
        /// <summary>
        /// Shared by all methods; every read and every AddOrUpdateEntity/DetachEntity call goes
        /// through this one unit of work.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public ClientCopyService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            // Set once in the constructor, so every query this service runs sees lazy loading off;
            // related data is fetched instead by the explicit queries in
            // UploadClientsFromChopToBellatorGet.
            _unitOfWork.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// Заполнение выгружаемого клиента всеми необходимыми данными, которые могут потребоваться ЛРР после переноса этого клиента из ЧОП
        /// </summary>
        /// <param name="clients">Клиенты, необходимые для выгрузки в ЛРР</param>
        public List<DataFromChopToBellator> UploadClientsFromChopToBellatorGet(List<mgo_kli> clients)
        {
            // One package per input client, in input order; an empty list gives an empty result,
            // and a client listed twice yields two packages.
            List<DataFromChopToBellator> result = new List<DataFromChopToBellator>();

            foreach (mgo_kli client in clients)
            {
                DataFromChopToBellator uploadClient = new DataFromChopToBellator();
                // FirstOrDefault leaves Org or Employee null when no row matches; the employee is
                // re-read by UidKli rather than taken from the passed object.
                uploadClient.Org = _unitOfWork.OrgsRepos.Entities.FirstOrDefault(o => o.UidUl == client.UidUl);
                uploadClient.Employee = _unitOfWork.EmplRepos.Entities.FirstOrDefault(e => e.UidKli == client.UidKli);
                // Addresses with status Удален are dropped and the rest are sorted by dateot,
                // newest first.
                uploadClient.Addresses = _unitOfWork.AddrRepos.Entities.Where(a => a.ParentUid == client.UidKli && a.pr_status != (int)PrStatus.Удален.ToValue()).OrderByDescending(o => o.dateot).ToList();
                // Only documents with status Активен are kept, newest datedoc first;
                // DownloadClientToOrganization relies on this order when it picks one document per
                // type.
                uploadClient.Docs = _unitOfWork.DocsRepos.Entities.Where(d => d.ParentUid == client.UidKli && d.doc_status == (int)DocStatus.Активен.ToValue()).OrderByDescending(o => o.datedoc).ToList();
                result.Add(uploadClient);
            }

            return result;
        }

        /// <summary>
        /// Выгрузка клиента в юр. лицо из файла
        /// </summary>
        /// <param name="data">Клиент в виде структуры со всеми данными</param>
        /// <param name="newUidUl">Ключ юр. лица</param>
        /// <param name="priemDate">Дата приема</param>
        /// <param name="priemOrderNumber">Номер приказа</param>
        public bool DownloadClientToOrganization(DataFromChopToBellator data, Guid newUidUl, DateTime priemDate, string priemOrderNumber)
        {
            //inspector
            string inspector = ProgramContext.CurrentUser.login;
            //FioAddEdit
            string fioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            //старый ключ клиента из оригинала
            Guid oldKeyKli = data.Employee.UidKli;
            //старый ключ юр. лица из оригинала
            Guid oldOgrKey = data.Employee.UidUl;
            //новый ключ юр. лица
            Guid newOrgKey = newUidUl;
            //данные о старом юр. лице
            mgo_ul oldOrg = _unitOfWork.OrgsRepos.Entities.FirstOrDefault(o => o.UidUl == oldOgrKey);
            //данные о новом юр. лице
            mgo_ul newOrg = _unitOfWork.OrgsRepos.Entities.FirstOrDefault(o => o.UidUl == newOrgKey);
            //отсоединяем объект от проиндексированного контекста
            _unitOfWork.DetachEntity(data.Employee);
            //задаём новый ключ клиента (с ним пойдут все зависимые записи, иначе никак не передать связь)
            Guid newKeyKli = data.Employee.UidKli = Guid.NewGuid();
            //старый ключ юр. лица изменяем на новый
            data.Employee.UidUl = newOrgKey;
            // The copy is stamped as newly added by the current user, and earlier edit and status
            // stamps are cleared so it starts with no history.
            data.Employee.DateAdd = DateTime.Now;
            data.Employee.ProgType = (short)ProgramContext.ProgramType;
            data.Employee.inspector = inspector;
            data.Employee.FioAddEdit = fioAddEdit;
            data.Employee.DateEdit = null;
            data.Employee.DateStatus = null;
            data.Employee.LoginStatus = null;
            data.Employee.FioStatus = null;
            // The copied employee always starts in status Новый, whatever status the source had.
            data.Employee.pr_status = (short)(int)PrStatus.Новый.ToValue();
            // Queued under the new UidKli, so it is added as a new employee instead of overwriting
            // the source row.
            _unitOfWork.EmplRepos.AddOrUpdateEntity(data.Employee);

            //адреса
            if (data.Addresses != null)
            {
                // A null Addresses list is skipped; each address is detached before its key
                // changes and is then queued as a new row under newKeyKli.
                foreach (mgo_address address in data.Addresses)
                {
                    _unitOfWork.DetachEntity(address);
                    address.UidAddr = Guid.NewGuid();
                    address.ParentUid = newKeyKli;
                    address.DateAdd = DateTime.Now;
                    address.ProgType = (short)ProgramContext.ProgramType;
                    address.inspector = inspector;
                    address.FioAddEdit = fioAddEdit;
                    address.DateEdit = null;
                    address.DateStatus = null;
                    address.LoginStatus = null;
                    address.FioStatus = null;
                    _unitOfWork.AddrRepos.AddOrUpdateEntity(address);
                }
            }

            //заявление от клиента
            mgo_doc newStatement = new mgo_doc
            {
                uidoc = Guid.NewGuid(),
                ParentUid = newKeyKli,
                ParentType = (byte)ParentTypes.Клиент.ToValue(),
                DateAdd = DateTime.Now,
                ProgType = (short)ProgramContext.ProgramType,
                inspector = inspector,
                FioAddEdit = fioAddEdit,
                DateEdit = null,
                dt_status = null,
                LoginStatus = null,
                FioStatus = null,
                pr_hand = "1",
                tipdoc = (short)(int)DocTypes.ТД.Заявление_о_частной_охранной_деятельности.ToValue(),
                pr_task = (short)(int)IsTask.ЛРР.ToValue(),
                doc_status = (short)(int)DocStatus.Активен.ToValue(),
                vidana = oldOrg?.namekrat + " (ОГРН: " + oldOrg?.ogrn + ")",
                datedoc = DateTime.Today,
                nomdocstr = "-",
                prim = string.Format("Откуда. Сотрудник: {0}. ЮЛ: {1}", oldKeyKli, oldOgrKey)
            };
            // The generated statement records the source organization in vidana and both old keys
            // in prim. If oldOrg is null, the null parts concatenate as empty text, giving "
            // (ОГРН: )".
            _unitOfWork.DocsRepos.AddOrUpdateEntity(newStatement);

            //выписка из ЕГРЮЛ
            mgo_doc newEgrul = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Выписка_из_ЕГРЮЛ.ToValue());
            // When Docs came from UploadClientsFromChopToBellatorGet, FirstOrDefault picks the
            // most recent active document of each type. At most one document per type is copied,
            // and a missing type is simply skipped.
            if (newEgrul != null)
            {
                AddNewDoc(newEgrul, newKeyKli);
            }

            //свидетельство о наличии подготовленных кадров
            mgo_doc newSpk = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Свидетельство_о_наличии_подготовленных_кадров.ToValue());
            if (newSpk != null)
            {
                AddNewDoc(newSpk, newKeyKli);
            }

            //лицензия на ЧО
            mgo_doc newLicChO = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Лицензия.ToValue() && (int?)w.MedForma == (int)DocLicenseKind.ЧО.ToValue());
            // Licenses share one tipdoc and are told apart by MedForma, so up to three licenses
            // (ЧО, ЧД, ЧС) can be copied.
            if (newLicChO != null)
            {
                AddNewDoc(newLicChO, newKeyKli);
            }

            //лицензия на ЧД
            mgo_doc newLicChD = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Лицензия.ToValue() && (int?)w.MedForma == (int)DocLicenseKind.ЧД.ToValue());
            if (newLicChD != null)
            {
                AddNewDoc(newLicChD, newKeyKli);
            }

            //лицензия на ЧС
            mgo_doc newLicChS = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Лицензия.ToValue() && (int?)w.MedForma == (int)DocLicenseKind.ЧС.ToValue());
            if (newLicChS != null)
            {
                AddNewDoc(newLicChS, newKeyKli);
            }

            // newOrg is the organization looked up by newUidUl. Identity, case-list and staffing
            // documents are copied only when its tiporg is ЧОО or Чохр.
            if ((int?)newOrg.tiporg == (int)OrgKind.ЧОО.ToValue() || (int?)newOrg.tiporg == (int)OrgKind.Чохр.ToValue())
            {
                //удостоверение
                mgo_doc newPriem = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Удостоверение);

                if (newPriem != null)
                {
                    AddNewDoc(newPriem, newKeyKli);
                }

                //номенклатура дел
                mgo_doc newNom = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Номенклатура_дел);

                if (newNom != null)
                {
                    AddNewDoc(newNom, newKeyKli);
                }

                //штатное расписание
                mgo_doc newStat = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Штатное_расписание);

                if (newStat != null)
                {
                    AddNewDoc(newStat, newKeyKli);
                }

                // Only ЧОО additionally gets an employment document and a generated admission
                // document.
                if ((int?)newOrg.tiporg == (int)OrgKind.ЧОО.ToValue())
                {
                    //трудовой договор или трудовая книжка
                    mgo_doc newWork = data.Docs.FirstOrDefault(w => (int?)w.tipdoc == (int)DocTypes.ТД.Трудовой_договор || (int?)w.tipdoc == (int)DocTypes.ТД.Трудовая_книжка);

                    // One document is copied here, whichever of the employment contract or work
                    // book comes first in Docs.
                    if (newWork != null)
                    {
                        AddNewDoc(newWork, newKeyKli);
                    }

                    //документ о приёме
                    mgo_doc newDoc = new mgo_doc();
                    // The admission document takes its date and number from the priemDate and
                    // priemOrderNumber arguments rather than from any source document.
                    newDoc.uidoc = Guid.NewGuid();
                    newDoc.ParentUid = newKeyKli;
                    newDoc.ParentType = (byte)ParentTypes.Клиент.ToValue();
                    newDoc.DateAdd = DateTime.Now;
                    newDoc.ProgType = (short)ProgramContext.ProgramType;
                    newDoc.inspector = inspector;
                    newDoc.FioAddEdit = fioAddEdit;
                    newDoc.DateEdit = null;
                    newDoc.dt_status = null;
                    newDoc.LoginStatus = null;
                    newDoc.FioStatus = null;
                    newDoc.datedoc = priemDate;
                    newDoc.nomdocstr = priemOrderNumber;
                    newDoc.tipdoc = (short)(int)DocTypes.ТД.Документ_о_приеме.ToValue();
                    newDoc.doc_status = (short)(int)DocStatus.Активен.ToValue();
                    _unitOfWork.DocsRepos.AddOrUpdateEntity(newDoc);
                }
            }

            //инициализируем список клиентов, у которых изменили характер работы для проверки того, что нужно пересчитать факт оружия
            List<mgo_kli> employeesWithChangedWorkCharacterAndConclusion = new List<mgo_kli>
                {
                    data.Employee
                };

            //пересчёт факта наличия оружия для клиентов юр. лица, характер работы которых не совпадает с характером работы юр. лица
            IRecalcWithGunFlagForClientsService recalcWithGunFlagForClientsService = InjectionKernelHelper.Get<IRecalcWithGunFlagForClientsService>();
            // The list holds only the copied employee, so the gun flag is recalculated just for
            // that client against newOrg.
            recalcWithGunFlagForClientsService.RecalcWithGunFlagForClients(newOrg, employeesWithChangedWorkCharacterAndConclusion);

            //пересчёт факта наличия проблем в срочности периодических проверок для клиентов юр. лица, характер работы которых не совпадает с характером работы юр. лица
            IRecalcPeriodicCheckTermForClientsService recalcPeriodicCheckTermForClientsService = InjectionKernelHelper.Get<IRecalcPeriodicCheckTermForClientsService>();
            // The service is resolved from the container on each call and receives the same
            // one-employee list, with null as its third argument.
            recalcPeriodicCheckTermForClientsService.RecalcPeriodicCheckTermForClients(newOrg, employeesWithChangedWorkCharacterAndConclusion, null);

            // Returns true on every path that finishes.
            return true;
        }

        /// <summary>
        /// Выгрузка документа в юр. лицо
        /// </summary>
        /// <param name="doc">Документ</param>
        /// <param name="newKeyKli">Ключ сотрудника</param>
        public void AddNewDoc(mgo_doc doc, Guid newKeyKli)
        {
            // Detached first so that the key change and re-parenting below apply to a copy queued
            // as a new document, not to the tracked source entity.
            _unitOfWork.DetachEntity(doc);
            doc.uidoc = Guid.NewGuid();
            doc.ParentUid = newKeyKli;
            doc.DateAdd = DateTime.Now;
            doc.ProgType = (short)ProgramContext.ProgramType;
            // Reads the current user's login and name on each call, giving the same values
            // DownloadClientToOrganization cached for its own records.
            doc.inspector = ProgramContext.CurrentUser.login;
            doc.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            doc.DateEdit = null;
            doc.dt_status = null;
            doc.LoginStatus = null;

            //Задачи удостоверений
            if ((int?)doc.tipdoc == (int)DocTypes.ТД.Удостоверение.ToValue() && (int?)doc.pr_task != (int)IsTask.ЛРР.ToValue())
            {
                doc.pr_task = (short)(int)IsTask.ЛРР.ToValue();
            }

            // Queued under the new uidoc and newKeyKli, so the document is added for the new
            // client.
            _unitOfWork.DocsRepos.AddOrUpdateEntity(doc);
        }
    }
}
