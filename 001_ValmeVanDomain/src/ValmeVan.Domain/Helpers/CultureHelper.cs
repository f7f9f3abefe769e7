using System.Globalization;

namespace ValmeVan.Domain.Helpers
{
	/// <summary>
	/// Класс работы с локалями
	/// </summary>
	public static class CultureHelper
	{
		public static CultureInfo GetRusCulture()
		{
			return new CultureInfo("ru");
		}
	}
}
