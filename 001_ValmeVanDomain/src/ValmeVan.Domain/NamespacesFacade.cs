// Пространства имен из строк using фасадов и сервисов (типов в них нет)

namespace ValmeVan.Domain.EntityKeys
{
}

namespace ValmeVan.Domain.Services.HistoryServices
{
}
