// Plain stand-in of the Unity engine for building and running the game's scripts on .NET:
// the object model (objects, game objects with components, the transform hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;
		public virtual string name { get => objName; set => objName = value; }

		// Destroyed objects compare equal to null, like in the engine.
		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : (object)a == b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static T Instantiate<T>(T original) where T : Object => (T)StubEngine.Clone(original, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => StubEngine.Clone(original, position, rotation);
		public static void Destroy(Object obj) => StubEngine.destroys.Add(obj);
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine) => StubEngine.StartCoroutine(this, routine);
		public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)StubEngine.Send(this, methodName));
	}

	public class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;
		public Transform transform { get; }

		// A UI object gets a RectTransform by naming it among the types: new GameObject("x", typeof(RectTransform)).
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type xform = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			transform = (Transform)AddComponent(xform);
			StubEngine.objects.Add(this);
			foreach (Type t in components)
				if (t != xform) AddComponent(t);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			// Only Awake is sent when an object becomes active; this stub never sends OnEnable or
			// OnDisable, unlike Unity, which sends them on SetActive and when a component is
			// enabled or disabled.
			active = value;
			StubEngine.Awaken(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			c.go = this;
			comps.Add(c);
			if (transform != null) StubEngine.Awaken(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
				if (c is T t) return t;
			return default;
		}
		public Component GetComponent(string type) => comps.Find(c => c.GetType().Name == type);

		// Active objects only, this one first, then its children depth-first.
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> found)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps)
				if (c is T t) found.Add(t);
			foreach (Transform k in g.transform.kids)
				Collect(k.gameObject, found);
		}
	}

	public class Transform : Component
	{
		internal Transform up;
		internal readonly List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => up; set => SetParent(value); }
		// Keeps the world position, rotation and scale, like the engine.
		public void SetParent(Transform p)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			up?.kids.Remove(this);
			up = p;
			p?.kids.Add(this);
			position = pos;
			rotation = rot;
			localScale = p == null ? scale : new Vector3(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
		}

		public Vector3 position
		{
			get => up == null ? localPosition : up.ToWorld(localPosition);
			set => localPosition = up == null ? value : up.ToLocal(value);
		}
		Vector3 ToWorld(Vector3 v)
		{
			v = localPosition + localRotation * Vector3.Mul(localScale, v);
			return up == null ? v : up.ToWorld(v);
		}
		Vector3 ToLocal(Vector3 v)
		{
			if (up != null) v = up.ToLocal(v);
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Quaternion rotation
		{
			get => up == null ? localRotation : up.rotation * localRotation;
			set => localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value;
		}
		internal Vector3 lossyScale => up == null ? localScale : Vector3.Mul(up.lossyScale, localScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;

		public Transform FindChild(string name) => kids.Find(k => k.name == name);
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public void Rotate(Vector3 euler) => Rotate(euler.x, euler.y, euler.z);
		public void LookAt(Vector3 target)
		{
			Vector3 d = Vector3.Normalize(target - position);
			if (d.magnitude > 0)
				rotation = Quaternion.Euler((float)-Math.Asin(d.y) * Mathf.Rad2Deg, (float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	// Anchors and pivot are taken as centred: the anchored position is the local position.
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
	}
}
