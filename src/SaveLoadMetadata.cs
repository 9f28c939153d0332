/*
 * Serializable save metadata that carries a version number and a filename.
 */
using System;
using System.Runtime.Serialization;

[DataContract]
public class SaveLoadMetadata {
	[DataMember(EmitDefaultValue = false)]
	public int Version;

	[DataMember(EmitDefaultValue = false)]
	public string Filename;
}
