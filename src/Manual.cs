/*
 * Shows a paged manual as a 3D book made of three page meshes: Page1 rests on the left, Page2 on
 * the right, and Page3 is shown only while a page turns. An input action starts a turn by setting
 * animations and textures. _Process then watches the turning page's AnimationPlayer and, once it
 * passes 2.45, shifts currentPageNumber by two and calls UpdatePages to rebuild the resting
 * spread. Riser, TrackedAnimationPlayer and CurrentMovement carry a started turn through to that
 * finish.
 */
using Godot;

public partial class Manual : Node3D
{
	[Export()]
	float AnimSpeed = 6f;
	Node3D Riser;

	/// <summary>
	/// Page number whose image is on the front of the left sheet. It moves in steps of two, so
	/// starting from 1 it takes the values 1, 3, 5 and 7.
	/// </summary>
	int currentPageNumber = 1;
	AnimationPlayer TrackedAnimationPlayer;
	/// <summary>
	/// 1 while turning forward, -1 while turning back and 0 when idle; _Process reads it to decide
	/// which way to change the page number.
	/// </summary>
	int CurrentMovement = 0;
	const int LAST_PAGE = 8;

	public override void _Ready()
	{
		base._Ready();

		foreach (MeshInstance3D child in Util.FindChildrenByType<MeshInstance3D>(this))
		{
			// Puts every mesh of the book on render layer 2 (bitmask value 2), so cameras can show
			// or hide the book through their cull mask.
			child.Layers = 2;
		}

		// Only the page players are sped up. The 2.45 threshold in _Process is measured in
		// animation time, so at the default speed of 6 it passes after about 0.41 s.
		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page1")).SpeedScale = AnimSpeed;
		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page2")).SpeedScale = AnimSpeed;
		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page3")).SpeedScale = AnimSpeed;

		UpdatePages();
	}
	public override void _Input(InputEvent @event)
	{
		base._Input(@event);
		if (@event.IsActionPressed("advance_manual"))
		{
			AdvancePages();
		}

		if (@event.IsActionPressed("retreat_manual"))
		{
			RetreatPages();
		}
	}

	void UpdatePages()
	{
		// Resets any lift that Riser added during a turn back to the resting height.
		Util.FindChildByName<Node3D>(this, "Page1").Position = new Vector3(0, 0.081f, 0);
		Util.FindChildByName<Node3D>(this, "Page2").Position = new Vector3(0, 0.081f, 0);
		Util.FindChildByName<Node3D>(this, "Page3").Position = new Vector3(0, 0.081f, 0);

		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page1")).CurrentAnimation = "LeftSide";
		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page2")).CurrentAnimation = "RightSide";
		Util.FindChildByName<Node3D>(this, "Page3").Visible = false;

		// With currentPageNumber 1, the left sheet shows page-1 on its front (flipped) and page-0
		// on its back, and the right sheet shows page-3 and page-2.
		Util.FindChildByType<MeshInstance3D>(Util.FindChildByName<Node>(this, "Page1")).MaterialOverride = CreatePageMat(ManPageResource(currentPageNumber), ManPageResource(currentPageNumber - 1), true);
		Util.FindChildByType<MeshInstance3D>(Util.FindChildByName<Node>(this, "Page2")).MaterialOverride = CreatePageMat(ManPageResource(currentPageNumber + 2), ManPageResource(currentPageNumber + 1), true);
	}

	string ManPageResource(int idx)
	{
		return $"res://manual/pages/page-{idx}.png";
	}

