using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part for the game scene: makes the scene's objects as the engine would load them.
/// Every inspector reference the code reads gets a blank placeholder of its type (one generic
/// filler over the public fields), with the components and named children the code fetches from it;
/// prefabs (fields named pfb*) hang under an inactive holder, so only their clones run.
/// The room grid: tiles 4 units apart (CGame.tiles); the walls sit one tile outside it, turned to
/// face into the room, each with its spawn there, its triggerExit box there and its triggerEnter
/// box on the first tile inside. Trigger boxes: walls 4 units, everything else 2.
/// </summary>
public static class GameScene
{
	// Components the code fetches from a placeholder, by field name or by component type name
	// ('*' matches anything).
	static readonly Dictionary<string, Type[]> Parts = new Dictionary<string, Type[]>
	{
		["uiStatsObj"] = new[] { typeof(CMenuRoomStats) },
		["uiRoomSummaryObj"] = new[] { typeof(CMenuRoomSummary) },
		["uiRogueSpellGetObj"] = new[] { typeof(CRogueSpellGet) },
		["uiRogueSpellSelectObj"] = new[] { typeof(CRogueSpellSelect) },
		["pfbUiMapRoom"] = new[] { typeof(CMapRoom) },
		["pfbUiHudMsg"] = new[] { typeof(CHudMsg) },
		["pfbUiHudPopup"] = new[] { typeof(CHudPopup) },
		["pfbFlash"] = new[] { typeof(CFlash) },
		["pfbIceFlash"] = new[] { typeof(CFlash) },
		["pfbSplash"] = new[] { typeof(CFlash) },
		["pfbWarpFx"] = new[] { typeof(CWarpFX) },
		["pfb*Gibs*"] = new[] { typeof(CGibTosser) },
		["pfb*Gib"] = new[] { typeof(CUiGib) },
		["pfbRewardGem"] = new[] { typeof(CUiGib) },
		["pfbSpell"] = new[] { typeof(CRogueSpell) },
		["uiStatus"] = new[] { typeof(CStatus) },
		["pfbStatus"] = new[] { typeof(CStatus) },
		["statusXform"] = new[] { typeof(CStatus) },
		["pfbTileGround"] = new[] { typeof(CFloor) },
		["ground"] = new[] { typeof(CFloor) },
		["pfbTileBlock"] = new[] { typeof(CWall) },
		["pfbWall*"] = new[] { typeof(CWall) },
		["pfbTileHazard"] = new[] { typeof(CHazard) },
		["pfbTilePit"] = new[] { typeof(CPit) },
		["pfb*IceHole"] = new[] { typeof(CIcePit) },
		["pfbTileIceCracked"] = new[] { typeof(CIceCracked) },
		["pfbTileIceSlick"] = new[] { typeof(CIceSlick) },
		["pfbTileIceDrop"] = new[] { typeof(CIceDrop) },
		["pfbTileGadgetSpikes"] = new[] { typeof(CGadgetSpikes) },
		["pfbTileGadgetSwitch"] = new[] { typeof(CGadgetSwitch), typeof(CPickup) },
		["pfbPickup*"] = new[] { typeof(CPickup) },
		["pfbLoot*"] = new[] { typeof(CPickup) },
		["pfbMazeExit"] = new[] { typeof(CPickup) },
		["pfbBreakable*"] = new[] { typeof(CBreakable) },
		["pfbEnemy*"] = new[] { typeof(CEnemy) },
		["pfbProjectile"] = new[] { typeof(CProjectile) },
		["pfbArrow"] = new[] { typeof(CProjectile) },
		["pfbAxe"] = new[] { typeof(CProjectile) },
		["pfbPulse"] = new[] { typeof(CProjectile) },
		["pfbRocket"] = new[] { typeof(CGadgetRocket) },
		["pfbLitter*"] = new[] { typeof(CLitter) },
		["triggerEnter"] = new[] { typeof(triggerEnter) },
		["triggerExit"] = new[] { typeof(triggerExit) },
		["bgObject"] = new[] { typeof(Image) },
		["star*FadeObj"] = new[] { typeof(Image) },
		["summaryContinueObj"] = new[] { typeof(Button) },
		["exitUI"] = new[] { typeof(SpriteRenderer) },
		["sprite*"] = new[] { typeof(SpriteRenderer) },
		["Button"] = new[] { typeof(Image) },
		["CPerk"] = new[] { typeof(Image) },
		["CUiGib"] = new[] { typeof(Image) },
		["CFlash"] = new[] { typeof(SpriteRenderer) },
		["CFloor"] = new[] { typeof(SpriteRenderer) },
		["CGib"] = new[] { typeof(SpriteRenderer) },
	};

