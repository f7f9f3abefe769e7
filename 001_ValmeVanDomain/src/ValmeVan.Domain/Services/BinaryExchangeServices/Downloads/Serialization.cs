/*
 * Reads exchange data from files and streams into typed objects. One path uses BinaryFormatter,
 * and the others use Json.NET as UTF-8, UTF-16 or AES-decrypted text. The binary path goes through
 * ExchangeTypeBinder, which resolves each type named in the stream and rejects any type outside a
 * short allow list before it is created. Every reader logs the original exception with Logger and
 * throws a new plain Exception with one fixed message, so callers see the same error whatever went
 * wrong. The JSON readers close the stream they are given.
 */
using Newtonsoft.Json;
using ValmeVan.Domain.Helpers;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Downloads
{
    public class Serialization
    {
        public static DataFromChopToBellator GetDataFromChopToBellator(string filePath)
        {
            DataFromChopToBellator data = null;
            // Installing the binder means BinaryFormatter asks BindToType for every type in the
            // file. A disallowed type fails with SerializationException, which the catch below
            // turns into the generic message.
            var binaryFormatter = new BinaryFormatter { Binder = new ExchangeTypeBinder() };

            using (var fileStream = new FileStream(filePath, FileMode.Open))
            {
                try
                {
                    data = (DataFromChopToBellator)binaryFormatter.Deserialize(fileStream);
                }
                catch (System.Exception e)
                {
                    Logger.WriteLog(e.ToString());
                    throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
                }
            }

            binaryFormatter = null;

            return data;
        }

        private sealed class ExchangeTypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The type is first resolved by its assembly-qualified name. If that fails, it is
            /// looked up in the assembly loaded by its simple name, which ignores version and key
            /// differences in assemblyName.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                var type = System.Type.GetType(typeName + ", " + assemblyName, false)
                    ?? System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(assemblyName).Name).GetType(typeName, false);
                if (type == null || !IsAllowedType(type))
                    throw new System.Runtime.Serialization.SerializationException("Недопустимый тип в файле: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are checked through their element type. Generic types must have every
            /// argument allowed and a definition from System.Collections.Generic, Nullable or this
            /// code's own types. So List&lt;int&gt;[] passes, while Dictionary&lt;string,
            /// Process&gt; fails on its second argument.
            /// </summary>
            private static bool IsAllowedType(System.Type t)
            {
                if (t.IsArray)
                    return IsAllowedType(t.GetElementType());
                if (t.IsGenericType)
                {
                    foreach (var arg in t.GetGenericArguments())
                        if (!IsAllowedType(arg))
                            return false;
                    var def = t.GetGenericTypeDefinition();
                    return def.Namespace == "System.Collections.Generic" || def == typeof(System.Nullable<>) || IsOwnType(def);
                }
                return t.IsEnum || t.IsPrimitive || t == typeof(string) || t == typeof(decimal)
                    || t == typeof(System.DateTime) || t == typeof(System.TimeSpan) || t == typeof(System.Guid)
                    || t == typeof(System.DateTimeOffset) || IsOwnType(t);
            }

            /// <summary>
            /// "Own" means declared in the same assembly as DataFromChopToBellator or in any
            /// namespace starting with "ValmeVan".
            /// </summary>
            private static bool IsOwnType(System.Type t)
            {
                return t.Assembly == typeof(DataFromChopToBellator).Assembly
                    || (t.Namespace != null && t.Namespace.StartsWith("ValmeVan"));
            }
        }


        /// <summary>
        /// Uses StreamReader's default UTF-8 decoding with byte-order-mark detection. Disposing the
        /// reader also closes the caller's stream, so the stream cannot be read again afterwards.
        /// </summary>
        public static T GetDataFromJsonFile<T>(Stream stream) where T : class
        {
            T dataFromChopToBellator = default(T);

            var serializer = new JsonSerializer();

            try
            {
                using (var sr = new StreamReader(stream))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        dataFromChopToBellator = serializer.Deserialize<T>(reader);
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLog(e.ToString());
                throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
            }

            
            return dataFromChopToBellator;
        }
        /// <summary>
        /// Decodes the stream as UTF-16 little-endian, for files written with Encoding.Unicode. The
        /// same fixed message replaces any decoding or parse error.
        /// </summary>
        public static T GetDataFromJsonFileUnicode<T>(Stream stream) where T : class
        {
            T dataFromChopToBellator = default(T);

            var serializer = new JsonSerializer();

            try
            {
                using (var sr = new StreamReader(stream, System.Text.Encoding.Unicode))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        dataFromChopToBellator = serializer.Deserialize<T>(reader);
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLog(e.ToString());
                throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
            }


            return dataFromChopToBellator;
        }

        /// <summary>
        /// Opens the file itself and otherwise works like the stream overload. A missing file also
        /// ends up as the generic "cannot recognise file" exception, not as FileNotFoundException.
        /// </summary>
        public static T GetDataFromJsonFile<T>(string fPath) where T : class
        {
            T dataFromChopToBellator = default(T);

            var serializer = new JsonSerializer();

            try
            {
                using (var fileStream = new FileStream(fPath, FileMode.Open))
                {
                    using (var sr = new StreamReader(fileStream))
                {
                        using (var reader = new JsonTextReader(sr))
                        {
                            dataFromChopToBellator = serializer.Deserialize<T>(reader);
                        }
                }
            }
            }
            catch (System.Exception e)
            {
                Logger.WriteLog(e.ToString());
                throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
            }

            
            return dataFromChopToBellator;
        }

        public static T GetDataFromJsonFileUnicode<T>(string fPath) where T : class
        {
            T dataFromChopToBellator = default(T);

            var serializer = new JsonSerializer();

            try
            {
                using (var fileStream = new FileStream(fPath, FileMode.Open))
                {
                    using (var sr = new StreamReader(fileStream, System.Text.Encoding.Unicode))
                    {
                        using (var reader = new JsonTextReader(sr))
                        {
                            dataFromChopToBellator = serializer.Deserialize<T>(reader);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLog(e.ToString());
                throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
            }


            return dataFromChopToBellator;
        }

        /// <summary>
        /// The whole file is read into memory and decrypted to a string by AesEncrypting before
        /// Json.NET parses it. A wrong key and bad JSON are reported with the same message.
        /// </summary>
        internal static T GetDataFromJsonFileWithEncryption<T>(string fPath) where T : class
        {
            T dataFromChopToBellator = default(T);
            try
            {

                dataFromChopToBellator = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(AesEncrypting.DecryptMessageToString(File.ReadAllBytes(fPath)));
            }
            catch (System.Exception e)
            {
                Logger.WriteLog(e.ToString());
                throw new System.Exception("Не удается распознать файл. Возможно, он был выгружен из более старой программы.");
            }


            return dataFromChopToBellator;
        }
    }
}