	public void AdvancePages()
	{
		// Because LAST_PAGE is 8, forward turns start only from pages 1, 3 and 5.
		if (currentPageNumber >= LAST_PAGE - 1) return;

		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page2")).CurrentAnimation = "RightToLeft";
		Riser = Util.FindChildByName<Node3D>(this, "Page2");
		TrackedAnimationPlayer = Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page2"));
		CurrentMovement = 1;

		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page3")).CurrentAnimation = "RightSide";
		// Page3 lies under the turning sheet on the right with the next spread's images (+4 front,
		// +3 back), so they show as Page2 lifts away.
		Util.FindChildByType<MeshInstance3D>(Util.FindChildByName<Node>(this, "Page3")).MaterialOverride = CreatePageMat(ManPageResource(currentPageNumber + 4), ManPageResource(currentPageNumber + 3), false);
		Util.FindChildByName<Node3D>(this, "Page3").Visible = true;
		PlayRandomPaperSound();
	}

	public void RetreatPages()
	{
		if (currentPageNumber <= 1) return;

		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page1")).CurrentAnimation = "LeftToRight";
		Riser = Util.FindChildByName<Node3D>(this, "Page1");
		TrackedAnimationPlayer = Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page1"));
		CurrentMovement = -1;

		Util.FindChildByType<AnimationPlayer>(Util.FindChildByName<Node>(this, "Page3")).CurrentAnimation = "LeftSide";
		// Mirrors AdvancePages on the left side: Page3 carries the previous spread's images, -2 on
		// the front and -1 on the back.
		Util.FindChildByType<MeshInstance3D>(Util.FindChildByName<Node>(this, "Page3")).MaterialOverride = CreatePageMat(ManPageResource(currentPageNumber - 2), ManPageResource(currentPageNumber - 1), true);
		Util.FindChildByName<Node3D>(this, "Page3").Visible = true;
		PlayRandomPaperSound();
	}

	public void PlayRandomPaperSound()
	{
		Util.SpawnOneShotSound($"res://sounds/paper{Util.RandInt(1, 5)}.wav", this, 0f);
	}

	public override void _Process(double delta)
	{
		base._Process(delta);
		if (TrackedAnimationPlayer != null)
		{
			// Finishes a turn. Adding or subtracting 2 keeps currentPageNumber odd, and
			// UpdatePages repaints both sheets and hides Page3. Clearing TrackedAnimationPlayer
			// stops this check and the lift below.
			if (TrackedAnimationPlayer.CurrentAnimationPosition >= 2.45f && CurrentMovement == 1)
			{
				currentPageNumber += 2;
				UpdatePages();
				CurrentMovement = 0;
				TrackedAnimationPlayer = null;
			}
			else if (TrackedAnimationPlayer.CurrentAnimationPosition >= 2.45f && CurrentMovement == -1)
			{
				currentPageNumber -= 2;
				UpdatePages();
				CurrentMovement = 0;
				TrackedAnimationPlayer = null;
			}
		}

		// Raises the turning sheet at 0.5 units per second, up to a height of 0.15, while a turn
		// runs. UpdatePages later puts it back to 0.081.
		if (TrackedAnimationPlayer != null && Riser != null && Riser.Position.Y < 0.15f)
		{
			Riser.Position += Vector3.Up * (float)delta * 0.5f;
		}
	}

	private ShaderMaterial CreatePageMat(string frontURL, string backURL, bool flipFrontHorizontally, bool flipBackHorizontally = false)
	{
		// Duplicate gives each page its own material, so setting parameters here does not change
		// the shared resource that every page loads.
		ShaderMaterial pageMat = (ShaderMaterial)GD.Load<ShaderMaterial>("res://materials/PageMat.tres").Duplicate();
		// A missing image, such as page-0 or a page past the end, leaves that side's texture
		// parameter as it is in the loaded material.
		if (ResourceLoader.Exists(frontURL))
		{
			pageMat.SetShaderParameter("texture_front", GD.Load<Texture2D>(frontURL));
		}

		if (ResourceLoader.Exists(backURL))
		{
			pageMat.SetShaderParameter("texture_back", GD.Load<Texture2D>(backURL));
		}

		pageMat.SetShaderParameter("flip_front_horizontally", flipFrontHorizontally);
		pageMat.SetShaderParameter("flip_back_horizontally", flipBackHorizontally);

		return pageMat;
	}
}
