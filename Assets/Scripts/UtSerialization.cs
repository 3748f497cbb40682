// Turns serialized data bytes (the XML form of the xsd-generated data classes) back into objects.
using System.IO;
using System.Xml.Serialization;

public static class UtSerialization
{
	public static T DeserializeBinary<T>(byte[] inBytes)
	{
		using (MemoryStream stream = new MemoryStream(inBytes))
		{
			return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
		}
	}
}
