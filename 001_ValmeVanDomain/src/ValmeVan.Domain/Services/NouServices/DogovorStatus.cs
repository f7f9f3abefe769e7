namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Статус заявления на периодическую проверку (mgo_doc.doc_status); клиент проверяет его как 34
    /// </summary>
    public enum DogovorStatus : short
    {
        /// <summary>
        /// Заявление отправлено в НОУ
        /// </summary>
        SendNou = 34
    }
}
