/*
 * Saves and loads a value of type T as XML on a stream the caller supplies. FileName is only
 * stored, and Load replaces Data with the deserialized value.
 */
using System.Xml.Serialization;
using System.IO;

namespace ZalriRel
{
	/// <summary>
	/// Trida pro serializaci T pres XML serializer
	/// </summary>
	public class XmlSaveData<T> : ISaveData
	{
		private readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

		public string FileName { get; private set; }
		public T Data { get; set; }

		public XmlSaveData(string fileName)
		{
			FileName = fileName;
		}

		public void Save(Stream stream)
		{
			serializer.Serialize(stream, Data);
		}

		public void Load(Stream stream)
		{
			Data = (T)serializer.Deserialize(stream);
		}
	}
}