	// Types whose objects the game's triggers rely on: they get a Collider box.
	static readonly string[] Solid = { "CPlayer", "CWall", "triggerEnter", "triggerExit", "CEnemy", "CPickup", "CBreakable", "CHazard", "CPit",
		"CIcePit", "CIceCracked", "CIceSlick", "CIceDrop", "CGadgetSpikes", "CGadgetSwitch", "CProjectile", "CGadgetRocket" };

	// Children the code finds by name (FindChild), by field name.
	static readonly Dictionary<string, (string[] names, Type[] types)> Kids = new Dictionary<string, (string[], Type[])>
	{
		["uiMapRoomsParentXform"] = (Enumerable.Range(1, 50).Select(i => "room" + i.ToString("000")).ToArray(), new Type[0]),
		["buttons*"] = (new[] { "previous", "next", "nextGreen" }, new[] { typeof(Image) }),
		["floorTop*"] = (new[] { "floor" }, new[] { typeof(SpriteRenderer) }),
		["pfbTurret*"] = (new[] { "turret" }, new[] { typeof(CTurret) }),
	};

	// Array lengths other than the default of 4: where the code indexes past it, and the lotto's 3 shields.
	static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
	{
		["wallTop"] = 5, ["wallBottom"] = 5, ["wallLeft"] = 9, ["wallRight"] = 9, ["pfbProps"] = 16,
		["perks"] = (int)CRogueRankUp.ePerkType.NUM_PERKS, ["numbers"] = 10, ["shields"] = 3, ["selected"] = 3, ["hudPerks"] = 18,
	};

	// Fields a prefab leaves empty: which of axe, arrow or pulse is set picks a projectile's kind.
	static readonly Dictionary<string, string[]> Unset = new Dictionary<string, string[]>
	{
		["pfbAxe"] = new[] { "arrow", "pulse", "ring1", "ring2" }, ["pfbArrow"] = new[] { "axe", "pulse", "ring1", "ring2" },
		["pfbPulse"] = new[] { "axe", "arrow" }, ["pfbProjectile"] = new[] { "axe", "arrow", "pulse", "ring1", "ring2" },
	};

	// Placeholders the scene holds inactive until the code shows them.
	static readonly string[] Hidden = { "ui*Obj", "redeemCode*Obj", "triggerEnter", "triggerExit", "ground", "exitUI", "snowObjs*", "statusXform" };

	static Transform holder;
	static Dictionary<Type, Component> singles;

