namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Пользователь в списке для окна входа
    /// </summary>
    public class UsersXml
    {
        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Фамилия и инициалы
        /// </summary>
        public string Fio { get; set; }

        /// <summary>
        /// Новости прочитаны
        /// </summary>
        public bool IsReadNews { get; set; }
    }
}
