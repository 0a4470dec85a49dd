using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The level editor's scene as the engine would load it: CEditor with its 5x9 tile grid, door walls,
/// sprites, detail checkboxes, brush, mode, world and game mode buttons and the level lists. Every
/// clickable is named for `tap`: "tile 2 4", "brush editorBlock", "mode SAVE", "check detailProp01",
/// "check rogueEntrance", "world 4", "gamemode ROGUE", and the level buttons by room ("level001",
/// "maze001"; a rogue room's folder is its parent), the door slots by wall ("wall top 2").
/// </summary>
public static class EditorScene
{
	const string Data = "Assets/Resources/LevelData/";

	// Working directory becomes root (the editor's paths are relative). Awake has run; the first
	// StubEngine.Frame() runs Start, which opens World0/level001.
	public static CEditor Build(string root)
	{
		StubEngine.Reset();
		Directory.SetCurrentDirectory(root);
		GameObject editorObj = new GameObject("editor");
		editorObj.SetActive(false);
		CEditor editor = editorObj.AddComponent<CEditor>();
		foreach (FieldInfo f in typeof(CEditor).GetFields())
		{
			if (f.FieldType == typeof(Transform))
			{
				f.SetValue(editor, new GameObject(f.Name).transform);
			}
			else if (f.FieldType == typeof(Sprite))
			{
				// GetSprite reads the maze pieces by short names ("deadEndUp"), the rest by field name.
				string name = Regex.IsMatch(f.Name, "^editor(Corner|DeadEnd|Hall|T[A-Z])") ? char.ToLower(f.Name[6]) + f.Name.Substring(7) : f.Name;
				Sprite sprite = new Sprite(name);
				f.SetValue(editor, sprite);
				Make<CBrushButton>("brush " + name, sprite).editor = editor;
			}
		}

		for (int c = 0; c < 5; c++)
		{
			SpriteRenderer[] column = new SpriteRenderer[9];
			for (int r = 0; r < 9; r++)
			{
				CTile tile = Make<CTile>("tile " + c + " " + r, editor.editorBlank, new Vector3(c, -r, 0));
				tile.editor = editor;
				column[r] = tile.GetComponent<SpriteRenderer>();
			}
			typeof(CEditor).GetField("column" + c).SetValue(editor, column);
		}
		editor.wallTop = Wall("top", 5, editor);
		editor.wallBottom = Wall("bottom", 5, editor);
		editor.wallLeft = Wall("left", 9, editor);
		editor.wallRight = Wall("right", 9, editor);

		Sprite on = new Sprite("checkOn"), off = new Sprite("checkOff");
		editor.props = new CProp[16];
		for (int i = 0; i < 16; i++)
		{
			editor.props[i] = Prop("detailProp" + (i + 1).ToString("00"), editor, on, off);
		}
		editor.propTop = Prop("detailPropTop", editor, on, off);
		editor.propBottom = Prop("detailPropBottom", editor, on, off);
		editor.propLeft = Prop("detailPropLeft", editor, on, off);
		editor.propRight = Prop("detailPropRight", editor, on, off);
		editor.randomSpawn = Check<CRandomSpawn>("randomSpawn", editor, on, off);
		editor.switchable = Check<CSwitchable>("switchable", editor, on, off);
		editor.rogueRandom = Check<CRogueRandom>("rogueRandom", editor, on, off);
		editor.rogueEntrance = Check<CRogueDoor>("rogueEntrance", editor, on, off);
		editor.rogueEntrance.isEntrance = true;
		editor.rogueExit = Check<CRogueDoor>("rogueExit", editor, on, off);
		editor.enemyTeleports = Check<CEnemyTeleports>("enemyTeleports", editor, on, off);
		(editor.playerWarpUp = Check<CPlayerWarpDir>("warpUp", editor, on, off)).dirUp = true;
		(editor.playerWarpDown = Check<CPlayerWarpDir>("warpDown", editor, on, off)).dirDown = true;
		(editor.playerWarpLeft = Check<CPlayerWarpDir>("warpLeft", editor, on, off)).dirLeft = true;
		(editor.playerWarpRight = Check<CPlayerWarpDir>("warpRight", editor, on, off)).dirRight = true;

		foreach (CEditor.eEditorMode mode in System.Enum.GetValues(typeof(CEditor.eEditorMode)))
		{
			CModeButton button = Make<CModeButton>("mode " + mode, null);
			button.editor = editor;
			button.mode = mode;
			if (mode == CEditor.eEditorMode.EDIT)
			{
				editor.actionEdit = button.transform;
			}
		}

		// Level lists: the puzzle rooms (one list for every area), and per rogue world its room folders,
		// the mazes last (world 4).
		Transform puzzleLevels = Levels("puzzle levels", Data + "World0", editor);
		GameObject rogueLevelsRoot = new GameObject("rogue levels");
		GameObject[] rogueLevels = new GameObject[5];
		for (int w = 0; w < 5; w++)
		{
			rogueLevels[w] = w < 4 ? new GameObject("rogue world " + w) : Levels("mazes", Data + "Rogue/Mazes", editor).gameObject;
			rogueLevels[w].transform.SetParent(rogueLevelsRoot.transform);
			string folder = Data + "Rogue/World" + w;
			if (w < 4 && Directory.Exists(folder))
			{
				foreach (string type in Directory.GetDirectories(folder))
				{
					Levels(Path.GetFileName(type), type, editor).SetParent(rogueLevels[w].transform);
				}
			}
		}

		CControl[] controls = { Make<CControl>("control up", null), Make<CControl>("control down", null) };
		controls[0].step = Vector3.up;
		controls[1].step = new Vector3(0, -1, 0);
		CWorldSelect[] worlds = new CWorldSelect[5];
		CGameModeSelect[] gameModes = { Make<CGameModeSelect>("gamemode PUZZLE", null), Make<CGameModeSelect>("gamemode ROGUE", null) };
		for (int w = 0; w < 5; w++)
		{
			worlds[w] = Make<CWorldSelect>("world " + w, null, new Vector3(w, 2, 0));
			worlds[w].editor = editor;
			worlds[w].worldIndex = w;
			worlds[w].gameModeSelect = gameModes[0];
		}
		foreach (CControl control in controls)
		{
			control.editor = editor;
			control.levelsRoot = puzzleLevels;
		}
		Transform gameModeHighlight = new GameObject("gamemode highlight").transform;
		foreach (CGameModeSelect select in gameModes)
		{
			select.levelEditor = editor;
			select.gameMode = select.name.EndsWith("ROGUE") ? CEditor.eEditorGameMode.ROGUE : CEditor.eEditorGameMode.PUZZLE;
			select.worldSelectButtons = worlds;
			select.controls = controls;
			select.rogueLevelsRoot = rogueLevelsRoot;
			select.rogueLevels = rogueLevels;
			select.highlight = gameModeHighlight;
		}

		editorObj.SetActive(true);
		return editor;
	}

