using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns one typed line into what a user does, on the scene built last (the game's CGame, or the
/// editor's CEditor when there is no game):
///   &lt;handler&gt; [arg]      a button click: that public method of CGame (or of a member path such
///                         as RogueMode.uiButtonPlay), the argument converted to its parameter type
///   swipe up|down|left|right   a touch from the screen centre, 400 pixels that way over 5 frames
///   tap &lt;object name&gt;     OnMouseDown on that object as shown (see Shown); or "parent/name"
///   wait &lt;seconds&gt;        steps frames for that long
///   answer RATED|REMIND|DECLINED   presses that button of the open rate dialog
/// A click or a tap is followed by one frame. Returns the state (in a room, with the player's
/// position), the UI texts changed since the last line (copies of one label once), one per line, and
/// the panels and messages (objects named ...Obj) that came up.
/// </summary>
public static class Driver
{
	static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
	static readonly HashSet<GameObject> up = new HashSet<GameObject>();
	static MonoBehaviour last;

	public static string Do(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1].Trim() : null;
		MonoBehaviour scene = (MonoBehaviour)Find<CGame>() ?? Find<CEditor>();
		if (scene != last)
		{
			shown.Clear();
			up.Clear();
		}
		last = scene;
		switch (words[0])
		{
			case "wait":
				StubEngine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "tap":
				StubEngine.Click(Shown(arg) ?? throw new ArgumentException("no shown object " + arg));
				StubEngine.Frame();
				break;
			case "answer":
				(AndroidRateUsPopUp.Last ?? throw new InvalidOperationException("no rate dialog open")).Answer(Enum.Parse<AndroidDialogResult>(arg, true));
				StubEngine.Frame();
				break;
			case "swipe":
				Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
				int dir = Array.IndexOf(new[] { "up", "right", "down", "left" }, arg);
				if (dir < 0) throw new ArgumentException("swipe up|down|left|right");
				Vector2 way = new Vector2(dir % 2 == 1 ? 2 - dir : 0, dir % 2 == 0 ? 1 - dir : 0);
				for (int i = 0; i <= 6; i++)
				{
					Input.SetTouches(new Touch { position = centre + way * 80 * Math.Min(i, 5), phase = i == 0 ? TouchPhase.Began : i < 6 ? TouchPhase.Moved : TouchPhase.Ended });
					StubEngine.Frame();
				}
				Input.SetTouches();
				StubEngine.Frame();
				break;
			default:
				object target = scene;
				string[] path = words[0].Split('.');
				foreach (string member in path.Take(path.Length - 1))
					target = target.GetType().GetField(member)?.GetValue(target) ?? target.GetType().GetProperty(member)?.GetValue(target)
						?? throw new ArgumentException("no member " + member);
				MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == path[^1] && m.GetParameters().Length == (arg == null ? 0 : 1))
					?? throw new ArgumentException("no handler " + words[0]);
				object[] args = method.GetParameters().Select(p => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, arg, true)
					: Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				StubEngine.Frame();
				break;
		}
		return Report(scene);
	}

	static T Find<T>() where T : Component => StubEngine.Objects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

	// An object active in the hierarchy named so, or "parent/name"; of several, the one built last, which
	// lies over the others (the rogue level lists over the puzzle list).
	static GameObject Shown(string name) => StubEngine.Objects.LastOrDefault(g => g.activeInHierarchy && (g.name == name
		|| g.transform.parent != null && g.transform.parent.name + "/" + g.name == name));

	static string Report(MonoBehaviour scene)
	{
		StringBuilder s = new StringBuilder("state " + (scene is CGame game ? game.GameState + (game.GameState >= CGame.eGameState.ENTERING
			? "  player at x " + game.player.transform.position.x.ToString("0.#", CultureInfo.InvariantCulture) + " z " + game.player.transform.position.z.ToString("0.#", CultureInfo.InvariantCulture)
			: "") : ((CEditor)scene).EditorMode.ToString()) + "\n");
		HashSet<string> lines = new HashSet<string>();
		foreach (Text text in StubEngine.Objects.Select(g => g.GetComponent<Text>()).Where(t => t != null))
			if ((shown.TryGetValue(text, out string was) ? was : null) != text.text)
			{
				shown[text] = text.text;
				// Copies of one label (shadows, array entries: name2, name3, name0..) are printed once.
				string entry = "  " + text.name.TrimEnd("0123456789".ToCharArray()) + ": " + text.text?.Replace("\n", "\\n") + "\n";
				if (lines.Add(entry)) s.Append(entry);
			}
		foreach (GameObject g in StubEngine.Objects.Where(g => g.name.EndsWith("Obj")))
			if (!g.activeInHierarchy) up.Remove(g);
			else if (up.Add(g)) s.Append("  shown: " + g.name + "\n");
		return s.ToString();
	}
}
