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
            var binaryFormatter = new BinaryFormatter();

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
