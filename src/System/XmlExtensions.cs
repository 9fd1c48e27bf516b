/*
 * XmlSerializer wrappers that turn an object of the static type T into an XML string and back,
 * using UTF-8 bytes in a MemoryStream in both directions.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace System
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Xml序列化
        /// </summary>
        public static string XmlSerialize<T>(this T obj)
        {
            string outString = string.Empty;
            // The serializer is built for typeof(T), not the runtime type, so a derived instance
            // passed as its base type is not known to it.
            XmlSerializer szr = new XmlSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                szr.Serialize(ms, obj);
                outString = UTF8Encoding.UTF8.GetString(ms.ToArray());
            }
            return outString;

        }
        /// <summary>
        /// Xml反序列化
        /// </summary>
        public static T XmlDeserialize<T>(this string xmlString)
        {
            T t = default(T);
            XmlSerializer szr = new XmlSerializer(typeof(T));
            using (Stream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(xmlString)))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                // Malformed XML or a mismatched root element makes Deserialize throw
                // InvalidOperationException.
                t = (T)szr.Deserialize(reader);
            }
            return t;

        }
    }
}
