using MySql.Data.MySqlClient;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public interface ICanGenerateInspectorQuestion
    {
        /// <summary>
        /// sql - надо получить данные, по которым в дальнейшем будем формировать вопросы для специалиста по ГО и ФЗ
        /// </summary>
        /// <param name="mainSql"></param>
        /// <param name="targetDbName"></param>
        /// <param name="fromDbName"></param>
        /// <returns></returns>
        string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName);

        //чтение запроса, по которому формируем вопросы для специалиста по го и фз
        Models.HistoryDataForInspector.UpdateQuestionData GetInspectorQuestion(MySqlDataReader reader, string targetDbName);
    }
}
