using System.IO;
using System.Reflection;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Чтение встроенных ресурсов сборки ValmeVan.Domain
    /// </summary>
    public class ResourceHelper
    {
        /// <summary>
        /// Вернет текст ресурса по полному имени (например "ValmeVan.Domain.Словари.dic_slov.sql"). Если ресурса нет - null
        /// </summary>
        public static string ReadResourceToString(string resourceName)
        {
            using (Stream stream = typeof(ResourceHelper).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
