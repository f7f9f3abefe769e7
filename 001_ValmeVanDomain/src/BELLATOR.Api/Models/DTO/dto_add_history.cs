using System;

namespace Bellator.Api.Models.DTO
{
    /// <summary>
    /// Строка mgo_add_history для обмена ЛРР - ЧОП
    /// </summary>
    public class dto_add_history
    {
        public Guid UId { get; set; }
        public string EntityTypeName { get; set; }
        public string EntityKeys { get; set; }
        public string EntityKeyColumns { get; set; }
        public Guid? UidUl { get; set; }
        public Guid? UidUvd { get; set; }
        public string Login { get; set; }
        public string Fio { get; set; }
        public DateTime? Date { get; set; }
        public string Info { get; set; }
    }
}
