// Stand-in for the CoreT library (not in the tree and not served by the package registry), written for this
// project: an object to an XML string and back, with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace CoreT
{
    public static class TXmlUtility
    {
        public static string Obj2XmlStr(object obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlStr2Obj<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
