namespace ValmeVan.Domain.Models.DTO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Охранники ЧОП для синхронизации с Порталом
    /// </summary>
    public class GuardsFromChopDTO
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public GuardsFromChopDTO()
        {
            this.Guards = new List<GuardFromChop>();
        }

        /// <summary>
        /// Ид ЧОП
        /// </summary>
        public Guid ChopId { get; set; }

        /// <summary>
        /// Номер ЧОП
        /// </summary>
        public int ChopNum { get; set; }

        /// <summary>
        /// Количество действующих охранников
        /// </summary>
        public int ActiveGuardsCount { get; set; }

        /// <summary>
        /// Охранники
        /// </summary>
        public List<GuardFromChop> Guards { get; set; }
    }
}