	/// <summary>
	/// Resets the engine stand-in and builds the game scene from the level data under `root`
	/// (Assets/Resources/LevelData). Progress is kept in PlayerPrefs at `prefs`, by default
	/// root/example-prefs/playerprefs.txt; tests pass a file of their own. Returns the CGame with
	/// Awake run; the first StubEngine.Frame() runs Start (the splash), about 2 s more reach MAIN.
	/// </summary>
	public static CGame Build(string root, string prefs = null)
	{
		StubEngine.Reset();
		// The services start fresh with each scene: no listeners left from an earlier scene, nothing
		// shown, bought or submitted.
		Everyplay.Reset();
		GooglePlayConnection.Reset();
		AndroidInAppPurchaseManager.Reset();
		Heyzap.HZVideoAd.Ads.Reset();
		Heyzap.HZIncentivizedAd.Ads.Reset();
		AndroidSocialGate.Reset();
		InternetReachabilityVerifier.Instance = new InternetReachabilityVerifier();
		PlayerPrefs.FilePath = prefs ?? Path.Combine(root, "example-prefs", "playerprefs.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)));
		holder = new GameObject("prefabs").transform;
		holder.gameObject.SetActive(false);
		singles = new Dictionary<Type, Component>();

		GameObject scene = new GameObject("game");
		scene.SetActive(false);
		foreach (Type t in new[] { typeof(CGame), typeof(CGameSave), typeof(CSoundManager), typeof(CSimpleMusicManager), typeof(CRoomAssetManager),
			typeof(CRogueMode), typeof(CServMan), typeof(CWebCom) })
			singles[t] = Add(scene, t);
		CGame game = (CGame)singles[typeof(CGame)];
		CRogueMode rogue = game.GetComponent<CRogueMode>();
		string data = Path.Combine(root, "Assets", "Resources", "LevelData");
		game.pfbLevelDataObjects = Enumerable.Range(0, 4).Select(w => Data("pfbLevelDataObjects" + w, Path.Combine(data, "World" + w), holder)).ToArray();
		rogue.pfbRogueMazeDataObject = Data("pfbRogueMazeDataObject", Path.Combine(data, "Rogue", "Mazes"), holder);
		rogue.pfbRogueLevelDataObjects = Enumerable.Range(0, 4).Select(w => Data("pfbRogueLevelDataObjects" + w, Path.Combine(data, "Rogue", "World" + w), holder)).ToArray();
		foreach (Component c in singles.Values.ToArray())
			Fill(c, null);

		// Walls one tile outside the grid, facing in: top, right, bottom, left.
		CWall[][] sides = { game.wallTop, game.wallRight, game.wallBottom, game.wallLeft };
		for (int s = 0; s < 4; s++)
			for (int i = 0; i < sides[s].Length; i++)
			{
				Transform wall = sides[s][i].transform;
				wall.position = s % 2 == 0 ? new Vector3(-8 + 4 * i, 0, s == 0 ? 20 : -20) : new Vector3(s == 1 ? 12 : -12, 0, 16 - 4 * i);
				wall.rotation = Quaternion.Euler(0, 180 + 90 * s, 0);
				sides[s][i].triggerEnter.transform.localPosition = Vector3.forward * 4;
			}
		game.player.transform.position = new Vector3(0, 0, -40);
		game.gameCamera.transform.position = new Vector3(0, 40, 0);
		game.gameCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
		game.gameCamera.orthographicSize = 20;
		// The map's touch surface, which ScrollMap casts the finger's ray onto; above the room, it
		// touches nothing there.
		GameObject surface = New("mapTouchSurface", game.uiMapObj.transform);
		surface.transform.position = new Vector3(0, 20, 0);
		surface.AddComponent<Collider>().size = new Vector3(24, 1, 40);
		scene.SetActive(true);
		return game;
	}

	/// <summary>The folder holding Assets/Resources/LevelData (the repo root), upwards from the working
	/// directory or the program's directory.</summary>
	public static string FindRoot()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources", "LevelData")))
					return d.FullName;
		throw new DirectoryNotFoundException("no Assets/Resources/LevelData above " + Directory.GetCurrentDirectory());
	}

