namespace ValmeVan.Domain.Models.HistoryDataForInspector
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Данные загрузки ЧОП для вопросов инспектору
    /// </summary>
    public class HistoryDataForInspector
    {
        public Guid UidUl { get; set; }

        public string OrgName { get; set; }

        /// <summary>
        /// Временная база загрузки
        /// </summary>
        public string TmpDbName { get; set; }

        /// <summary>
        /// Дата выгрузки из ЧОП
        /// </summary>
        public DateTime AnotherDbUploadDateTime { get; set; }

        public List<UpdateQuestionData> QuestionsForInspector { get; set; }

        /// <summary>
        /// Есть вопросы к инспектору
        /// </summary>
        public bool MustAskQuestion { get; set; }
    }
}
