// Пространства имен, которые только называются в строках using (типов в них нет)

namespace ValmeVan.Domain.Data.EF.Context
{
}

namespace ValmeVan.Domain.Services.DatabaseService
{
}

namespace ValmeVan.Resources
{
}

namespace ValmeVan.Domain.Server.DataContexts
{
}

// Пространства имен из строк using репозиториев (типов в них нет)

namespace ValmeVan.Domain.Abstract
{
}

namespace ValmeVan.Domain.Abstract.Concrete
{
}

namespace ValmeVan.Domain.Repository.Abstract
{
}

namespace ValmeVan.Domain.Infrastructure
{
}

namespace ValmeVan.Domain.Extensions
{
}
