	using System.Collections.Generic;
	using System.Linq;
	using System;
    using ValmeVan.Domain.Services;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Фасад для операций с объектами.
    /// </summary>
    public class SecuredObjectsFacade
	{
        #region Private members

        /// <summary>
        /// Репозиторий объектов (организаций.
        /// </summary>
        private ISecuredObjectsRepository _objRepos;

		/// <summary>
		/// Репозиторий прослоек объектов (организаций).
		/// </summary>
		private ISecuredObjectGunsRepository _orobjRepos;

        /// <summary>
        /// Репозиторий организаций.
        /// </summary>
        private IOrganizationsRepository _orgRepos;
        
        /// <summary>
        /// Сервис прослоек объектов (организаций).
        /// </summary>
        private ISecuredObjectsCopyService _securedObjectsCopyService;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SecuredObjectsFacade"/>.
        /// </summary>
        /// <param name="objRepos">Репозиторий объектов (организаций).</param>
        /// <param name="orobjRepos">Репозиторий прослоек объектов (организаций).</param>
        /// <param name="orgRepos">Репозиторий организаций</param>
        /// <param name="securedObjectsCopyService">Сервис копирования прослоек объектов (организаций).</param>
        public SecuredObjectsFacade(ISecuredObjectsRepository objRepos, ISecuredObjectGunsRepository orobjRepos, IOrganizationsRepository orgRepos, ISecuredObjectsCopyService securedObjectsCopyService)
		{
			_objRepos = objRepos;
			_orobjRepos = orobjRepos;
            _orgRepos = orgRepos;
            _securedObjectsCopyService = securedObjectsCopyService;
		}

        #endregion
        
        #region Public methods

        /// <summary>
        /// Cбрасывает флаг downloaded у объектов.
        /// </summary>
        /// <param name="objects">Перечень объектов.</param>
        public void ClearDownloadedFlag(List<mgo_ohrobj> objects)
        {
            foreach (var obj in objects)
            {
                var currentObj = this._objRepos.GetEntityByEntity(obj);

                if (currentObj != null)
                {
                    currentObj.downloaded = false;
                    _objRepos.AddOrUpdateEntity(currentObj);
                }
            }
        }

        /// <summary>
        /// Копирует объект в организацию.
        /// </summary>
        /// <param name="so">Объект-источник.</param>
        /// <param name="newUidUl">Uid новой организации.</param>
        public void CopySecuredObject(mgo_ohrobj so, Guid newUidUl)
        {
            var objectsToBellator = this._securedObjectsCopyService.UploadSecuredObjectsFromChopToBellatorGet(
                new List<mgo_ohrobj>
                {
                    so
                });
            var dataFromChopToBellator = objectsToBellator.First();
            if (dataFromChopToBellator.SecuredObject.pr_status != 2 && dataFromChopToBellator.SecuredObject.pr_status != 8)
            {
                dataFromChopToBellator.SecuredObject.pr_status = 1;
            }
            
            this._securedObjectsCopyService.DownloadSecuredObjectToOrganization(dataFromChopToBellator, newUidUl);
        }

        /// <summary>
        /// Пересчитывает флаг наличия прослоек для объектов с полем pr_status = 1 или 2
        /// </summary>
        /// <typeparam name="T">Тип элемента.</typeparam>
        /// <param name="items">Перечень элементов.</param>
        /// <param name="logAction">Функция для записи состояния.</param>
        public void RecalcWithGunFlag<T>(List<T> items, Action<string> logAction = null)
        {
            if (typeof(T) == typeof(mgo_ohrobj))
            {
                var objects = items as List<mgo_ohrobj>;
                this.RecalcWithGunFlagForObjects(objects);
            }

            if (typeof(T) == typeof(mgo_ul))
            {
                logAction = logAction ?? (s => { });
                double persent = 0;
                double multiplier = 0;
                logAction.Invoke(persent.ToString("F2") + "% ОХР. ОБ.");
                var uls = items as List<mgo_ul>;
                multiplier = 100d / items.Count();
                if(uls != null)
                foreach (var org in uls)
                {
                    List<mgo_ohrobj> objects =
                        this._objRepos.Entities.Where(k => k.UidUl == org.UidUl && (k.pr_status == 1 || k.pr_status == 2))
                            .ToList();
                    if (objects.Any())
                    {
                        this.RecalcWithGunFlagForObjects(objects);
                    }
                        persent += multiplier;
                    logAction.Invoke(persent.ToString("F2") + "% ОХР. ОБ.");
                }
                logAction.Invoke("100% ОХР. ОБ.");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Пересчитывает флаг наличия прослоек для объектов.
        /// </summary>
        /// <param name="objects">Перечень объектов.</param>
        private void RecalcWithGunFlagForObjects(List<mgo_ohrobj> objects)
        {
            var recalcWithGunService = InjectionKernelHelper.Get<IRecalcWithGunFlagForObjectsService>();
            recalcWithGunService.RecalcWithGunFlagForObjects(objects);
        }

        /// <summary>
        /// Возвращает новый номер для объекта
        /// </summary>
        /// <returns>Новый номер для объекта</returns>
        public int GetNewObjNumber()
        {
            int result = 1;
            object obj = DatabaseHelper.ExecuteScalarCommand("select max(ObjNumber) from mgo_ohrobj", null);
            if (obj != null)
            {
                int max = 0;
                if (int.TryParse(obj.ToString(), out max))
                {
                    if (max >= result)
                    {
                        result = max + 1;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Поиск номера объекта ObjNumber
        /// </summary>
        /// <param name="objNumber"> данные для поиска</param>
        /// <returns>Есть ли дубли</returns>
        public bool FindObjNumber(int? objNumber)
        {
            bool result = false;
            object obj = DatabaseHelper.ExecuteScalarCommand(string.Format("select count(ObjNumber) from mgo_ohrobj where ObjNumber = {0}", objNumber), null);
            if (obj != null)
            {
                int max = 0;
                if (int.TryParse(obj.ToString(), out max))
                {
                    if (max > 0)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Необходимо проставить OnCheck у объектов
        /// </summary>
        /// <param name="objs">Перечень охраняемых объектов</param>
        public void CheckDataFromChop(List<mgo_ohrobj> objs)
        {
            foreach (var obj in objs)
            {
                var currentObj = this._objRepos.GetEntityByEntity(obj);
                if (currentObj != null)
                {
                    currentObj.DateAdd = DateTime.Now;
                    currentObj.DateEdit = DateTime.Now;
                    currentObj.ProgType = 0;
                    currentObj.inspector = ProgramContext.CurrentUser.login;
                    _objRepos.AddOrUpdateEntity(currentObj);
                }
            }
        }

        #endregion
    }
}