	// A level data object: a child per subfolder, and per XML file a child with a CLevel holding it.
	static GameObject Data(string name, string dir, Transform parent)
	{
		GameObject g = New(name, parent);
		if (!Directory.Exists(dir)) return g;
		foreach (string sub in Directory.GetDirectories(dir).OrderBy(d => d))
			Data(Path.GetFileName(sub), sub, g.transform);
		foreach (string file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f))
			New(Path.GetFileNameWithoutExtension(file), g.transform).AddComponent<CLevel>().levelFile = new TextAsset(File.ReadAllText(file));
		return g;
	}

	static GameObject New(string name, Transform parent)
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.SetParent(parent);
		return g;
	}

	static bool Match(string key, string name) => Regex.IsMatch(name, "^" + Regex.Escape(key).Replace("\\*", ".*") + "$");
	static IEnumerable<T> Find<T>(IEnumerable<KeyValuePair<string, T>> table, string name) => table.Where(p => Match(p.Key, name)).Select(p => p.Value);

	// Fills the component's null public fields (those the inspector shows) with blank placeholders;
	// on a prefab's own components, enum fields take the member its name ends with (pfbEnemyHard: HARD).
	static void Fill(Component c, string prefab)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly || (prefab != null && Unset.TryGetValue(prefab, out string[] unset) && unset.Contains(f.Name))) continue;
			if (f.FieldType.IsEnum && prefab != null)
			{
				string[] names = Enum.GetNames(f.FieldType);
				string key = prefab.ToUpper(), last = Regex.Match(prefab, "[A-Z][a-z]*[0-9]*$").Value.ToUpper();
				string member = names.OrderByDescending(n => n.Length).FirstOrDefault(n => key.EndsWith(n.Replace("_", ""))) ?? names.FirstOrDefault(n => last != "" && n.EndsWith(last));
				if (member != null) f.SetValue(c, Enum.Parse(f.FieldType, member));
			}
			else if (f.GetValue(c) == null)
				f.SetValue(c, Blank(f.FieldType, f.Name, c.transform));
		}
	}

	static object Blank(Type t, string name, Transform parent, bool shared = true)
	{
		if (t == typeof(string)) return "";
		if (t == typeof(Sprite)) return new Sprite(name);
		if (t == typeof(AudioClip)) return new AudioClip { name = name };
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
		if (t.IsArray && t.GetArrayRank() == 1)
		{
			Type e = t.GetElementType();
			if (!e.IsValueType && !typeof(UnityEngine.Object).IsAssignableFrom(e)) return null;
			Array a = Array.CreateInstance(e, Lengths.TryGetValue(name, out int n) ? n : 4);
			if (!e.IsValueType)
				for (int i = 0; i < a.Length; i++) a.SetValue(Blank(e, name + i, parent, false), i);
			return a;
		}
		if (t == typeof(GameObject)) return Make(name, parent, null).gameObject;
		if (typeof(Transform).IsAssignableFrom(t)) return Make(name, parent, null).transform;
		// A scene's one CGame, CRogueSpellGet, ... is shared by every field of its type.
		if (typeof(Component).IsAssignableFrom(t))
			return shared && singles.TryGetValue(t, out Component c) ? c : Make(name, parent, t).gameObject.GetComponent(t.Name);
		return null;
	}

	// A placeholder object with the components the code fetches from it, filled in turn.
	static Transform Make(string name, Transform parent, Type type)
	{
		bool prefab = name.StartsWith("pfb") || name == "uiStatus";
		GameObject g = New(name, prefab ? holder : parent);
		List<Type> types = Find(Parts, name).SelectMany(p => p).Prepend(type).Where(t => t != null).ToList();
		List<Component> added = new List<Component>();
		for (int i = 0; i < types.Count; i++)
		{
			if (g.GetComponent(types[i].Name) != null) continue;
			added.Add(Add(g, types[i]));
			types.AddRange(Find(Parts, types[i].Name).SelectMany(p => p));
			if (Solid.Contains(types[i].Name) && g.GetComponent<Collider>() == null)
				g.AddComponent<Collider>().size = Vector3.one * (types[i] == typeof(CWall) ? 4 : 2);
		}
		foreach ((string[] names, Type[] kinds) in Find(Kids, name))
			foreach (GameObject kid in names.Select(n => New(n, g.transform)).ToList())
				added.AddRange(kinds.Select(k => Add(kid, k)));
		bool inPrefab = false;
		for (Transform p = g.transform; p != null; p = p.parent) inPrefab |= p == holder;
		foreach (Component c in added.Where(c => c.GetType().Assembly == typeof(CGame).Assembly))
		{
			if (!inPrefab) singles.TryAdd(c.GetType(), c);
			Fill(c, c.gameObject == g && prefab ? name : null);
		}
		if (Hidden.Any(h => Match(h, name))) g.SetActive(false);
		return g.transform;
	}

	static readonly MethodInfo AddT = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
	static Component Add(GameObject g, Type t) => (Component)AddT.MakeGenericMethod(t).Invoke(g, null);
}
