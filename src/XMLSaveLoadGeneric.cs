using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

/// <summary>
/// Saves a value with its metadata to one XML file and loads both back. The types named by
/// [XMLSaveLoadDependsOn] on T, and on those types in turn, are known to the serializer.
/// </summary>
public class XMLSaveLoadGeneric<T, M>
	where T : class, new()
	where M : SaveLoadMetadata, new()
{
	public static void Save(T value, string path, M metadata = null)
	{
		using var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true });
		writer.WriteStartElement("SaveLoad");
		new DataContractSerializer(typeof(M)).WriteObject(writer, metadata ?? new M());
		ValueSerializer().WriteObject(writer, value);
		writer.WriteEndElement();
	}

	public static (T, M) Load(string path)
	{
		using var reader = XmlReader.Create(path);
		reader.ReadStartElement("SaveLoad");
		var metadata = (M)new DataContractSerializer(typeof(M)).ReadObject(reader);
		metadata.Filename = path;
		return ((T)ValueSerializer().ReadObject(reader), metadata);
	}

	private static DataContractSerializer ValueSerializer()
	{
		var knownTypes = new HashSet<Type>();
		var pending = new Stack<Type>();
		pending.Push(typeof(T));
		while (pending.Count > 0)
		{
			foreach (var dependency in pending.Pop().GetCustomAttribute<XMLSaveLoadDependsOn>()?.Types ?? Type.EmptyTypes)
			{
				if (knownTypes.Add(dependency))
					pending.Push(dependency);
			}
		}
		return new DataContractSerializer(typeof(T), knownTypes);
	}
}
