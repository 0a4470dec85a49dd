using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The level data and the level editor: the editor loads, edits and saves rooms through its own file
// paths (working directory a temp copy of the data), and the game's loaders read every shipped file.
public class EditorTests : IDisposable
{
	readonly string cwd = Directory.GetCurrentDirectory();
	readonly string root = Path.Combine(Path.GetTempPath(), "editortests-" + Path.GetRandomFileName());

	public EditorTests()
	{
		string data = Path.Combine(GameScene.FindRoot(), "Assets/Resources/LevelData");
		foreach (string file in Directory.GetFiles(data, "*.xml", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(root, "Assets/Resources/LevelData", Path.GetRelativePath(data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
	}

	public void Dispose()
	{
		Directory.SetCurrentDirectory(cwd);
		Directory.Delete(root, true);
	}

	// The editor scene with Start run: World0/level001 is open in LOAD mode.
	CEditor Open()
	{
		CEditor editor = EditorScene.Build(root);
		StubEngine.Frame();
		return editor;
	}

	static void Tap(string name) => StubEngine.Click(StubEngine.Find(name));
	static string Shown(string name) => StubEngine.Find(name).GetComponent<SpriteRenderer>().sprite.texture.name;
	static CTile Tile(int column, int row) => StubEngine.Find("tile " + column + " " + row).GetComponent<CTile>();

	[Fact]
	public void LoadShowsPuzzleRoomRogueRoomAndMaze()
	{
		CEditor editor = Open();
		Assert.Equal("editorEntrance", Shown("wall bottom 2"));
		Assert.Equal("editorExit", Shown("wall top 2"));
		Assert.Equal("editorEnemyEasy", Shown("tile 1 2"));
		Assert.Equal("editorBreakable", Shown("tile 3 6"));
		Assert.Equal("editorGem", Shown("tile 2 6"));
		Assert.Equal("editorBlank", Shown("tile 0 0"));
		Assert.Same(Tile(2, 4), editor.CurrentTile);
		Tap("world 4"); // the mazes: nothing in puzzle mode

		// Rogue mode opens world 0's hallVert room; a level button loads the room of its folder.
		Tap("gamemode ROGUE");
		Assert.Equal("editorEntrance", Shown("wall top 2"));
		Assert.Equal("editorExit", Shown("wall bottom 2"));
		Assert.Equal("editorLava", Shown("tile 0 8"));
		Driver.Do("tap deadEndUp/level003");
		Assert.Equal("editorEntrance", Shown("wall top 2"));
		Assert.Equal("editorBlank", Shown("wall bottom 2"));
		Assert.Equal("editorEnemyEasy", Shown("tile 3 6"));

		// World 4 is the mazes; the detail panel shows a cell's entrance and exit flags.
		Tap("world 4");
		Assert.Equal("deadEndDown", Shown("tile 2 3"));
		Assert.Equal("hallVert", Shown("tile 2 4"));
		Assert.Equal("deadEndUp", Shown("tile 2 5"));
		Tap("mode DETAIL");
		Tap("tile 2 3");
		Assert.Equal("checkOn", Shown("check rogueEntrance"));
		Assert.Equal("checkOff", Shown("check rogueExit"));
		Tap("tile 2 5");
		Assert.True(Tile(2, 5).isRogueExit);
		Assert.Equal("checkOn", Shown("check rogueExit"));
		Assert.Equal("checkOff", Shown("check rogueEntrance"));
	}

	[Fact]
	public void EditPaintsTheBrushAndDetailChecksChangeTheTile()
	{
		CEditor editor = Open();
		Tap("mode EDIT");
		Tap("brush editorLava");
		Tap("tile 0 0");
		Assert.Equal("editorLava", Shown("tile 0 0"));
		Assert.Same(Tile(0, 0), editor.CurrentTile);

		// DETAIL selects without painting; each check writes its flag on the selected tile.
		Tap("mode DETAIL");
		Tap("tile 1 2");
		Assert.Equal("editorEnemyEasy", Shown("tile 1 2"));
		Tap("check detailProp05");
		Tap("check enemyTeleports");
		Tap("check warpLeft");
		Tap("check switchable");
		CTile tile = Tile(1, 2);
		Assert.Equal("true", tile.props["detailProp05"]);
		Assert.True(tile.enemyTeleports && tile.playerWarpDirLeft && tile.isSwitchable);
		Assert.False(tile.playerWarpDirUp || tile.allowRandomSpawn);
		Tap("check enemyTeleports");
		Assert.False(tile.enemyTeleports);
		Assert.Equal("checkOff", Shown("check enemyTeleports"));
	}

	[Fact]
	public void SaveWritesTheRoomAndLoadGivesItBack()
	{
		CEditor editor = Open();
		Tap("mode EDIT");
		Tap("brush editorPit");
		Tap("tile 4 8");
		Tap("check detailPropTop");
		Tap("check randomSpawn");
		Tap("brush editorBlank");
		Tap("wall top 2");
		Tap("brush editorExit");
		Tap("wall right 3");
		Tap("mode SAVE");
		string saved = File.ReadAllText(Path.Combine(root, "Assets/Resources/LevelData/World0/level001.xml"));
		Assert.Contains("editorPit", saved);
		Assert.Contains("<level><entrance wall=\"bottom\" index=\"2\" /><exit wall=\"right\" index=\"3\" /><column>", saved);
		StubEngine.Run(1.2f);
		Assert.Equal(CEditor.eEditorMode.EDIT, editor.EditorMode);

		// A fresh editor opens the saved file.
		Open();
		Assert.Equal("editorPit", Shown("tile 4 8"));
		Assert.Equal("editorEnemyEasy", Shown("tile 1 2"));
		Assert.Equal("editorEntrance", Shown("wall bottom 2"));
		Assert.Equal("editorExit", Shown("wall right 3"));
		Assert.Equal("editorBlank", Shown("wall top 2"));
		Assert.Equal("true", Tile(4, 8).props["detailPropTop"]);
		Assert.True(Tile(4, 8).allowRandomSpawn);
		Assert.Equal("false", Tile(4, 7).props["detailPropTop"]);
	}

	[Fact]
	public void ATileWithoutDetailsResetsThem()
	{
		Open();
		Tap("mode DETAIL");
		Tap("tile 3 3");
		Tap("check detailProp16");
		Tap("check rogueRandom");
		Tap("check warpDown");
		Tap("mode LOAD");
		Tap("level001");
		CTile tile = Tile(3, 3);
		Assert.Equal("false", tile.props["detailProp16"]);
		Assert.False(tile.isRogueRandom || tile.playerWarpDirDown);
	}

	static object Private(object obj, string field) => obj.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);

	// Each file's text in every level object of the list in turn, so the loader reads that file
	// whatever name it rolls.
	static void LoadEach(CLevel[] levels, Action load)
	{
		foreach (TextAsset text in Array.ConvertAll(levels, l => l.levelFile))
		{
			foreach (CLevel level in levels)
				level.levelFile = text;
			load();
		}
	}

	[Fact]
	public void GameLoadersReadEveryShippedFile()
	{
		CGame game = GameScene.Build(root, Path.Combine(root, "prefs.txt"));
		StubEngine.Frame();
		// Every room of every area: a missing or unreadable file throws.
		for (int world = 0; world < 4; world++)
			for (int room = 1; room <= 50; room++)
			{
				game.CurrentWorld = world;
				game.CurrentRoom = room;
				game.Load();
				if (room == 1) Assert.Single(game.enemies);
				game.Unload();
			}

		// Every maze name LoadMaze rolls and every room of the types the mazes use are there (the data
		// objects are copies made by CRogueMode).
		CRogueMode rogue = game.RogueMode;
		Transform mazes = (Transform)Private(rogue, "rogueMazeDataObject");
		List<CLevel> mazeLevels = new List<CLevel>(), roomLevels = new List<CLevel>();
		for (int tier = 0; tier < 5; tier++)
			for (int i = 1; i <= 5; i++)
				mazeLevels.Add(mazes.FindChild("maze0" + tier + i).GetComponent<CLevel>());
		// A run's rooms come from the area each maze cell rolls among the selected ones: all four ship.
		foreach (Transform rooms in (Transform[])Private(rogue, "rogueLevelDataObjects"))
			foreach (string type in new[] { "deadEndDown", "hallVert", "deadEndUp" })
				for (int i = 1; i <= 10; i++)
					roomLevels.Add(rooms.FindChild(type).FindChild("level" + i.ToString("000")).GetComponent<CLevel>());

		game.isRogue = true;
		LoadEach(mazeLevels.ToArray(), () =>
		{
			rogue.LoadFirstMaze();
			Assert.True(rogue.currentRogueRoom.isEntrance);
			game.Unload();
		});
		LoadEach(roomLevels.ToArray(), () =>
		{
			rogue.LoadFirstMaze();
			Assert.Contains(true, rogue.currentRogueRoom.doors);
			game.Unload();
		});
	}
}
