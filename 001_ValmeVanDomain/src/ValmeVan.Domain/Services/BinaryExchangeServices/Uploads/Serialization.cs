/*
 * Writes an object to a file as JSON, either as plain text through Newtonsoft.Json or as an
 * encrypted byte blob.
 */
using System.IO; 
using Ionic.Zip;
using Newtonsoft.Json;
 
namespace ValmeVan.Domain.Services.BinaryExchangeServices.Uploads {
    public class Serialization {

        /// <summary>
        /// FileMode.Create overwrites any existing file at filePath. The output is compact JSON in
        /// the StreamWriter's default encoding, UTF-8.
        /// </summary>
        public static void SerializeDataToJsonFile(object data, string filePath, bool withEncrypt = false) {
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            using (var streamWriter = new StreamWriter(fileStream)) 
            using (JsonWriter writer = new JsonTextWriter(streamWriter)) { 
                var serializer = new JsonSerializer();  
                serializer.Serialize(writer, data); 
            }
        }
         
        /// <summary>
        /// Produces the same JSON as SerializeDataToJsonFile, but encoded as UTF-16 little-endian
        /// with a byte-order mark, and indented.
        /// </summary>
        public static void SerializeDataToJsonFileUnicode(object data, string filePath, bool withEncrypt = false) {
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            using (var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.Unicode))
            using (JsonWriter writer = new JsonTextWriter(streamWriter)) {
                var serializer = new JsonSerializer();
                //отформатировать json
                writer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, data);
            }
        }
         
        internal static void SerializeDataToJsonFileWithEncryption(object data, string filePath) {
            // The whole JSON string is built in memory first. The bytes returned by
            // AesEncrypting.EncryptMessage then replace any existing file content.
            var bytes = AesEncrypting.EncryptMessage(JsonConvert.SerializeObject(data));
            File.WriteAllBytes(filePath, bytes); 
        }
    }
}
