// Пространство имён подключают генераторы SQL загрузки ЧОП (SqlGenerators), типов из него они не используют
namespace ValmeVan.Domain.Models.HistoryData
{
}
