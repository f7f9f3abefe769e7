using System;

namespace ValmeVan.Domain.Services
{
    public static class GlobalDictionary
    {
        /// <summary>
        /// Наименьшая дата, которую хранит TIMESTAMP в MySQL
        /// </summary>
        public static readonly DateTime MinMySqlDate = new DateTime(1970, 1, 2);

        /// <summary>
        /// Пароль архивов обмена ЧОП - ЛРР (ключ этой установки программы)
        /// </summary>
        public const string ChopBellatorExchangePass = "Bellator-ChopExchange-2014";

        public enum EntityStatusEnum
        {
            Normal = 1
        }
    }
}
