namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Статус заявления на периодическую проверку (mgo_doc.doc_status); код выбран свободный
    /// </summary>
    public enum DogovorStatus : short
    {
        /// <summary>
        /// Заявление отправлено в НОУ
        /// </summary>
        SendNou = 50
    }
}
