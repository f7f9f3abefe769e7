using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade
{
    /// <summary>
    /// Фасад для операций с адресами.
    /// </summary>
    public class AddressesFacade
    {
        /// <summary>
        /// Репозиторий адресов.
        /// </summary>
        private IAddressesRepository _addrRepos;

        public AddressesFacade(IAddressesRepository addrRepos)
        {
            _addrRepos = addrRepos;
        }

        /// <summary>
        /// Возвращает полный адрес одной строкой (индекс, регион, район, город, микрорайон, улица, дом, корпус, строение, владение, квартира)
        /// </summary>
        /// <param name="addr">Адрес</param>
        public static string GetFullAddrStr(mgo_address addr)
        {
            if (addr == null) return "";
            var parts = new List<string>
            {
                addr.post_index,
                addr.obl,
                addr.ron,
                addr.gor,
                addr.mkrn,
                addr.street,
                Prefixed("д. ", addr.bld),
                Prefixed("корп. ", addr.korp),
                Prefixed("стр. ", addr.stroen),
                Prefixed("вл. ", addr.vlad),
                Prefixed("кв. ", addr.flat)
            };
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        private static string Prefixed(string prefix, string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : prefix + value.Trim();
        }

        /// <summary>
        /// Отмечает адреса, полученные из ЧОП, как проверенные
        /// </summary>
        /// <param name="addrs">Перечень адресов</param>
        public void CheckDataFromChop(List<mgo_address> addrs)
        {
            foreach (var addr in addrs)
            {
                var currentAddr = _addrRepos.GetEntityByEntity(addr);
                if (currentAddr != null)
                {
                    currentAddr.DateAdd = DateTime.Now;
                    currentAddr.DateEdit = DateTime.Now;
                    currentAddr.ProgType = 0;
                    currentAddr.inspector = ProgramContext.CurrentUser.login;
                    _addrRepos.AddOrUpdateEntity(currentAddr);
                }
            }
        }
    }
}
