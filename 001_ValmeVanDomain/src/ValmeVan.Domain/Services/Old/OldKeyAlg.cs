using System;

namespace ValmeVan.Domain.Services.Old
{
    /// <summary>
    /// Ключи лицензий прежнего формата. Алгоритм ключей в исходники не входит: ни один ключ не признаётся действительным
    /// </summary>
    public static class OldKeyAlg
    {
        /// <summary>
        /// Срок действия лицензии по ключу; пусто, если ключ не действителен
        /// </summary>
        public static string GetTermOfUse(string licKey, Guid uidUl, string namekrat, string ogrn)
        {
            return "";
        }

        public static bool HaveLicense(string licKey, Guid uidUl, string namekrat, string ogrn)
        {
            return false;
        }
    }
}
