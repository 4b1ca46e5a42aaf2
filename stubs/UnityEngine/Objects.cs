// A stand-in for the Unity engine: objects, components, behaviours, coroutines, time and the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Other Object types fail this cast, while Unity's Instantiate also clones them,
			// materials for one.
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			GameObject copy = source.Copy(null);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (original is Component)
				return copy.GetComponent(original.GetType());
			return copy;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return GameObject.Find(type, false).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> All = new List<GameObject>();
		internal List<Component> Components = new List<Component>();
		bool Active = true;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			All.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)Components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public bool activeSelf { get { return Active; } }
		public bool activeInHierarchy { get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag; Unity also sends OnEnable or OnDisable to the object's behaviours
		/// here.
		/// </summary>
		public void SetActive(bool value) { Active = value; }

		public Component AddComponent(Type type)
		{
			return Attach((Component)Activator.CreateInstance(type));
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			Components.Add(c);
			// Awake waits for the next Engine.Frame in this stub, while Unity runs Awake inside
			// AddComponent on an active object.
			if (c is MonoBehaviour)
				Engine.Behaviours.Add((MonoBehaviour)c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return Components.Find(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal static List<Object> Find(Type type, bool inactiveToo)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in All)
				if (inactiveToo || g.activeInHierarchy)
					found.AddRange(g.Components.FindAll(c => type.IsInstanceOfType(c)));
			return found;
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.layer = layer;
			copy.Active = Active;
			copy.transform.Set(transform);
			copy.transform.parent = parent;
			for (int i = 1; i < Components.Count; i++)
				copy.Attach(Components[i].Clone());
			foreach (Transform child in transform)
				child.gameObject.Copy(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		/// <summary>
		/// Shallow: reference fields stay shared with the original, while Unity's Instantiate
		/// copies serialized fields and remaps references inside the copied hierarchy.
		/// </summary>
		internal virtual Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform Parent;
		List<Transform> Children = new List<Transform>();
		/// <summary>
		/// Plain world values with no parent maths, so moving or turning a transform leaves its
		/// children in place, unlike Unity.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return Parent; }
			set
			{
				if (Parent != null)
					Parent.Children.Remove(this);
				Parent = value;
				if (value != null)
					value.Children.Add(this);
			}
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public void Rotate(Vector3 euler) { rotation = rotation * Quaternion.Euler(euler); }
		public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position, new Vector3(0, 1, 0)); }
		/// <summary>
		/// Matches direct children by name only, while Unity's Find also takes slash-separated
		/// paths.
		/// </summary>
		public Transform Find(string childName) { return Children.Find(c => c.name == childName); }
		public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }

		internal void Set(Transform other)
		{
			position = other.position;
			rotation = other.rotation;
			localScale = other.localScale;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator Routine;
		internal MonoBehaviour Owner;
		internal string Name;
		internal bool Done;
		internal object Waiting;
		internal float WakeTime;

		internal void Step()
		{
			if (Done)
				return;
			if (!Routine.MoveNext())
				Done = true;
			else
			{
				Waiting = Routine.Current;
				if (Waiting is WaitForSeconds)
					WakeTime = Time.time + ((WaitForSeconds)Waiting).Seconds;
			}
		}

		internal bool Ready()
		{
			if (Waiting is WaitForSeconds)
				return Time.time >= WakeTime;
			if (Waiting is WWW)
				return ((WWW)Waiting).isDone;
			if (Waiting is Coroutine)
				return ((Coroutine)Waiting).Done;
			return true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool Awoken, Started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Engine.Method(GetType(), methodName);
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			return Begin((IEnumerator)method.Invoke(this, args), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { Routine = routine, Owner = this, Name = methodName };
			Engine.Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) { Engine.Stop(c => c.Owner == this && c.Name == methodName); }
		public void StopAllCoroutines() { Engine.Stop(c => c.Owner == this); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.Invokes.Add(new Engine.Invoke { Owner = this, Name = methodName, Next = Time.time + time, Rate = repeatRate });
		}

		public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.Owner == this && i.Name == methodName); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; set; }
	}

	// The host's side: Awake and Start each new behaviour, then Update, coroutines and InvokeRepeating, a frame at a time.
	public static class Engine
	{
		internal class Invoke
		{
			public MonoBehaviour Owner;
			public string Name;
			public float Next, Rate;
		}

		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		internal static List<Invoke> Invokes = new List<Invoke>();

		internal static MethodInfo Method(Type type, string name)
		{
			return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m != null && m.GetParameters().Length == 0)
				m.Invoke(b, null);
		}

		internal static void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in Coroutines)
				if (which(c))
					c.Done = true;
		}

		public static void Frame()
		{
			WWW.WaitForFrame();
			List<MonoBehaviour> all = new List<MonoBehaviour>(Behaviours);
			foreach (MonoBehaviour b in all)
				if (!b.Awoken)
				{
					b.Awoken = true;
					Call(b, "Awake");
				}
			foreach (MonoBehaviour b in all)
				if (!b.Started)
				{
					b.Started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in all)
				if (b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			// Coroutines keep stepping after their object is deactivated, while Unity stops them
			// then.
			foreach (Coroutine c in Coroutines.ToArray())
				if (!c.Done && c.Ready())
					c.Step();
			Coroutines.RemoveAll(c => c.Done);
			foreach (Invoke i in Invokes.ToArray())
				if (Time.time >= i.Next && Invokes.Contains(i))
				{
					i.Next += i.Rate;
					Call(i.Owner, i.Name);
				}
			Time.time += Time.deltaTime;
		}
	}
}
