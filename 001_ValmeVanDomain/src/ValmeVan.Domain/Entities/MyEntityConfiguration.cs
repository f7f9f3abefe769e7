namespace ValmeVan.Domain.Entities
{
	using System.Data.Entity;
	using System.Data.Entity.Infrastructure;
	using MySql.Data.EntityFramework;
	using MySql.Data.MySqlClient;

	// Провайдер EF для MySQL (MySql.Data.MySqlClient — имя провайдера в строке подключения BellatorContext)
	public class MyEntityConfiguration : DbConfiguration
	{
		public MyEntityConfiguration()
		{
			SetProviderFactory(MySqlProviderServices.ProviderInvariantName, MySqlClientFactory.Instance);
			SetProviderServices(MySqlProviderServices.ProviderInvariantName, MySqlProviderServices.Instance);
			SetExecutionStrategy(MySqlProviderServices.ProviderInvariantName, () => new DefaultExecutionStrategy());
		}
	}
}
