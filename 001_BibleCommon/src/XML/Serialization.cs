using System.IO;
using System.Xml.Serialization;

namespace Bible.Common.XML
{
    /// <summary>
    /// Saves objects to XML files and reads them back.
    /// </summary>
    public static class Serialization
    {
        public static void XmlSerialize<T>(T value, string file)
        {
            using (StreamWriter writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the file does not exist.
        /// </summary>
        public static T XmlDeserialize<T>(string file)
        {
            using (StreamReader reader = new StreamReader(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
