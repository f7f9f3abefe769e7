using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Фасад для операций с учредителями.
    /// </summary>
    public class FoundersFacade
    {
        /// <summary>
        /// Репозиторий учредителей.
        /// </summary>
        private IFoundersRepository _uchRepos;

        public FoundersFacade(IFoundersRepository uchRepos)
        {
            _uchRepos = uchRepos;
        }

        /// <summary>
        /// Отмечает учредителей, полученных из ЧОП, как проверенных
        /// </summary>
        /// <param name="founders">Перечень учредителей</param>
        public void CheckDataFromChop(List<mgo_uch> founders)
        {
            foreach (var uch in founders)
            {
                var currentUch = _uchRepos.GetEntityByEntity(uch);
                if (currentUch != null)
                {
                    currentUch.DateAdd = DateTime.Now;
                    currentUch.DateEdit = DateTime.Now;
                    currentUch.ProgType = 0;
                    currentUch.inspector = ProgramContext.CurrentUser.login;
                    _uchRepos.AddOrUpdateEntity(currentUch);
                }
            }
        }
    }
}
