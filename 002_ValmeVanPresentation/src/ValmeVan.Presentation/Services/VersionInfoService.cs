using System.Text;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.Services
{
    /// <summary>
    /// Сведения о версиях для окон "О программе" и портала
    /// </summary>
    public static class VersionInfoService
    {
        public static string GetVersionsInfoForAbout()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Версия программы: " + AssemblyHelper.GetProgramVersion());
            sb.AppendLine("Версия протокола обмена: " + ProgramContext.ExchangeProtocolVersion);
            return sb.ToString();
        }
    }
}
