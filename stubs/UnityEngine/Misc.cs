// Plain stand-in of the Unity engine for building and running the game's scripts on .NET:
// assets, renderers, audio, animation, saved preferences, web requests and logging. Nothing is drawn or played.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class HideInInspector : System.Attribute { }

	public class WaitForEndOfFrame { }

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public class Canvas : Behaviour { }

	// Made with the name of its texture, as a sprite imported from a picture of that name.
	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
			texture = new Texture2D(0, 0, TextureFormat.RGB24, false) { name = name };
		}
		public Texture2D texture { get; }
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		// Nothing is rendered, so there are no screen pixels to read.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes => Encoding.UTF8.GetBytes(text);
	}

	public class AudioClip : Object { }

	// Plays nothing: a source is playing from Play until Stop or Pause.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public int timeSamples { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
	}

	// Play sets the state that GetCurrentAnimatorStateInfo reports; there are no transitions.
	public class Animator : Behaviour
	{
		string state;
		public void Play(string stateName) => state = stateName;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(state);
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public bool IsName(string name) => name == state;
	}

	// Values live in memory; Save writes them to FilePath, one "key<TAB>type<TAB>value" line each.
	// They are read from the file at first use and whenever FilePath has changed.
	public static class PlayerPrefs
	{
		public static string FilePath = "playerprefs.txt";
		static string loadedFrom;
		static Dictionary<string, object> values;
		static Dictionary<string, object> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] f = line.Split('\t', 3);
							values[f[0]] = f[1] == "i" ? int.Parse(f[2], CultureInfo.InvariantCulture) : f[1] == "f" ? float.Parse(f[2], CultureInfo.InvariantCulture) : f[2];
						}
				}
				return values;
			}
		}
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();
		public static void Save() => File.WriteAllLines(FilePath, Values.Select(p =>
			p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
	}

	// A real HTTP GET; a coroutine that yields it resumes once it is done. bytes is empty on failure.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> get;
		public WWW(string url) { get = http.GetByteArrayAsync(url); }
		public bool isDone => get.IsCompleted;
		public byte[] bytes => get.IsCompletedSuccessfully ? get.Result : new byte[0];
	}
}
