namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Значения полей справочников, используемые формами
    /// </summary>
    public static class mgo_enums
    {
        /// <summary>
        /// Типы адресов (mgo_address.tip)
        /// </summary>
        public enum AddressType
        {
            AddrReg = 5
        }

        /// <summary>
        /// Состояния документов (doc_status)
        /// </summary>
        public enum DocStatus
        {
            Print = 1
        }

        /// <summary>
        /// Виды документов (tipdoc)
        /// </summary>
        public enum DocType
        {
            RsPO = 14,
            UDL = 15
        }

        /// <summary>
        /// Номера словарей (mgo_slov.nomsl)
        /// </summary>
        public enum SlovNom
        {
            dolgkli = 7016
        }

        /// <summary>
        /// Должности сотрудников ЛРР (mgo_workers.tip)
        /// </summary>
        public enum WorkerType
        {
            Start = 4
        }
    }
}
