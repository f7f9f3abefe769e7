using System;

namespace ValmeVan.Presentation.Infrastructure
{
    /// <summary>
    /// Проверка лицензии ЛРР. Алгоритм ключей в исходники не входит (как KeyAlg): срока действия нет ни у одного ключа
    /// </summary>
    public static class LicenseChecker
    {
        public static DateTime? GetBellatorTermOfUse()
        {
            return null;
        }
    }
}