	static T Make<T>(string name, Sprite sprite, Vector3 position = default) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		if (sprite != null)
		{
			go.AddComponent<SpriteRenderer>().sprite = sprite;
		}
		return go.AddComponent<T>();
	}

	// A door slot clicks as a grid tile does: painted with the entrance or exit brush, it is that door.
	static SpriteRenderer[] Wall(string side, int length, CEditor editor)
	{
		SpriteRenderer[] wall = new SpriteRenderer[length];
		for (int i = 0; i < length; i++)
		{
			CTile slot = Make<CTile>("wall " + side + " " + i, editor.editorBlank);
			slot.editor = editor;
			slot.ResetDetails();
			wall[i] = slot.GetComponent<SpriteRenderer>();
		}
		return wall;
	}

	// A detail checkbox: editor, checkOn and checkOff are fields of each checkbox class.
	static T Check<T>(string name, CEditor editor, Sprite on, Sprite off) where T : Component
	{
		T check = Make<T>("check " + name, off);
		typeof(T).GetField("editor").SetValue(check, editor);
		typeof(T).GetField("checkOn").SetValue(check, on);
		typeof(T).GetField("checkOff").SetValue(check, off);
		return check;
	}

	static CProp Prop(string propName, CEditor editor, Sprite on, Sprite off)
	{
		CProp prop = Check<CProp>(propName, editor, on, off);
		prop.propName = propName;
		return prop;
	}

	// A list of level buttons named after the files of a folder (CLevel loads the room of its name).
	static Transform Levels(string name, string folder, CEditor editor)
	{
		Transform list = new GameObject(name).transform;
		string[] files = Directory.GetFiles(folder, "*.xml");
		System.Array.Sort(files);
		for (int i = 0; i < files.Length; i++)
		{
			CLevel level = Make<CLevel>(Path.GetFileNameWithoutExtension(files[i]), null, new Vector3(0, -i, 0));
			level.editor = editor;
			level.index = i;
			level.transform.SetParent(list);
		}
		return list;
	}
}
