// Пространства имен из строк using службы и её контрактов (типов в них нет)

namespace ValmeVan.Domain.Services.SimpleTypes
{
}

namespace ValmeVan.Domain.Services.BinaryExchanges.Downloads
{
}
