/*
 * Picks, from a list of extracted archive part files, the one whose name ends with the target
 * type's name and reads it as JSON into that type. The wrapper methods only fix the sync flag and
 * encoding argument before calling DeserializePart.
 */
using ValmeVan.Domain.Services.BinaryExchangeServices.Downloads;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.IO;
using System.Linq.Expressions;
using System.Text;

namespace ValmeVan.Domain.Services
{
    public class MyFilePartDeserializer
    {
        public static T DeserializeSyncPartUnicode<T>(List<string> tmpFiles) where T : class
        {
            return DeserializePart<T>(tmpFiles, true, Encoding.Unicode);
        }

        public static T DeserializeSyncPart<T>(List<string> tmpFiles) where T : class
        {
            return DeserializePart<T>(tmpFiles, true);
        }

        public static T DeserializePartUnicode<T>(List<string> tmpFiles, bool isSync = false) where T : class
        {
            return DeserializePart<T>(tmpFiles, isSync, Encoding.Unicode);
        }

        public static T DeserializePart<T>(List<string> tmpFiles, bool isSync = false, Encoding ourEncoding = null) where T : class
        {
            if (ourEncoding == null)
            {
                ourEncoding = Encoding.GetEncoding(1251);
            }

            T result = null;
            foreach (var file in tmpFiles)
            {
                // Only the file name is matched, not its directory.
                string fileName = new FileInfo(file).Name;
                var prefix = typeof(T).Name;

                if (isSync)
                {
                    prefix = "sync_" + prefix;
                }

                // This is a suffix test. For a type Foo with isSync true, a file named x_sync_Foo
                // matches. With isSync false, any name ending in Foo matches, sync parts included.
                if (fileName.EndsWith(prefix))
                {
                    using (FileStream fstream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        Console.WriteLine("Часть архива: " + fileName);
                        // The first matching file wins; if nothing matches, the result stays null.
                        result = Serialization.GetDataFromJsonFile<T>(fstream);
                        break;
                    }
                }
            }

            return result;
        }
    }
}
