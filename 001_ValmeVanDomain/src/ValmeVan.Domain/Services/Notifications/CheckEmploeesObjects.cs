using System;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;


namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Проверка на колич. ОО и колич. охранников на ОО (должен быть 1 к 2)
    /// </summary>
    public class CheckEmploeesObjects : IMyTask
    {
        #region Сервис уведомлений
        /// <summary>
        /// The writer is the only output of this task. Every notification, both per-organization
        /// and summary, goes through it.
        /// </summary>
        private NotificationsDbWriterService _notificationWriter;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="notificationWriter"></param>
        public CheckEmploeesObjects(NotificationsDbWriterService notificationWriter) 
        {
            _notificationWriter= notificationWriter;
        }
        #endregion


        //Публичные методы
        #region ExecuteTask()
        /// <summary>
        /// Метод где производим саму работу
        /// </summary>
        public void ExecuteTask()
        {
            //необходимо будет воспользоваться репозиториями
            #region Репозитории
            var _orgRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var _emploeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();
            var _objRepository = InjectionKernelHelper.Get<ISecuredObjectsRepository>();
            #endregion

            //вначале получим код региона пользователя
            var _mgo_uvd = InjectionKernelHelper.Get <IUvdRepository>()
                .Entities.FirstOrDefault(u => u.pr_cur == "1");
            // If no record has pr_cur equal to "1", this is null, the summary notification gets a
            // null region, and _sub below becomes just " - ".
            Guid? _uidUvd = _mgo_uvd?.UidUvd;

            //теперь уже проводим анализ данных по региону!!! Выбрать все ЮЛ из базы
            var _org = _orgRepository.Entities
                .Where(o => o.tiporg == 107 && o.pr_status == 1)
                .ToList();

            // This is set once any organization is flagged, so the single summary after the loop
            // is written only if there was at least one per-organization notification.
            bool _isEvent = false;
            //бежим по ЮЛ
            foreach (var org in _org)
            {
                // A new builder is made for each organization, so each notification holds only the
                // header and that organization's line.
                var sb = new StringBuilder();
                sb.AppendLine("Нарушено соответствие: 1 объект - 2 охранника:");

                var _org1 = org;
                //получим общее количество сотрудников организации
                var _kol_sotr = _emploeesRepository.Entities.Count(k => k.UidUl == _org1.UidUl && k.pr_status == 1);
                //получить количество ОО кроме пультовых и мобильных групп
                var _kol_obj = _objRepository.Entities.Count(k => k.UidUl == _org1.UidUl && k.pr_status == 1 &&
                                                                          (k.pr_pultohr != true && !k.rejim.Contains("По заявке") && !k.rejim.Contains("Субподряд")) &&
                                                                          !k.na_cd_tip_oh.StartsWith("Z001.Z018")); //на сопровождении

                // Worked numbers: 7 employees and 4 objects give 7 < 8, so a notification is
                // written. 8 employees would not trigger it, and an organization with 0 objects
                // never triggers it. Objects whose pr_pultohr is null are counted the same as
                // false.
                if (_kol_sotr < (_kol_obj*2))
                {
                    var _sub = "";
                    // In a regional database, the current region's name_ao is appended so the
                    // message shows which region it came from.
                    if (DatabaseHelper.IsRegionalDb)
                        _sub = " - "+ _mgo_uvd?.name_ao;

                    sb.AppendLine($"Сотр.: {_kol_sotr} Объектов: {_kol_obj} - {_org1.namekrat}"+ _sub);
                  // The per-organization notification goes to the organization's inspector with
                  // its UidUl and UidUvd. The summary below uses an empty inspector, a null
                  // organization and the current region.
                  _notificationWriter.Write(GetType().ToString(), sb.ToString(), _org1.inspector, _org1.UidUl, _org1.UidUvd);
                  if(!_isEvent)
                      _isEvent = true;
                }

            }//foreach

            var _sendEventCheckEmplObj = "";
            if (_isEvent)
                _sendEventCheckEmplObj = "!!! Есть ЮЛ с нарушением соответствия: 1 объект - 2 охранника.";
            else
                _sendEventCheckEmplObj = "";

            // The message is empty unless an organization was flagged, so nothing is written when
            // all organizations pass.
            if (!string.IsNullOrWhiteSpace(_sendEventCheckEmplObj))
                _notificationWriter.Write(GetType().ToString(), _sendEventCheckEmplObj, "", null, _uidUvd);
        }
        #endregion
    }


    /// <summary>
    /// Проверка норм обеспечения служебным оружием (1 ед. на 2 охр.)
    /// </summary>
    public class CheckCountGuns : IMyTask
    {
        #region Сервис уведомлений
        private NotificationsDbWriterService _notificationWriter;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="notificationWriter"></param>
        public CheckCountGuns (NotificationsDbWriterService notificationWriter) 
        {
            _notificationWriter= notificationWriter;
        }
        #endregion


        //Публичные методы
        #region ExecuteTask()
        /// <summary>
        /// Метод где производим саму работу
        /// </summary>
        public void ExecuteTask()
        {    
            //необходимо будет воспользоваться репозиториями
            #region Репозитории
            var _orgRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var _emploeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();
            var _weaponRepository = InjectionKernelHelper.Get<IWeaponsRepository>();
            var _gunCodeRepository = InjectionKernelHelper.Get<IGunCodesRepository>();
            #endregion

            //вначале получим код региона пользователя
            var _mgo_uvd = InjectionKernelHelper.Get <IUvdRepository>()
                .Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? _uidUvd = _mgo_uvd?.UidUvd;
          
            //теперь уже проводим анализ данных по региону!!!
            //выбрать все подразделения организации - не выбрали - так как может быть лиценз. практика!!!
            var _org = _orgRepository.Entities
                .Where(o => o.tiporg == 107 && o.pr_status==1)
                .ToList();

            // Both queries must share one context so the Join below can be built into a single
            // database query, because queries from two different contexts cannot be combined.
            _gunCodeRepository.Context = _weaponRepository.Context;
            // This query is not run here. Each organization's Join below runs it again, limited to
            // kindgun_code 13, 14 or 20.
            var _temp1 = _gunCodeRepository.Entities
                .Where(k => k.kindgun_code == 13 || k.kindgun_code == 14 || k.kindgun_code == 20);
            // This records whether any organization was flagged, which decides whether the summary
            // is written after the loop.
            bool _isEvent = false;
            //бежим по ЮЛ
            foreach (var org in _org)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Нарушены нормы обесп. служ. оружием (1 ед. на 2 охр.):");
               
                var _org1 = org;
                //получим общее количество сотрудников организации
                var _kol_sotr = _emploeesRepository.Entities.Count(k => k.UidUl == _org1.UidUl && k.pr_status == 1);
                //получить количество оружия по ЮЛ
                var _weapon = _weaponRepository.Entities.Where(k => k.mgo_kxo.UidUl == _org1.UidUl && k.sostor == 0);
               
               // Join yields one row per matching pair, so a weapon whose code_gun appears in more
               // than one selected gun-code row is counted once for each of those rows.
               var _count = _weapon.Join(_temp1, or=>or.code_gun, vid=>vid.code_gun, 
                    (or, vid) => new {Prod=or, Vid=vid}).Count();

                // Worked numbers: 5 employees and 3 weapons give 6 > 5, so a notification is
                // written. 6 employees and 3 weapons give 6 > 6, which is false, so nothing is
                // written.
                if (_count*2 > _kol_sotr)
                {
                    var _sub = "";
                    if (DatabaseHelper.IsRegionalDb)
                        _sub = " - "+ _mgo_uvd?.name_ao;

                    sb.AppendLine($"Сотр.: {_kol_sotr} Оружия: {_count} - {_org1.namekrat}"+ _sub);
                  // The notification goes to this organization's inspector, while the summary
                  // below is addressed to the current region only.
                  _notificationWriter.Write(GetType().ToString(), sb.ToString(), _org1.inspector, _org1.UidUl, _org1.UidUvd);
                  if(!_isEvent)
                      _isEvent = true;
                }

            }//foreach

            var _sendEventCountGuns = "";
            if (_isEvent)
                _sendEventCountGuns = "!!! Есть ЮЛ с нарушением норм обесп. служ. оружием (1 ед. на 2 охр.).";
            else
                _sendEventCountGuns = "";

            // Nothing is written when no organization broke the norm.
            if (!string.IsNullOrWhiteSpace(_sendEventCountGuns))
                _notificationWriter.Write(GetType().ToString(), _sendEventCountGuns, "", null, _uidUvd);
        }
        #endregion
    }


    /// <summary>
    /// Проверка на заканчивающиеся ПП в течении 1 месяца
    /// </summary>
    public class CheckEmployeesPpOneMonth : IMyTask
    {
        #region Сервис уведомлений
        private NotificationsDbWriterService _notificationWriter;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="notificationWriter"></param>
        public CheckEmployeesPpOneMonth(NotificationsDbWriterService notificationWriter) 
        {
            _notificationWriter= notificationWriter;
        }
        #endregion


        //Публичные методы
        #region ExecuteTask()
        /// <summary>
        /// Метод где производим саму работу
        /// </summary>
        public void ExecuteTask()
        {   
            //общий счетчик сотрудников по всем ЮЛ
            int _kolOrg = 0;
            DateTime tekDate = DateTime.Now.Date;
            // The window is half-open, today inclusive to the same day next month exclusive. On 15
            // March it covers 15 March to 14 April. AddMonths clamps the day, so on 31 January the
            // end is 28 or 29 February.
            DateTime tekDatePlusMonth = DateTime.Now.Date.AddMonths(1);

            //необходимо будет воспользоваться репозиториями
            #region Репозитории
            var _emploeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();
            var _orgRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();           
            #endregion
            //вначале получим код региона пользователя
            var _mgo_uvd = InjectionKernelHelper.Get <IUvdRepository>()
                .Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? _uidUvd = _mgo_uvd?.UidUvd;
          
            //теперь уже проводим анализ данных по региону!!! Выбрать все ЮЛ из базы
            var _org = _orgRepository.Entities
                .Where(o => o.tiporg == 107 && o.pr_status==1)
                .ToList();
                
            foreach (var org in _org)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Кол-во сотр. с окончанием срока ПП через 1 месяц:");

				var _org1 = org;
                
                //получаем данные из базы по статистике
                var _emploeeCount = _emploeesRepository.Entities.Count(
                    k => k.UidUl == _org1.UidUl &&
                    k.pr_status == 1 &&
                    k.datepp >= tekDate &&
                    k.datepp < tekDatePlusMonth);
              
                //пишем уведомление, если соответствует условиям
                if (_emploeeCount > 0)
                {
                    // _kolOrg adds up employees across organizations, not organizations, and it is
                    // the number shown in the summary message.
                    _kolOrg = _kolOrg + _emploeeCount;

                    var _sub = "";
                    if (DatabaseHelper.IsRegionalDb)
                        _sub = " - "+ _mgo_uvd?.name_ao;

                    sb.AppendLine($"{_emploeeCount} - {_org1.namekrat}"+_sub);
                  _notificationWriter.Write(GetType().ToString(), sb.ToString(), _org1.inspector, _org1.UidUl, _org1.UidUvd);
                }
            }//foreach

            //общее уведомление по всем ЮЛ
            var sendEventContractPayment = "";
            if (_kolOrg > 0)
                sendEventContractPayment = $"!!! Кол-во сотрудников с окончанием срока ПП через 1 месяц: {_kolOrg} чел.";
            else
                sendEventContractPayment = "";

            // The summary is written only when at least one employee in any organization matched.
            if (!string.IsNullOrWhiteSpace(sendEventContractPayment))
            {                   
                _notificationWriter.Write(GetType().ToString(), sendEventContractPayment, "", null, _uidUvd);
            }
        }
        #endregion
    }


    /// <summary>
    /// Проверка на наличие паспорта у сотрудника
    /// </summary>
    public class CheckPassport : IMyTask
    {
        #region Сервис уведомлений
        private NotificationsDbWriterService _notificationWriter;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="notificationWriter"></param>
        public CheckPassport(NotificationsDbWriterService notificationWriter) 
        {
            _notificationWriter= notificationWriter;
        }
        #endregion


        //Публичные методы
        #region ExecuteTask()
        /// <summary>
        /// Метод где производим саму работу
        /// </summary>
        public void ExecuteTask()
        {    
            //общий счетчик сотрудников по всем ЮЛ
            int _kolOrg = 0;

            //необходимо будет воспользоваться репозиториями
            #region Репозитории
            var _emploeesRepository = InjectionKernelHelper.Get<IEmployeesRepository>();
            var _orgRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();
            #endregion

            //вначале получим код региона пользователя
            var _mgo_uvd = InjectionKernelHelper.Get <IUvdRepository>()
                .Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? _uidUvd = _mgo_uvd?.UidUvd;

            //теперь уже проводим анализ данных по региону!!! Выбрать все ЮЛ из базы
            var _org = _orgRepository.Entities
                .Where(o => o.tiporg == 107 && o.pr_status==1)
                .ToList();
                
            foreach (var org in _org)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Кол-во сотрудников без паспорта:");

				var _org1 = org;
                
                //получаем данные из базы по статистике
                var _emploeeCount = _emploeesRepository.Entities.Count(
                    k => k.UidUl == _org1.UidUl &&
                    k.pr_status == 1 &&
                    k.pr_pasp != true);
              
                //пишем уведомление, если соответствует условиям
                if (_emploeeCount > 0)
                {
                    // _emploeeCount also includes employees whose pr_pasp is null, not only those
                    // where it is false.
                    _kolOrg = _kolOrg + _emploeeCount;

                    var _sub = "";
                    if (DatabaseHelper.IsRegionalDb)
                        _sub = " - "+ _mgo_uvd?.name_ao;

                    sb.AppendLine($"{_emploeeCount} - {_org1.namekrat}"+_sub);
                  _notificationWriter.Write(GetType().ToString(), sb.ToString(), _org1.inspector, _org1.UidUl, _org1.UidUvd);
                }
            }//foreach

            //общее уведомление по всем ЮЛ
            var sendEventContractPayment = "";
            if (_kolOrg > 0)
                sendEventContractPayment = $"!!! Кол-во сотрудников без паспорта: {_kolOrg} чел.";
            else
                sendEventContractPayment = "";

            if (!string.IsNullOrWhiteSpace(sendEventContractPayment))
            {                   
                _notificationWriter.Write(GetType().ToString(), sendEventContractPayment, "", null, _uidUvd);
            }
        }
        #endregion
    }
   
 
    /// <summary>
    /// Формирования уведомлений о двух и более протоколов об адм. нарушении 
    /// </summary>
    public class CheckRezultProvUl : IMyTask
    {
        #region Сервис уведомлений
        private NotificationsDbWriterService _notificationWriter;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="notificationWriter"></param>
        public CheckRezultProvUl(NotificationsDbWriterService notificationWriter) 
        {
            _notificationWriter= notificationWriter;
        }
        #endregion


        //Публичные методы
        #region ExecuteTask()
        /// <summary>
        /// Метод где производим саму работу
        /// </summary>
        public void ExecuteTask()
        {   
            //общий счетчик протоколов по всем ЮЛ
            int _kolOrg = 0;

            // Первый день текущего года
            DateTime datebegin = new DateTime(DateTime.Today.Year, 1, 1); 
            // Последний день текущего года
            DateTime dateend = new DateTime(DateTime.Today.Year, 12, 31);            
            
            //необходимо будет воспользоваться репозиториями
            #region Репозитории
            var _orgRepository = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var _docRepository = InjectionKernelHelper.Get<IDocumentsRepository>();
            var _poDocRepository = InjectionKernelHelper.Get<IPoDocumentsRepository>();          
            #endregion
            //вначале получим код региона пользователя
            var _mgo_uvd = InjectionKernelHelper.Get <IUvdRepository>()
                .Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? _uidUvd = _mgo_uvd?.UidUvd;
          
            //теперь уже проводим анализ данных по региону!!! Выбрать все ЮЛ из базы
            var _org = _orgRepository.Entities
                .Where(o => o.tiporg == 107 && o.pr_status==1)
                .ToList();

            // The summary after the loop depends on this, not on _kolOrg.
            bool _isEvent = false;
            
            var _temp1 = _docRepository.Entities.Where(k => k.tipdoc == 23 &&
            (k.doc_status == 1 || k.doc_status == 14) && k.datedoc >= datebegin && k.datedoc <= dateend);
            //общий контекст базы данных для двух связанных запросов
			_poDocRepository.Context = _docRepository.Context;
            // Like _temp1, this stays a query and is combined into each organization's Count
            // inside the loop.
            var _temp2 = _poDocRepository.Entities.Where(po => po.rezult_cd == 8);

            foreach (var org in _org)
            {
                var _org1 = org;

                 // This counts document and result pairs, not documents, so a document with two
                 // result rows where rezult_cd is 8 adds 2 to _Q.
                 var _Q = _temp1.Where(k => k.ParentUid == _org1.UidUl)
                    .Join(_temp2, doc => doc.uidoc, po => po.uidoc, (doc, po) => new { Doc = doc, Po = po }).Count();

                // Only organizations with at least 2 such pairs are reported and added to _kolOrg.
                if (_Q >= 2)
                {
                    _kolOrg = _kolOrg + _Q;

                    var sb = new StringBuilder();
                    sb.AppendLine("Составлено 2 и более протокола об адм. нарушении:");
                   
                    var _sub = "";
                    if (DatabaseHelper.IsRegionalDb)
                        _sub = " - "+ _mgo_uvd?.name_ao;

                    sb.AppendLine($"Адм. прот.: {_Q} - {_org1.namekrat}"+_sub);
                  _notificationWriter.Write(GetType().ToString(), sb.ToString(), _org1.inspector, _org1.UidUl, _org1.UidUvd);
                  if(!_isEvent)
                      _isEvent = true;
                }

            }//foreach

            var _sendEventCheckRezultProvUl = "";
            if (_isEvent)
                _sendEventCheckRezultProvUl = "!!! Есть ЮЛ с 2 и более протоколами об адм. нарушении.";
            else
                _sendEventCheckRezultProvUl = "";

            if (!string.IsNullOrWhiteSpace(_sendEventCheckRezultProvUl))
                _notificationWriter.Write(GetType().ToString(), _sendEventCheckRezultProvUl, "", null, _uidUvd);
        }
        #endregion
    }

}//namespace
