// Stand-in for Unity (UnityEngine is not rebuilt): scene loading, the frame loop, input, the device
// and the Java bridge. GL and GUI only record what they are given; the host sets the device's values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		internal static string loadedLevel = "";

		/// <summary>Host: gives the builder of a scene's objects, or null when no scene has the name.</summary>
		public static Func<string, Action> sceneBuilder;

		public static void LoadLevel(string name)
		{
			Action build = sceneBuilder(name);
			if (build == null)
			{
				Debug.Log("Scene '" + name + "' couldn't be loaded: no scene has that name.");
				return;
			}
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.scene != null && go.transform.parent == null) Object.Destroy(go);
			}
			loadedLevel = name;
			build();
		}

		public static void UnloadLevel(string name)
		{
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.scene == name && go.transform.parent == null) Object.Destroy(go);
			}
		}

		/// <summary>Host: Start for each active behaviour not yet started, then FixedUpdate, Update,
		/// LateUpdate, OnPostRender on Camera.main's object and OnGUI. An exception is logged and the
		/// frame goes on.</summary>
		public static void RunFrame()
		{
			GL.vertices.Clear();
			GUI.labels.Clear();
			GUI.textures.Clear();
			foreach (string callback in new[] { "Start", "FixedUpdate", "Update", "LateUpdate", "OnPostRender", "OnGUI" })
			{
				Camera main = Camera.main;
				foreach (MonoBehaviour behaviour in GameObject.all.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
				{
					if (!behaviour.gameObject.activeInHierarchy || behaviour.started != (callback != "Start")
					    || (callback == "OnPostRender" && (main == null || behaviour.gameObject != main.gameObject)))
						continue;
					behaviour.started = true;
					MethodInfo method = behaviour.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					try
					{
						if (method != null) method.Invoke(behaviour, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.Log(e.InnerException);
					}
				}
			}
		}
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
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public enum KeyCode
	{
		Escape = 27
	}

	/// <summary>The host gives the touches and keys of the next frame.</summary>
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static List<KeyCode> keysDown = new List<KeyCode>();

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Time
	{
		public static float smoothDeltaTime = 1f / 30f;
	}

	/// <summary>The device's values, which the host sets.</summary>
	public static class SystemInfo
	{
		public static int graphicsMemorySize;
		public static int systemMemorySize;
		public static string graphicsDeviceVersion;
	}

	public static class QualitySettings
	{
		static int level;

		public static void SetQualityLevel(int index) { level = index; }

		public static int GetQualityLevel() { return level; }
	}

	public static class Shader
	{
		static Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public static void SetGlobalVector(string name, Vector4 vec) { vectors[name] = vec; }

		public static Vector4 GetGlobalVector(string name) { return vectors.TryGetValue(name, out Vector4 vec) ? vec : Vector4.zero; }
	}

	/// <summary>The player's log goes to standard error, so standard output stays the host's.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Physics
	{
		/// <summary>True when the segment meets an active SphereCollider that does not hold the start.</summary>
		public static bool Linecast(Vector3 start, Vector3 end)
		{
			Vector3 segment = end - start;
			foreach (GameObject go in GameObject.all)
			{
				SphereCollider collider = go.GetComponent<SphereCollider>();
				if (collider == null || !go.activeInHierarchy) continue;
				Vector3 center = go.transform.position;
				if ((start - center).magnitude <= collider.radius) continue;
				float length = Vector3.Dot(segment, segment);
				float t = length > 0 ? Mathf.Clamp(Vector3.Dot(center - start, segment) / length, 0, 1) : 0;
				if ((start + segment * t - center).magnitude <= collider.radius) return true;
			}
			return false;
		}
	}

	/// <summary>Records the vertices of the frame.</summary>
	public static class GL
	{
		public const int LINES = 1;
		public static List<Vector3> vertices = new List<Vector3>();

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadIdentity() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { vertices.Add(v); }
	}

	/// <summary>Records what the frame drew.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color;
		public static List<KeyValuePair<Rect, string>> labels = new List<KeyValuePair<Rect, string>>();
		public static List<Texture> textures = new List<Texture>();

		public static void DrawTexture(Rect position, Texture image) { textures.Add(image); }

		public static void Label(Rect position, string text) { labels.Add(new KeyValuePair<Rect, string>(position, text)); }
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public class GUIStyle
	{
		public int fontSize;

		/// <summary>A fixed advance of half the font size per character.</summary>
		public Vector2 CalcSize(GUIContent content) { return new Vector2(content.text.Length * fontSize / 2f, fontSize); }
	}

	public class GUIContent
	{
		internal string text;

		public GUIContent(string text) { this.text = text; }
	}

	/// <summary>No Java runs: the object is one of the running program, reached by member name.</summary>
	public class AndroidJavaObject
	{
		object target;

		internal AndroidJavaObject(object target) { this.target = target; }

		public void Call(string methodName, params object[] args) { invoke(methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return wrap<T>(invoke(methodName, args)); }

		public T Get<T>(string fieldName) { return wrap<T>(target.GetType().GetField(fieldName).GetValue(target)); }

		object invoke(string methodName, object[] args)
		{
			MethodInfo method = target.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			return method.Invoke(target, args);
		}

		internal static T wrap<T>(object value)
		{
			if (value == null) return default(T);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)Convert.ChangeType(value, typeof(T));
		}
	}

	/// <summary>The class of the running program whose full name is the Java class name.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		Type type;

		public AndroidJavaClass(string className) : base(null)
		{
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
		}

		public T GetStatic<T>(string fieldName) { return wrap<T>(type.GetField(fieldName).GetValue(null)); }
	}
}
