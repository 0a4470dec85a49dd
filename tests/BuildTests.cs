using System.IO;
using UnityEngine;
using Xunit;

// Progress saved to PlayerPrefs and loaded back, and the two placement helpers other code may
// call.
public class BuildTests
{
	static string TempPrefs()
	{
		string dir = Path.Combine(Path.GetTempPath(), "buildtests-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "prefs.txt");
	}

	// The game's scene as the example loads it; CGameSave loads in its Awake.
	static CGameSave NewSave(string prefs)
	{
		CGame game = GameScene.Build(GameScene.FindRoot(), prefs);
		StubEngine.Frame();
		return game.gameSave;
	}

	[Fact]
	public void GameSaveKeepsProgressAcrossALaunch()
	{
		string prefs = TempPrefs();
		CGameSave save = NewSave(prefs);
		Assert.Equal(0, save.Gold);
		Assert.Equal(1, save.MusicOn);
		save.Gold = 120;
		save.Gems = 7;
		save.Sensitivity = 2;
		save.RoomStats[1, 3].Beaten = true;
		save.RoomStats[1, 3].Score = 4500;
		save.AreaStats[1].Unlocked = true;
		save.Save();

		// A new launch reads the prefs file written to disk.
		string copy = prefs + ".copy";
		File.Copy(prefs, copy);
		CGameSave loaded = NewSave(copy);
		Assert.Equal(120, loaded.Gold);
		Assert.Equal(7, loaded.Gems);
		Assert.Equal(2, loaded.Sensitivity);
		Assert.True(loaded.RoomStats[1, 3].Beaten);
		Assert.Equal(4500, loaded.RoomStats[1, 3].Score);
		Assert.True(loaded.AreaStats[1].Unlocked);
		Assert.Equal(4500, loaded.AreaStats[1].TotalScore);
	}

	static Camera NewCamera()
	{
		Camera cam = new GameObject("camera").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	[Fact]
	public void ScreenPlacementPutsAnObjectAtItsAnchor()
	{
		StubEngine.Reset();
		NewCamera();
		GameObject obj = new GameObject("badge");
		obj.ScreenPlacement(ScreenPosition.UpperRight);
		// Orthographic size 5 on a 1080x1920 screen: half width 5 * 1080 / 1920.
		Assert.Equal(5f * 1080 / 1920, obj.transform.position.x, 3);
		Assert.Equal(5f, obj.transform.position.y, 3);
		Assert.Equal(0f, obj.transform.position.z, 3);

		obj.transform.ScreenPlacement(ScreenPosition.LowerMiddle, new Vector2(0, 192));
		Assert.Equal(0f, obj.transform.position.x, 3);
		Assert.Equal(-4f, obj.transform.position.y, 3);
	}

	[Fact]
	public void XScaleModifayerScalesToItsShareOfTheScreenWidth()
	{
		StubEngine.Reset();
		NewCamera();
		GameObject holder = new GameObject("holder");
		holder.SetActive(false);
		GameObject obj = new GameObject("logo");
		obj.transform.SetParent(holder.transform);
		Sprite sprite = new Sprite("logo");
		sprite.texture.width = 100;
		sprite.texture.height = 50;
		obj.AddComponent<SpriteRenderer>().sprite = sprite;
		XScaleModifayer scaler = obj.AddComponent<XScaleModifayer>();
		scaler.XMaxSize = 50;
		scaler.calulateStartOnly = true;
		holder.SetActive(true);
		scaler.Calculate();
		// 100 pixels at 100 per unit is 1 unit; the screen is 10 units high, so 192 pixels wide on
		// screen. Half of 1080 is 540, hence 540 / 192.
		Assert.Equal(540f / 192f, obj.transform.localScale.x, 3);

		// scaleDownOnly leaves a narrower object alone.
		scaler.scaleDownOnly = true;
		obj.transform.localScale = Vector3.one;
		scaler.Calculate();
		Assert.Equal(1f, obj.transform.localScale.x, 3);
	}
}
