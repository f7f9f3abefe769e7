namespace ValmeVan.Domain.Models.DTO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Заявка ЧОП на запись на экзамен
    /// </summary>
    public class BookingFromChop
    {
        /// <summary>
        /// Код ОЛРР
        /// </summary>
        public string OlrrCode { get; set; }

        /// <summary>
        /// Наименование ОЛРР
        /// </summary>
        public string OlrrName { get; set; }

        /// <summary>
        /// Код региона ОЛРР
        /// </summary>
        public string OlrrRegionCode { get; set; }

        /// <summary>
        /// Ид ЧОП
        /// </summary>
        public Guid ChopId { get; set; }

        /// <summary>
        /// Номер ЧОП
        /// </summary>
        public int ChopNum { get; set; }

        /// <summary>
        /// Полное наименование ЧОП
        /// </summary>
        public string ChopName { get; set; }

        /// <summary>
        /// Краткое наименование ЧОП
        /// </summary>
        public string ChopShortName { get; set; }

        /// <summary>
        /// ОГРН ЧОП
        /// </summary>
        public string ChopOGRN { get; set; }

        /// <summary>
        /// Кандидаты
        /// </summary>
        public List<GuardFromChop> Guards { get; set; }

        /// <summary>
        /// Ид документа заявки
        /// </summary>
        public Guid ChopDocId { get; set; }

        /// <summary>
        /// Ид расписания
        /// </summary>
        public Guid ScheduleId { get; set; }

        /// <summary>
        /// Версия программы
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Количество действующих охранников
        /// </summary>
        public int ActiveGuardsCount { get; set; }
    }
}
