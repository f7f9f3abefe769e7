namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Коды справочников, которые сравнивают печатные формы
    /// </summary>
    public static class FwkLists
    {
        /// <summary>
        /// Тип адреса юр. лица (mgo_address.tip)
        /// </summary>
        public enum mgoAdressList
        {
            /// <summary>
            /// Фактический
            /// </summary>
            FactAdr = 1,
            /// <summary>
            /// Юридический
            /// </summary>
            YurAdr = 2,
            /// <summary>
            /// Юридический, он же фактический
            /// </summary>
            YurAdrIndividual = 3
        }

        /// <summary>
        /// Признак адреса (mgo_address.pr_status)
        /// </summary>
        public enum prAddrType
        {
            actual = 1
        }

        /// <summary>
        /// Должность сотрудника ЛРР (mgo_workers.tip)
        /// </summary>
        public enum mgoWorkerListList
        {
            /// <summary>
            /// Начальник
            /// </summary>
            Dolg = 4
        }
    }
}
