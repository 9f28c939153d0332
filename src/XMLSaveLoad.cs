/*
 * Save/load helper for T that uses SaveLoadMetadata as its metadata type.
 */
using System.Buffers.Text;
using System.IO.Compression;
using System.Runtime.Serialization.Json;


public class XMLSaveLoad<T> : XMLSaveLoadGeneric<T, SaveLoadMetadata>
	where T : class, new() { }
