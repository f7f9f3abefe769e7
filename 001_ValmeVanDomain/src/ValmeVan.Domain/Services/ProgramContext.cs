using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Контекст работающей программы: тип программы, текущий пользователь, подразделение и организация
    /// </summary>
    public static class ProgramContext
    {
        public static ProgramTypes ProgramType { get; set; }

        public static mgo_workers CurrentUser { get; set; }

        public static mgo_uvd CurrentUvd { get; set; }

        public static mgo_ul CurrentOrganization { get; set; }

        /// <summary>
        /// Есть действующая лицензия
        /// </summary>
        public static bool HaveLicense { get; set; }

        /// <summary>
        /// Данные из ЧОП подтверждены
        /// </summary>
        public static bool DataFromChopVerified { get; set; }

        /// <summary>
        /// Версия протокола обмена между ЧОП и ЛРР (растёт с каждым обновлением БД)
        /// </summary>
        public static int ExchangeProtocolVersion
        {
            get { return BinaryExchange.ChopExchangeVersion; }
        }

        public static string ProgramTypeName
        {
            get
            {
                switch (ProgramType)
                {
                    case ProgramTypes.Chop: return "ЧОП";
                    case ProgramTypes.Licenses: return "Лицензии";
                    case ProgramTypes.PoliceDepartment: return "Управление-Участковый";
                    default: return "ЛРР";
                }
            }
        }
    }
}
