// Stand-in for the Unity engine: a plain scene of objects and components, with only the members
// the game's scripts call. It renders, plays and simulates nothing. Engine is the host's entry.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public class HideInInspector : System.Attribute
	{
	}

	public class Object
	{
		public string name;
		internal bool dead;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool a_null = a is null || a.dead, b_null = b is null || b.dead;
			return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Copies the GameObject with its children and components; references inside the original
		/// point at their copies. The copy is placed, put in the scene and woken at once.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var originals = ((GameObject)original).Tree().ToList();
			foreach (var g in originals)
			{
				map[g] = g.MemberwiseClone();
				foreach (var c in g.components)
				{
					var copy = (Component)c.MemberwiseClone();
					if (copy is MonoBehaviour b)
					{
						b.awake = b.started = false;
					}
					map[c] = copy;
				}
			}
			foreach (var o in map.Values.ToList())
			{
				for (var t = o.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(o, Remap(f.GetValue(o), map));
					}
				}
			}
			var root = (GameObject)map[original];
			root.name += "(Clone)";
			root.transform.parent_transform = null;
			var copies = originals.Select(g => (GameObject)map[g]).ToList();
			// The children keep their place on the copy: moved and turned with its root
			var turn = rotation.q * N.Quaternion.Inverse(root.transform.rotation.q);
			foreach (var t in copies.Skip(1).Select(g => g.transform))
			{
				var p = N.Vector3.Transform(t.position.n - root.transform.position.n, turn);
				t.position = new Vector3(position.x + p.X, position.y + p.Y, position.z + p.Z);
				t.rotation = new Quaternion { q = turn * t.rotation.q };
			}
			root.transform.position = position;
			root.transform.rotation = rotation;
			Engine.scene.AddRange(copies);
			foreach (var g in copies.Where(g => g.Live))
			{
				foreach (var b in g.components.OfType<MonoBehaviour>())
				{
					Engine.Wake(b);
				}
			}
			return root;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out var copy) ? copy : o;
			}
			if (value is Object[] objects)
			{
				var array = (Object[])objects.Clone();
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (Object)Remap(array[i], map);
				}
				return array;
			}
			if (value is System.Array other)
			{
				return other.Clone();
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)System.Activator.CreateInstance(value.GetType());
				foreach (var item in list)
				{
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			return value;
		}

		/// <summary>
		/// Destroys a GameObject and its children and takes them out of the scene.
		/// </summary>
		public static void DestroyImmediate(Object obj)
		{
			var go = (GameObject)obj;
			var tree = go.Tree().ToList();
			tree.Where(g => g.Live).ToList().ForEach(g => Engine.Send(g, "OnDisable"));
			foreach (var g in tree)
			{
				g.dead = true;
				g.components.ForEach(c => c.dead = true);
				Engine.scene.Remove(g);
			}
			go.transform.parent = null;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public bool activeSelf => active;
		internal bool Live => active && !dead && (transform.parent == null || transform.parent.gameObject.Live);

		internal IEnumerable<GameObject> Tree()
		{
			return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
		}

		public void SetActive(bool value)
		{
			bool was = Live;
			active = value;
			if (was != Live)
			{
				foreach (var g in Tree().Where(g => g == this || g.active))
				{
					Engine.Send(g, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		/// <summary>
		/// Null public arrays and lists get empty ones, as Unity's serializer gives scene objects.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.GetValue(c) == null))
			{
				if (f.FieldType.IsArray)
				{
					f.SetValue(c, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
				}
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(c, System.Activator.CreateInstance(f.FieldType));
				}
			}
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

		/// <summary>
		/// Itself and its active descendants.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return Tree().Where(g => g == this || g.Live).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name && g.Live);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Renderer renderer => GetComponent<Renderer>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.Euler(Vector3.zero);
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Transform parent_transform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Transform parent
		{
			get => parent_transform;
			set
			{
				parent_transform?.children.Remove(this);
				parent_transform = value;
				value?.children.Add(this);
			}
		}

		public void Rotate(Vector3 euler)
		{
			rotation = rotation * Quaternion.Euler(euler);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var p = N.Vector3.Transform(point.n - position.n, N.Quaternion.Inverse(rotation.q));
			return new Vector3(p.X / localScale.x, p.Y / localScale.y, p.Z / localScale.z);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, centerOfMass;
		public bool isKinematic;

		public Vector3 position
		{
			get => transform.position;
			set => transform.position = value;
		}

		public Quaternion rotation
		{
			get => transform.rotation;
			set => transform.rotation = value;
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>
		/// The host's asset: taken out of the scene, it never wakes and is not updated.
		/// </summary>
		public static void Add(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				Engine.scene.RemoveAll(go.Tree().Contains);
			}
			assets[path] = asset;
		}

		/// <summary>
		/// A host's asset, else Resources/path.txt beside the program as a TextAsset, else a blank
		/// placeholder Resources/path.prefab as a blank GameObject, else null.
		/// </summary>
		public static Object Load(string path)
		{
			if (!assets.ContainsKey(path))
			{
				string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
				if (System.IO.File.Exists(file + ".txt"))
				{
					assets[path] = new TextAsset { name = path, text = System.IO.File.ReadAllText(file + ".txt") };
				}
				else if (System.IO.File.Exists(file + ".prefab"))
				{
					Add(path, new GameObject(System.IO.Path.GetFileName(path)));
				}
			}
			return assets.GetValueOrDefault(path);
		}
	}

	/// <summary>
	/// The host's entry, not Unity API: runs one frame over the active scene objects.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> scene = new List<GameObject>();

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (var b in Behaviours().Where(b => !b.awake))
			{
				Wake(b);
			}
			foreach (var b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (string method in new[] { "Update", "LateUpdate", "OnGUI" })
			{
				foreach (var b in Behaviours())
				{
					if (b.gameObject.Live)
					{
						Call(b, method);
					}
				}
			}
		}

		/// <summary>
		/// Destroys every scene object and sets the clock back, so a test starts from an empty scene.
		/// </summary>
		public static void Clear()
		{
			scene.Where(g => g.transform.parent == null).ToList().ForEach(Object.DestroyImmediate);
			Time.time = 0;
		}

		static List<MonoBehaviour> Behaviours() => scene.Where(g => g.Live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		internal static void Wake(MonoBehaviour b)
		{
			b.awake = true;
			Call(b, "Awake");
			Call(b, "OnEnable");
		}

		internal static void Send(GameObject g, string method)
		{
			g.components.OfType<MonoBehaviour>().Where(b => b.awake).ToList().ForEach(b => Call(b, method));
		}

		static void Call(MonoBehaviour b, string method)
		{
			b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}
	}
}
