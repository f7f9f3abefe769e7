using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Сведения об оружии и патронах ЮЛ
    /// </summary>
    public class dto_lic_or_ul
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public Guid Uid { get; set; }
        /// <summary>
        /// Идентификатор заявки
        /// </summary>
        public Guid UidDoc { get; set; }
        /// <summary>
        /// Код оружия
        /// </summary>
        public Int32 CodeGun { get; set; }
        /// <summary>
        /// Наименование оружия
        /// </summary>
        public String OrName { get; set; }
        /// <summary>
        /// Количество заявленного оружия
        /// </summary>
        public Int32 OrCount { get; set; }

        /// <summary>
        /// Удалено
        /// </summary>
        public Boolean IsDeleted { get; set; }
    }
}
