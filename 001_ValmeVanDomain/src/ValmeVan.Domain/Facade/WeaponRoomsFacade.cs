using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Фасад для операций с КХО (оружейными комнатами).
    /// </summary>
    public class WeaponRoomsFacade
    {
        /// <summary>
        /// Репозиторий КХО.
        /// </summary>
        private IWeaponRoomsRepository _kxoRepos;

        /// <summary>
        /// Репозиторий оружия.
        /// </summary>
        private IWeaponsRepository _orRepos;

        public WeaponRoomsFacade(IWeaponRoomsRepository kxoRepos, IWeaponsRepository orRepos)
        {
            _kxoRepos = kxoRepos;
            _orRepos = orRepos;
        }

        /// <summary>
        /// Пересчитывает наименование, подразделение и количество оружия КХО (для КХО или для всех КХО организаций)
        /// </summary>
        /// <typeparam name="T">Тип элемента.</typeparam>
        /// <param name="items">Перечень элементов.</param>
        /// <param name="logAction">Функция для записи состояния.</param>
        public void RecalcFlagForKxo<T>(List<T> items, Action<string> logAction = null)
        {
            if (typeof(T) == typeof(mgo_kxo))
            {
                var kxos = items as List<mgo_kxo>;
                this.RecalcFlagForKxos(kxos);
            }

            if (typeof(T) == typeof(mgo_ul))
            {
                double persent = 0;
                double multiplier = 100d / items.Count();
                logAction?.Invoke(persent.ToString("F2") + "% КХО");
                var uls = items as List<mgo_ul>;
                foreach (var org in uls)
                {
                    var kxos = this._kxoRepos.Entities.Where(k => k.UidUl == org.UidUl).ToList();
                    if (kxos.Any())
                    {
                        this.RecalcFlagForKxos(kxos);
                    }
                    persent += multiplier;
                    logAction?.Invoke(persent.ToString("F2") + "% КХО");
                }
                logAction?.Invoke("100% КХО");
            }
        }

        /// <summary>
        /// Есть ли в КХО оружие (патроны или СС) на учете
        /// </summary>
        /// <param name="kxo">КХО</param>
        public bool HaveActiveGun(mgo_kxo kxo)
        {
            return _orRepos.Entities.Any(w => w.UidKxo == kxo.UidKxo && w.sostor == 0);
        }

        /// <summary>
        /// Отмечает КХО, полученные из ЧОП, как проверенные
        /// </summary>
        /// <param name="kxos">Перечень КХО</param>
        public void CheckDataFromChop(List<mgo_kxo> kxos)
        {
            foreach (var kxo in kxos)
            {
                var currentKxo = this._kxoRepos.GetEntityByEntity(kxo);
                if (currentKxo != null)
                {
                    currentKxo.DateAdd = DateTime.Now;
                    currentKxo.DateEdit = DateTime.Now;
                    currentKxo.ProgType = 0;
                    currentKxo.inspector = ProgramContext.CurrentUser.login;
                    _kxoRepos.AddOrUpdateEntity(currentKxo);
                }
            }
        }

        /// <summary>
        /// Пересчитывает признаки КХО.
        /// </summary>
        /// <param name="kxos">Перечень КХО.</param>
        private void RecalcFlagForKxos(List<mgo_kxo> kxos)
        {
            var recalcService = InjectionKernelHelper.Get<IRecalcFlagForKxoService>();
            recalcService.RecalcFlagForKxo(kxos);
        }
    }
}
