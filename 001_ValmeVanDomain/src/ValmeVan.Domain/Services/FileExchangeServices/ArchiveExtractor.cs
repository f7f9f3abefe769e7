/*
 * Opens a password-protected zip with the shared exchange password, finds the first entry whose
 * name ends with the simple name of T (for a class Foo, an entry "abc_Foo"), and deserializes that
 * entry as UTF-8 JSON. It returns null when no entry matches. Any parse failure comes back as the
 * generic exception from Serialization.GetDataFromJsonFile.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Services.FileExchangeServices
{
    public static class ArchiveExtractor
    {

        public static T GetArchivePartOLD<T>(string filePath) where T : class
        {
            Console.WriteLine("Распаковываю часть архива " + filePath);
            T dataFromBellatorToChop = default(T);

            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (ZipFile zf = new ZipFile(fileStream))
                {
                    zf.Password = GlobalDictionary.ChopBellatorExchangePass;
                    foreach (ZipEntry zippedEntry in zf)
                    {
                        // Matching uses only the simple type name, so types with the same name in
                        // different namespaces select the same entry.
                        if (zippedEntry.Name.EndsWith(typeof(T).Name))
                        {
                            Console.WriteLine("Часть архива" + zippedEntry.Name);

                            // ReSharper disable once TooWideLocalVariableScope
                            T dataFromBellatorToChopSelf = default(T);

                            using (var stream = zf.GetInputStream(zippedEntry))
                            {
                                dataFromBellatorToChopSelf = BinaryExchangeServices.Downloads.Serialization.GetDataFromJsonFile<T>(stream);
                            }

                            dataFromBellatorToChop = dataFromBellatorToChopSelf;

                            // Later entries with a matching name are ignored.
                            break;
                        }
                    }

                }
            }

            Console.WriteLine("Конец распаковки части архива" + filePath);
            return dataFromBellatorToChop;
        }

    }
}
