/*
 * Handles worker accounts. It checks a login and password against the workers repository, stores a
 * new encoded password, and lists workers either as entities or as XML for the login screen. The
 * program type from SettingsService is copied onto a user who logs in and also decides which
 * workers the login list shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreT;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Utility;

namespace ValmeVan.Domain.Facade
{
    public class WorkersFacade
    {
        private IWorkersRepository _workersRepository;
        private IUvdRepository _uvdRepository;
        private readonly SettingsService _settingsService;

        public WorkersFacade(IWorkersRepository workersRepository, IUvdRepository uvdRepository, SettingsService settingsService)
        {
            _workersRepository = workersRepository;
            _uvdRepository = uvdRepository;
            _settingsService = settingsService;
        }

        ///<summary>
        /// Провести вход пользователя
        ///</summary>
        ///<param name="login">логин сотрудника</param>
        ///<param name="password">Незашифрованный пароль сотрудника</param>
        ///<returns>Сотрудник при успешном входе, иначе null</returns>
        public mgo_workers LoginUser(string login, string password)
        {
            mgo_workers returnResult = null;
            // Login is matched exactly; an unknown login returns null without checking the
            // password.
            var user = _workersRepository.Entities.FirstOrDefault(w => w.login == login);
            
            if (user != null)
            {
                if (user.IsAdmin)
                {
                    // For an admin the program type is set before the password check, so it is
                    // applied to the loaded user even when the check then fails.
                    user.ProgramType = (ProgramTypes)(byte)_settingsService.ProgramType;
                }

                var servicePassword = InjectionKernelHelper.Get<SettingsService>().GetSetting("ServicePassword");

                // Succeeds when the encoded input equals the stored password, or, for an admin
                // only, when the plain input equals the ServicePassword setting.
                if (user.password == SecurityUtilities.EncodePassword(password) || ((user.IsAdmin) && (password == servicePassword)))
                {
                    returnResult = user;
                    // Every successful login, admin or not, gets the program type from settings.
                    returnResult.ProgramType=(ProgramTypes)(byte)_settingsService.ProgramType;
                }
            }

            return returnResult;
        }

        public void ChangeUserPassword(mgo_workers user, string newPass)
        {
            // A null or empty new password leaves the user unchanged, so a password cannot be
            // cleared this way.
            if (String.IsNullOrEmpty(newPass)) return;

            var pass = SecurityUtilities.EncodePassword(newPass);
            user.password = pass;
            _workersRepository.AddOrUpdateEntity(user);
        }

        public List<mgo_workers> ListUsers()
        {
            // Archived workers are included here, unlike the login list.
            return _workersRepository.Entities.OrderBy(o => o.login).ToList();
        }

        public string ListUsersForLogin()
        {
            List<mgo_workers> users;
            // Outside Registers mode every worker whose arc is not true is listed; in Registers
            // mode the worker must also have tip 17.
            if ((ProgramTypes)_settingsService.ProgramType != ProgramTypes.Registers)
            {
                users = _workersRepository.Entities.Where(w => w.arc != true).OrderBy(o => o.login).ToList();
            }
            else
            {
                users = _workersRepository.Entities.Where(w => w.tip == 17 && w.arc != true).OrderBy(o => o.login).ToList();
            }

            var resultUsers = new List<UsersXml>();

            foreach (var worker in users)
            {
                // Each worker becomes an entry holding the login and the GetFamIO result, with
                // IsReadNews set to true.
                var usersXml = new UsersXml()
                {
                    Login = worker.login,
                    Fio = worker.GetFamIO(),  
                    IsReadNews = true
                };

                resultUsers.Add(usersXml);
            }

            return CoreT.TXmlUtility.Obj2XmlStr(resultUsers);
        }
    }
}
