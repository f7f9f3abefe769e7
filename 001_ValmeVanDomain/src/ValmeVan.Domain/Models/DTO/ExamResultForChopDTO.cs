namespace ValmeVan.Domain.Models.DTO
{
    using System;

    /// <summary>
    /// Результат экзамена для ЧОП
    /// </summary>
    public class ExamResultForChopDTO
    {
        /// <summary>
        /// Фамилия
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Отчество
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime BirthDay { get; set; }

        /// <summary>
        /// Регистрационный номер охранника
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Серия протокола
        /// </summary>
        public string ProtocolSerial { get; set; }

        /// <summary>
        /// Номер проверки
        /// </summary>
        public int TestNumber { get; set; }

        /// <summary>
        /// Дата проверки
        /// </summary>
        public DateTime TestDate { get; set; }

        /// <summary>
        /// Вид проверки
        /// </summary>
        public int VidPp { get; set; }

        /// <summary>
        /// Разряд (r4..r6) или категория (k..)
        /// </summary>
        public string Rank { get; set; }

        /// <summary>
        /// Наименование комиссии
        /// </summary>
        public string ComissName { get; set; }

        /// <summary>
        /// Итог: сдал
        /// </summary>
        public bool TotalResult { get; set; }
    }
}
