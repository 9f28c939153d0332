/*
 * Drives the in-game manual through key presses and clicks, then reads which page images its two
 * page meshes show. Image and LeftPage turn a mesh's shader parameter into a page number, so every
 * assertion rests on the image paths that the manual sets.
 */
using Godot;
using LD60;
using Xunit;

public class ManualTests
{
	/// <summary>
	/// Returns the ResourcePath of the texture_front or texture_back shader parameter, or null when
	/// that parameter is unset, since GetShaderParameter then yields null.
	/// </summary>
	static string Image(Game game, string page, string side) =>
		(((ShaderMaterial)game.Find<Node3D>(page).FindChildByType<MeshInstance3D>().MaterialOverride)
			.GetShaderParameter("texture_" + side) as Resource)?.ResourcePath;

	static int LeftPage(Game game) =>
		int.Parse(Image(game, "Page1", "front").Split('-')[1].Split('.')[0]);

	[Fact]
	public void KeyTogglesAndAClickOnlyOpens()
	{
		var game = Play.Start("press X", "wait 30", "press M");
		var manual = game.Find<ManualViewport>("ManualViewport");
		Assert.True(manual.Visible);

		// A click while the manual is open keeps it shown, still at page 3 after the earlier X.
		game.Do("click 300 300", "wait 30");
		Assert.True(manual.Visible);
		Assert.Equal(3, LeftPage(game));

		game.Do("press M");
		Assert.False(manual.Visible);

		game.Do("click 900 300", "wait 30");
		Assert.True(manual.Visible);
		Assert.Equal(3, LeftPage(game));
	}

	[Fact]
	public void PagesTurnByTwoAndShowTheirImages()
	{
		var game = Play.Start("press X", "wait 23");
		Assert.Equal(1, LeftPage(game));

		game.Do("wait 2");

		Assert.Equal(3, LeftPage(game));
		Assert.Equal("res://manual/pages/page-2.png", Image(game, "Page1", "back"));
		Assert.Equal("res://manual/pages/page-5.png", Image(game, "Page2", "front"));
		Assert.Equal("res://manual/pages/page-4.png", Image(game, "Page2", "back"));
		Assert.All(game.Find<Manual>("Manual").FindChildrenByType<MeshInstance3D>(), mesh => Assert.Equal(2u, mesh.Layers));

		game.Do("press M", "click 500 300", "wait 30");

		Assert.Equal(1, LeftPage(game));
		Assert.Null(Image(game, "Page1", "back"));
	}

	[Fact]
	public void PagesStopAtOneAndSeven()
	{
		var game = Play.Start("press Z", "wait 30");
		Assert.Equal(1, LeftPage(game));

		for (int i = 0; i < 4; i++)
			game.Do("press X", "wait 30");

		Assert.Equal(7, LeftPage(game));
		Assert.Null(Image(game, "Page2", "front"));
	}

	[Fact]
	public void HintsNameTheBoundKeys()
	{
		var game = Play.Start();

		Assert.Equal("Z X to turn pages, M to put it down", game.Find<MetaManual>("MetaManual").Text);
		Assert.Equal("U=1 F=2 J=3 L=4", game.Find<Label>("KeyLabel").Text);
	}
}
