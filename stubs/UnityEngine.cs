// A plain stand-in for the Unity engine, which cannot run here: only the members that src/ calls, and
// the few the host needs to drive them (Engine.Frame is the player loop; the host sets Input, Screen,
// Application and the colliders' screen rectangles). There is no 3D scene, renderer, audio or physics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>Wakes the object it is given and returns it: no copy is made.</summary>
		public static Object Instantiate(Object original)
		{
			Engine.Wake(original as GameObject);
			return original;
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class GameObject : Object
	{
		public readonly List<GameObject> children = new List<GameObject>();
		readonly List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;

		public GameObject(string name, params GameObject[] children)
		{
			this.name = name;
			this.children.AddRange(children);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		/// <summary>No Awake here: the host sets the fields first, as a prefab holds them.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found)
					return found;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < children.Count; i++)
				found = children[i].GetComponentInChildren<T>();
			return found;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject gameObject in Engine.Live())
			{
				if (gameObject.name == name)
					return gameObject;
			}
			return null;
		}

		/// <summary>Calls the named method on each behaviour of this object, as the hosting page does.</summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in Components())
				Engine.Call(component, methodName, value);
		}

		internal IEnumerable<Component> Components()
		{
			return components.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component
	{
		public void Invoke(string methodName, float time)
		{
			Engine.Schedule(this, methodName, Time.time + time);
		}
	}

	/// <summary>The host's side of the engine: what Unity does between the scripts' calls.</summary>
	public static class Engine
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<(float due, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();

		internal static IEnumerable<GameObject> Live()
		{
			return live.ToArray();
		}

		internal static void Wake(GameObject gameObject)
		{
			if (gameObject == null)
				return;
			live.Add(gameObject);
			foreach (Component component in gameObject.Components())
				Call(component, "Awake");
			foreach (GameObject child in gameObject.children)
				Wake(child);
		}

		internal static void Schedule(MonoBehaviour target, string method, float due)
		{
			invokes.Add((due, target, method));
		}

		/// <summary>One frame of the given seconds: game time, due Invokes, then Update and OnGUI.</summary>
		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var call in invokes.FindAll(c => c.due <= Time.time))
			{
				invokes.Remove(call);
				Call(call.target, call.method);
			}
			GUI.drawn.Clear();
			Broadcast("Update");
			Broadcast("OnGUI");
			Input.buttonDown = -1;
		}

		/// <summary>The player quits: each live behaviour hears it.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
		}

		/// <summary>Calls the named method on each behaviour of every live, active object.</summary>
		static void Broadcast(string method)
		{
			foreach (GameObject gameObject in Live())
			{
				foreach (Component component in gameObject.Components())
				{
					if (gameObject.activeSelf && component is MonoBehaviour)
						Call(component, method);
				}
			}
		}

		/// <summary>Forgets every object, pending Invoke, registered resource and input: a new start.</summary>
		public static void Reset()
		{
			live.Clear();
			invokes.Clear();
			Resources.registered.Clear();
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.touches = new Touch[0];
			Input.buttonDown = -1;
			Application.platform = RuntimePlatform.WindowsWebPlayer;
			Application.page = null;
			AudioSource.lastPlayed = null;
		}

		/// <summary>Calls a method found by name, private ones too, as the engine does; absent ones are skipped.</summary>
		internal static void Call(object target, string method, params object[] args)
		{
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
		}
	}

	public static class Resources
	{
		/// <summary>What the host registered under each path.</summary>
		public static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return registered.TryGetValue(path, out Object found) ? found : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = Load(path);
			return systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;

		/// <summary>The mouse button pressed in this frame, -1 for none; cleared after the frame.</summary>
		public static int buttonDown = -1;

		public static bool GetMouseButtonDown(int button)
		{
			return button == buttonDown;
		}
	}

	public static class Screen
	{
		public static int width = 800, height = 480;
	}

	public enum RuntimePlatform
	{
		WindowsWebPlayer,
		Android
	}

	public static class Application
	{
		public static RuntimePlatform platform;
		public static int loadedLevel;

		/// <summary>The page that hosts the game, set by the host; with none a call goes nowhere.</summary>
		public static HostingPage page;

		/// <summary>Hands the call to the page's method of that name.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			if (page != null)
				Engine.Call(page, functionName, args);
		}
	}

	public class Event
	{
		public static Event current = new Event();

		/// <summary>The pointer in GUI coordinates: y from the top of the screen.</summary>
		public Vector2 mousePosition
		{
			get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
		}
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	public class Camera
	{
		public static Camera main = new Camera();

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray { origin = position };
		}
	}

	/// <summary>With no 3D scene a collider is hit where its screen rectangle, set by the host, holds the pointer.</summary>
	public class Collider : Component
	{
		public Rect screenRect;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			foreach (GameObject gameObject in Engine.Live())
			{
				Collider collider = gameObject.GetComponent<Collider>();
				if (collider != null && collider.screenRect.Contains(new Vector2(ray.origin.x, ray.origin.y)))
				{
					hitInfo = new RaycastHit { collider = collider };
					return true;
				}
			}
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public static class GUI
	{
		public static Color color;

		/// <summary>What was drawn in this frame's OnGUI calls.</summary>
		public static readonly List<(Rect position, Texture image)> drawn = new List<(Rect, Texture)>();

		public static void DrawTexture(Rect position, Texture image)
		{
			drawn.Add((position, image));
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource
	{
		public static AudioClip lastPlayed;

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			lastPlayed = clip;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class PlayerPrefs
	{
		public static void DeleteAll()
		{
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color white
		{
			get { return new Color { r = 1, g = 1, b = 1, a = 1 }; }
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Clamp(float value, float min, float max)
		{
			return Math.Max(min, Math.Min(max, value));
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public static Vector3 zero
		{
			get { return new Vector3(); }
		}

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}
}
