/*
 * Round-trips a Fleet through XMLSaveLoad. Ship is declared by Fleet and Cargo by Ship, and both
 * are reached only through object fields. The test checks that they come back, that Version is
 * kept and that Filename is set to the saved path.
 */
using System.IO;
using System.Runtime.Serialization;
using Xunit;

[DataContract, XMLSaveLoadDependsOn(typeof(Cargo))]
public class Ship
{
	[DataMember] public string Name;
	/// <summary>
	/// Hold is typed object, so Ship names Cargo in its XMLSaveLoadDependsOn.
	/// </summary>
	[DataMember] public object Hold;
}

[DataContract]
public class Cargo
{
	[DataMember] public int Gems;
}

[DataContract, XMLSaveLoadDependsOn(typeof(Ship))]
public class Fleet
{
	[DataMember] public object Flagship;
}

public class SaveLoadTests
{
	[Fact]
	public void ValueAndMetadataComeBackWithTheTypesTheyDependOn()
	{
		var path = Path.GetTempFileName();
		var fleet = new Fleet { Flagship = new Ship { Name = "Gem Runner", Hold = new Cargo { Gems = 7 } } };

		XMLSaveLoad<Fleet>.Save(fleet, path, new SaveLoadMetadata { Version = 3 });
		var (loaded, metadata) = XMLSaveLoad<Fleet>.Load(path);

		var ship = Assert.IsType<Ship>(loaded.Flagship);
		Assert.Equal("Gem Runner", ship.Name);
		Assert.Equal(7, Assert.IsType<Cargo>(ship.Hold).Gems);
		Assert.Equal(3, metadata.Version);
		Assert.Equal(path, metadata.Filename);
	}
}
