using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services {
    /// <summary>
    /// Сервис копирования охраняемых объектов
    /// </summary>
    public class SecuredObjectsCopyService : ISecuredObjectsCopyService {
        private readonly IUnitOfWork _unitOfWork;

        public SecuredObjectsCopyService(IUnitOfWork unitOfWork) {
            _unitOfWork = unitOfWork;
            // Lazy loading is off for this unit of work, so entities read here carry only their
            // own columns and no related data is loaded on access.
            _unitOfWork.LazyLoadingEnabled = false;
        }
        

        /// <summary>
        /// Returns one item per input object, in input order. Org and SecuredObject are null when
        /// no stored row matches; Addresses is never null but may be empty.
        /// </summary>
        public List<DataFromChopToBellator> UploadSecuredObjectsFromChopToBellatorGet(List<mgo_ohrobj> securedObjects) {
            List<DataFromChopToBellator> dataFromChopToBellatorCollection = new List<DataFromChopToBellator>();

            foreach (mgo_ohrobj securedObj in securedObjects) {
                // Новый экземпляр данных
                DataFromChopToBellator dataFromChopToBellator = new DataFromChopToBellator();

                // Получим организацию, наблюдаемую данным пользователем
                dataFromChopToBellator.Org = _unitOfWork.OrgsRepos.Entities
                    .FirstOrDefault(o => o.UidUl == securedObj.UidUl);

                dataFromChopToBellator.SecuredObject = _unitOfWork.SecuredObjectsRepos.Entities
                    .FirstOrDefault(s => s.UidOhrobj == securedObj.UidOhrobj);

                // Заменим нулевой uid объекта на нулевой uid организации
                securedObj.UidKli = Guid.Empty;

                // Получим список адресов
                dataFromChopToBellator.Addresses = _unitOfWork.AddrRepos
                    .Entities
                    .Where(a => a.ParentUid == securedObj.UidOhrobj)
                    .ToList();

                dataFromChopToBellatorCollection.Add(dataFromChopToBellator);
            }

            return dataFromChopToBellatorCollection;
        }


        /// <summary>
        /// Добавить новый главный объект организации
        /// </summary>
        /// <param name="data">Новые данные</param>
        /// <param name="newUidUl">Идентификатор новой организации</param>
        public bool DownloadSecuredObjectToOrganization(DataFromChopToBellator data, Guid newUidUl) {
            // Read once so the object and all its addresses get the same author fields.
            string loginCurrentUser = ProgramContext.CurrentUser.login;
            string famIoCurrentUser = ProgramContext.CurrentUser.GetFamIO();
            // Открепим сущность от контекста данных
            _unitOfWork.DetachEntity(data.SecuredObject);

            data.SecuredObject.UidUl = newUidUl;     // уникальный идентификатор вышестоящей организации (mgo_ul)
            data.SecuredObject.UidKli = Guid.Empty;  // уникальный идентификатор вышестоящей организации 
            data.SecuredObject.DateAdd = DateTime.Now; // Дата добавления записи
            data.SecuredObject.ProgType = (short)ProgramContext.ProgramType; // Значения Типа программы
            data.SecuredObject.inspector = loginCurrentUser;  // Login пользователя, внесшего запись
            data.SecuredObject.FioAddEdit = famIoCurrentUser; // Фамилия и инициалы пользователя, внесшего запись
            // Today has a zero time part, while DateAdd keeps the current time.
            data.SecuredObject.dateot = DateTime.Today; //Дата поступления информации
            data.SecuredObject.DateEdit = null; // Дата корректировки записи
            data.SecuredObject.DateStatus = null; // Дата установки статуса карточки
            data.SecuredObject.LoginStatus = null; // Login пользователя, установившего статус записи
            data.SecuredObject.FioStatus = null; // Фамилия и инициалы пользователя, установившего статус записи

            // Заменим Uid объекта на новый
            Guid securedObjNewUid = data.SecuredObject.UidOhrobj = Guid.NewGuid();
            // The object was detached and given a fresh Uid, so it reaches the repository as a
            // copy rather than as the tracked source row.
            _unitOfWork.SecuredObjectsRepos.AddOrUpdateEntity(data.SecuredObject);

            // Если объект имеет адреса
            if (data.Addresses != null) {
                // Addresses are detached and re-keyed the same way, so the source addresses keep
                // their rows.
                foreach (mgo_address addr in data.Addresses) {
                    // Открепим сущность от контекста данных
                    _unitOfWork.DetachEntity(addr);
                    // Заменим Uid адреса новым
                    addr.UidAddr = Guid.NewGuid();
                    // Must point at the Uid assigned above, which is why the object is handled
                    // before its addresses.
                    addr.ParentUid = securedObjNewUid; // Новый id главного объекта
                    addr.DateAdd = DateTime.Now; // Дата добавления записи
                    addr.ProgType = (short)ProgramContext.ProgramType; // Тип программы
                    addr.inspector = loginCurrentUser;  // Login пользователя, внесшего запись
                    addr.FioAddEdit = famIoCurrentUser; // Фамилия и инициалы пользователя, внесшего запись
                    addr.dateot = DateTime.Today; //Дата поступления информации
                    addr.DateEdit = null; // Дата корректировки записи
                    addr.DateStatus = null; // Дата установки статуса карточки
                    addr.LoginStatus = null; // Login пользователя, установившего статус записи
                    addr.FioStatus = null; // Фамилия и инициалы пользователя, установившего статус записи
                    _unitOfWork.AddrRepos.AddOrUpdateEntity(addr);
                }
            }

            // Every path that does not throw returns true.
            return true;
        }
    }
}
