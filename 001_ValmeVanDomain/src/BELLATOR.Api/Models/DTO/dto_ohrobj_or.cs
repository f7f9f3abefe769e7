using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Сведения об оружии и патронах Огранизации частной охранной деятельности
    /// </summary>
    public class dto_ohrobj_or
    {
        public int code_gun { get; set; }
        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        public Guid UidOhror { get; set; }

        /// <summary>
        /// Идентификатор объекта охраны
        /// </summary>
        public Guid UidOhrobj { get; set; }

        /// <summary>
        /// Количество единиц оружия
        /// </summary>
        public Nullable<int>  cnt { get; set; }

        /// <summary>
        /// Количество патронов
        /// </summary>
        public Nullable<int> kolp { get; set; }

        public Int16 PrStatus { get; set; }

        public Nullable<DateTime> DateStatus { get; set; }

    }
}
