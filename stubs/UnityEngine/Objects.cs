// Stand-in for Unity (UnityEngine is not rebuilt): objects, components, the transform hierarchy and
// the orthographic camera, computed by Unity's conventions; assets hold what the host gives them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>A GameObject goes with its children and components; null does nothing.</summary>
		public static void Destroy(Object obj)
		{
			// Removal happens at once here, and with no overloaded ==, a destroyed object is still
			// unequal to null. Unity defers Destroy to the end of the frame and makes destroyed
			// objects equal null.
			if (obj is GameObject gameObject)
			{
				gameObject.transform.parent = null;
				gameObject.destroy();
			}
			else if (obj is Component component)
			{
				component.gameObject.components.Remove(component);
			}
		}

		/// <summary>Copies the object with its children and components, into the loaded scene.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Dictionary<object, object> copies = new Dictionary<object, object>();
			// Only a GameObject can be copied here, since anything else fails the cast, and the
			// copy keeps the original's name. Unity also clones components and assets, and it
			// appends (Clone) to the name.
			GameObject copy = GameObject.copy((GameObject)(Object)original, copies);
			// References inside the original point to the copy's own parts.
			foreach (object part in copies.Values)
			{
				for (Type type = part.GetType(); part is Component && type != typeof(object); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(part);
						if (value != null && copies.TryGetValue(value, out object replacement)) field.SetValue(part, replacement);
					}
				}
			}
			return (T)(Object)copy;
		}

		/// <summary>Keeps a root GameObject through LoadLevel; other objects are kept anyway.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			// A component passed here is ignored, while Unity keeps the component's whole
			// GameObject.
			if (target is GameObject gameObject) gameObject.scene = null;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal string scene = Application.loadedLevel;
		internal bool destroyed;
		bool active = true;

		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			all.Add(this);
		}

		internal bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) { active = value; }

		public T GetComponent<T>()
		{
			if (transform is T self) return self;
			foreach (Component component in components)
			{
				if (component is T found) return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake or OnEnable runs here, while Unity calls Awake as soon as the component is
			// added to an active object.
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		/// <summary>Calls the method on every MonoBehaviour of the object, as UnitySendMessage does.</summary>
		public void SendMessage(string methodName, object value)
		{
			// A message that no component takes is dropped silently, while Unity's default logs an
			// error for a missing receiver.
			foreach (Component component in components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				try
				{
					if (component is MonoBehaviour && method != null)
						method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
				}
				catch (TargetInvocationException e)
				{
					Debug.Log(e.InnerException);
				}
			}
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws.
			return all.Find(go => go.tag == tag && go.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		internal void destroy()
		{
			destroyed = true;
			all.Remove(this);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.destroy();
		}

		internal static GameObject copy(GameObject original, Dictionary<object, object> copies)
		{
			GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach (Component component in original.components)
			{
				Component clone = component.clone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour) behaviour.started = false;
				copy.components.Add(clone);
				copies[component] = clone;
			}
			foreach (Transform child in original.transform.children)
			{
				GameObject childCopy = GameObject.copy(child.gameObject, copies);
				childCopy.transform.setParent(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		internal Component clone() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public enum Space
	{
		World,
		Self
	}

	/// <summary>Position and rotation relative to the parent; world values follow the parent.</summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				setParent(value);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		internal void setParent(Transform value)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.Self ? rotation * translation : translation);
		}

		public void LookAt(Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation(worldPosition - position);
		}
	}

	/// <summary>An orthographic camera looking along its own +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor;

		/// <summary>The first active camera whose object is tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				GameObject found = GameObject.all.Find(go => go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null);
				return found == null ? null : found.GetComponent<Camera>();
			}
		}

		public int pixelHeight { get { return Screen.height; } }

		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / (2 * halfWidth) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2 * halfWidth, (position.y / Screen.height - 0.5f) * 2 * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>Camera space looks along -z, as in OpenGL.</summary>
		public Matrix4x4 cameraToWorldMatrix
		{
			get
			{
				Vector3 right = transform.rotation * new Vector3(1, 0, 0), up = transform.rotation * new Vector3(0, 1, 0);
				Vector3 back = transform.rotation * new Vector3(0, 0, -1), position = transform.position;
				return new Matrix4x4 { m = new float[,] { { right.x, up.x, back.x, position.x }, { right.y, up.y, back.y, position.y },
				                                          { right.z, up.z, back.z, position.z }, { 0, 0, 0, 1 } } };
			}
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>Finds the type by name, whatever its constructor's access, and calls its Awake.</summary>
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
				{
					ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
					MethodInfo awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					// Only Awake runs here, while Unity also calls OnEnable on a new
					// ScriptableObject.
					if (awake != null) awake.Invoke(instance, null);
					return instance;
				}
			}
			return null;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T).FullName); }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text) { this.text = text; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
	}

	/// <summary>Blank placeholder art of a given size.</summary>
	public class Texture2D : Texture
	{
		/// <summary>
		/// The height is dropped, while Unity's Texture2D keeps it and exposes height as well as
		/// width.
		/// </summary>
		public Texture2D(int width, int height) { this.width = width; }
	}

	public class Material : Object
	{
		public Texture mainTexture;

		/// <summary>
		/// This always returns true and binds nothing, while Unity's SetPass activates the
		/// material's pass for GL drawing and can return false.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SphereCollider : Component
	{
		public float radius = 0.5f;
	}
}
