// Plain stand-in of the Unity engine for building and running the game's scripts on .NET:
// the frame step (StubEngine), time, messages, coroutines, trigger boxes, ray casts, camera, screen and touch input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Drives the scene: tests and the example call these in place of the engine's player loop.
	public static class StubEngine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroys = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static List<Action> later = new List<Action>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static double now, fixedNow;
		static int frame;
		static bool endOfFrame;
		const float FrameTime = 1 / 60f;

		public static IEnumerable<GameObject> Objects => objects;

		// Forgets every object; time to 0, input cleared, no main camera.
		public static void Reset()
		{
			objects.Clear();
			destroys.Clear();
			routines.Clear();
			later.Clear();
			touching.Clear();
			now = fixedNow = 0;
			frame = 0;
			Time.time = Time.deltaTime = 0;
			Time.fixedDeltaTime = 0.02f;
			Input.SetTouches();
		}

		// Runs the action at the start of the next frame, as a plugin's answer comes back from the device.
		public static void Later(Action action) => later.Add(action);

		public static void Frame()
		{
			frame++;
			List<Action> due = later;
			later = new List<Action>();
			due.ForEach(a => a());
			double dt = FrameTime;
			List<MonoBehaviour> live;
			do
			{
				live = Live();
				live.RemoveAll(m => m.started);
				foreach (MonoBehaviour m in live)
					if (Runs(m)) StartOnce(m);
			} while (live.Count > 0);
			while (fixedNow + Time.fixedDeltaTime <= now + dt + 1e-7)
			{
				fixedNow += Time.fixedDeltaTime;
				Time.time = (float)fixedNow;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Triggers();
			}
			now += dt;
			Time.time = (float)now;
			Time.deltaTime = (float)dt;
			Each("Update");
			Resume(false);
			endOfFrame = true;
			Resume(true);
			endOfFrame = false;
			foreach (Object o in destroys.ToArray())
				Kill(o);
			destroys.Clear();
			objects.RemoveAll(g => g.destroyed);
		}

		public static void Run(float seconds)
		{
			double end = now + seconds - 1e-6;
			while (now < end) Frame();
		}

		public static void Click(GameObject go) => SendAll(go, "OnMouseDown");

		// Depth-first over the roots, inactive objects included.
		public static GameObject Find(string name)
		{
			foreach (GameObject g in objects)
			{
				GameObject f = g.transform.parent == null ? Find(g.transform, name) : null;
				if (f != null) return f;
			}
			return null;
		}
		static GameObject Find(Transform t, string name)
		{
			if (t.name == name) return t.gameObject;
			foreach (Transform k in t.kids)
			{
				GameObject f = Find(k, name);
				if (f != null) return f;
			}
			return null;
		}

		// --- messages ---

		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), mi => mi.Name == name);
			return methods[(type, name)] = found;
		}
		internal static object Send(MonoBehaviour m, string name, params object[] args) =>
			Method(m.GetType(), name)?.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);

		static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.go.activeInHierarchy;
		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.comps)
						if (c is MonoBehaviour m && m.enabled) live.Add(m);
			return live;
		}
		static void StartOnce(MonoBehaviour m)
		{
			if (m.started) return;
			m.started = true;
			if (Send(m, "Start") is IEnumerator e) StartCoroutine(m, e);
		}
		static void Each(string message)
		{
			foreach (MonoBehaviour m in Live())
				if (Runs(m))
				{
					StartOnce(m);
					Send(m, message);
				}
		}
		static void SendAll(GameObject go, string message, params object[] args)
		{
			foreach (Component c in go.comps.ToArray())
				if (c is MonoBehaviour m && Runs(m)) Send(m, message, args);
		}

		// Awake on the components of an object that has become active in the hierarchy, and below it.
		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.comps.ToArray())
				if (!c.awoken)
				{
					c.awoken = true;
					if (c is MonoBehaviour m) Send(m, "Awake");
				}
			foreach (Transform k in go.transform.kids.ToArray())
				Awaken(k.gameObject);
		}

		/// <summary>
		/// No OnDestroy message is sent to the components removed here, unlike Unity, which calls
		/// OnDestroy on them.
		/// </summary>
		static void Kill(Object o)
		{
			if (o is GameObject g)
			{
				foreach (Transform k in g.transform.kids.ToArray())
					Kill(k.gameObject);
				g.transform.up?.kids.Remove(g.transform);
				g.comps.ForEach(c => c.destroyed = true);
			}
			else if (o is Component c)
				c.go.comps.Remove(c);
			if (o != null) o.destroyed = true;
		}

		// --- instantiation ---

		// Copies the hierarchy; fields the engine would save (public, of saved types) are copied, others keep
		// the values a new instance gets; references into the original hierarchy point at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
							if (!f.IsInitOnly && Saved(f.FieldType))
								f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			if (position != null)
			{
				copy.transform.localPosition = position.Value;
				copy.transform.localRotation = rotation;
			}
			Awaken(copy);
			return map[original];
		}
		static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
		{
			GameObject c = new GameObject(g.name, g.transform.GetType());
			c.active = false;
			map[g] = c;
			map[g.transform] = c.transform;
			foreach (Component k in g.comps)
				if (k != g.transform)
				{
					Component n = (Component)Activator.CreateInstance(k.GetType());
					n.go = c;
					c.comps.Add(n);
					map[k] = n;
				}
			foreach (Transform k in g.transform.kids)
			{
				Transform n = Copy(k.gameObject, map).transform;
				n.up = c.transform;
				c.transform.kids.Add(n);
			}
			c.active = g.active;
			return c;
		}
		static bool Saved(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsValueType && t.Namespace == "UnityEngine")
			|| (t.IsSZArray && Saved(t.GetElementType()))
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Saved(t.GetGenericArguments()[0]));
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return (object)o != null && map.TryGetValue(o, out Object n) ? n : v;
			if (v is Array a)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}

		// --- coroutines ---

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public object wait;
			public int wake;
		}
		internal static void StartCoroutine(MonoBehaviour m, IEnumerator e)
		{
			Routine r = new Routine { owner = m, routine = e };
			if (Step(r)) routines.Add(r);
		}
		// Runs to the next yield; false when the routine has ended.
		static bool Step(Routine r)
		{
			if (!r.routine.MoveNext()) return false;
			r.wait = r.routine.Current;
			// Any yielded value other than WaitForEndOfFrame wakes on the next frame, with a WWW
			// also held in Resume until it is done, so a WaitForSeconds lasts one frame in this
			// stub, unlike Unity, which waits out its seconds.
			r.wake = frame + (r.wait is WaitForEndOfFrame && !endOfFrame ? 0 : 1);
			return true;
		}
		static void Resume(bool atEndOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!r.owner || !r.owner.go.activeInHierarchy) routines.Remove(r);
				else if (frame >= r.wake && r.wait is WaitForEndOfFrame == atEndOfFrame && (!(r.wait is WWW w) || w.isDone) && !Step(r))
					routines.Remove(r);
			}
		}

		// --- trigger boxes ---

		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.comps)
						if (c is Collider k && k.enabled) list.Add(k);
			return list;
		}
		internal static void Box(Collider c, out Vector3 min, out Vector3 max)
		{
			Vector3 s = Vector3.Mul(c.size, c.transform.lossyScale) / 2, p = c.transform.position;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			min = p - s;
			max = p + s;
		}
		static void Triggers()
		{
			List<Collider> list = Colliders();
			HashSet<(Collider, Collider)> touchingNow = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < list.Count; i++)
			{
				Box(list[i], out Vector3 a0, out Vector3 a1);
				for (int j = i + 1; j < list.Count; j++)
				{
					Box(list[j], out Vector3 b0, out Vector3 b1);
					if (a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z)
						touchingNow.Add((list[i], list[j]));
				}
			}
			foreach ((Collider a, Collider b) in touchingNow)
				Trigger(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider a, Collider b) in touching)
				if (!touchingNow.Contains((a, b))) Trigger(a, b, "OnTriggerExit");
			touching = touchingNow;
		}
		static void Trigger(Collider a, Collider b, string message)
		{
			SendAll(a.go, message, b);
			SendAll(b.go, message, a);
		}
	}

	public static class Time
	{
		public static float time, deltaTime, fixedDeltaTime = 0.02f;
	}

	// A box of `size` (scaled by the object's scale) around the object's position.
	public class Collider : Behaviour
	{
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, Mathf.Infinity);
		// Nearest collider box the ray enters (boxes holding the origin are skipped, as in the engine).
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			float best = maxDistance;
			foreach (Collider c in StubEngine.Colliders())
			{
				StubEngine.Box(c, out Vector3 min, out Vector3 max);
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float o = ray.origin[i], d = ray.direction[i];
					if (d == 0) { if (o < min[i] || o > max[i]) t0 = float.PositiveInfinity; continue; }
					float a = (min[i] - o) / d, b = (max[i] - o) / d;
					t0 = Math.Max(t0, Math.Min(a, b));
					t1 = Math.Min(t1, Math.Max(a, b));
				}
				if (t0 >= 0 && t0 <= t1 && t0 <= best)
				{
					best = t0;
					hit = new RaycastHit { point = ray.origin + ray.direction * t0, collider = c };
				}
			}
			return hit.collider != null;
		}
	}

	// Orthographic: orthographicSize is half the view height in world units.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public TransparencySortMode transparencySortMode;

		// The first enabled camera on an active object, in order of creation.
		public static Camera main
		{
			// Any enabled camera counts in this stub, unlike Unity, which only returns a camera on
			// an object tagged MainCamera.
			get
			{
				foreach (GameObject g in StubEngine.objects)
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled && g.activeInHierarchy) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Every camera is mapped as orthographic here, unlike Unity, where a perspective
			// camera maps the point through its field of view.
			Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * orthographicSize * Screen.width / Screen.height, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 p) => new Ray { origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), direction = transform.forward };
	}

	public enum TransparencySortMode { Orthographic }

	public static class Screen
	{
		/// <summary>
		/// The screen is always 1080 by 1920 in this stub, unlike Unity, where Screen.width and
		/// Screen.height give the real display or window size.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		// Sets the touches read from now on; no arguments means no finger down.
		public static void SetTouches(params Touch[] t) => touches = t;
	}
}
