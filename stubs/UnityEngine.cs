// Stand-in for UnityEngine, the game's engine, which can't run here. It holds only the members that RecipeHelper
// and its example call, and does just enough of the engine's work for them: components and their lifetime, the
// frame loop, rect geometry on one overlay canvas whose world units are screen pixels, and the keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object obj) => obj is object && !obj.destroyed;

		// Unity waits for the end of the frame; here the GameObject is detached and destroyed at once.
		public static void Destroy(Object obj) {
			// Only a GameObject can be destroyed here: passing a component throws
			// InvalidCastException, whereas Unity removes just that component.
			var gameObject = (GameObject)obj;
			gameObject.transform.SetParent(null);
			gameObject.Release();
		}
	}

	public class ScriptableObject : Object {
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			gameObject.Collect(found, includeInactive);
			return found.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform at = transform; at; at = at.parent) {
				T component = at.GetComponent<T>();
				if (component != null) {
					return component;
				}
			}
			return default;
		}
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour {
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

		internal void Call(string message) {
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
		}

		// Stand-in for the engine's loop: one frame calls Update on every live, enabled behaviour whose GameObject is
		// active, then lets go of the keys pressed for it.
		public static void PlayFrame() {
			foreach (MonoBehaviour behaviour in live.ToArray()) {
				if (behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					behaviour.Call("Update");
				}
			}
			Input.pressed.Clear();
		}
	}

	public sealed class GameObject : Object {
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name, params Type[] components) {
			this.name = name;
			transform = (Transform)AddComponent(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
			foreach (Type type in components.Where(type => !typeof(Transform).IsAssignableFrom(type))) {
				AddComponent(type);
			}
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

		public Component AddComponent(Type type) {
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) {
				MonoBehaviour.live.Add(behaviour);
				// Awake runs at once even on an inactive GameObject, and OnEnable and Start are
				// never called, unlike Unity, which waits for activation and calls both.
				behaviour.Call("Awake");
			}
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is called, as Unity would.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		internal void Collect<T>(List<T> found, bool includeInactive) {
			if (!activeSelf && !includeInactive) {
				return;
			}
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children) {
				child.gameObject.Collect(found, includeInactive);
			}
		}

		internal void Release() {
			destroyed = true;
			foreach (Component component in components) {
				component.destroyed = true;
				if (component is MonoBehaviour behaviour) {
					MonoBehaviour.live.Remove(behaviour);
					behaviour.Call("OnDestroy");
				}
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.Release();
			}
		}
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		/// <summary>
		/// worldPositionStays is ignored, and placement always stays relative to the new parent, as
		/// Unity does only when it is false.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays = true) {
			this.parent?.children.Remove(this);
			this.parent = parent;
			parent?.children.Add(this);
		}

		public void SetAsLastSibling() {
			parent.children.Remove(this);
			parent.children.Add(this);
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;

		// In screen pixels: placed in the parent's rect by anchors, pivot and offset; a root covers the screen.
		internal Rect ScreenRect() {
			if (!(parent is RectTransform outer)) {
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
			Rect o = outer.ScreenRect();
			float minX = o.x + anchorMin.x * o.width, maxX = o.x + anchorMax.x * o.width;
			float minY = o.y + anchorMin.y * o.height, maxY = o.y + anchorMax.y * o.height;
			float width = maxX - minX + sizeDelta.x, height = maxY - minY + sizeDelta.y;
			return new Rect(minX + (maxX - minX - width) * pivot.x + anchoredPosition.x,
				minY + (maxY - minY - height) * pivot.y + anchoredPosition.y, width, height);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray) {
			Rect r = ScreenRect();
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
	}

	public record struct Vector2(float x, float y) {
		public static Vector2 zero => default;
	}

	public record struct Vector3(float x, float y, float z);

	public record struct Rect(float x, float y, float width, float height) {
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
	}

	public record struct Color(float r, float g, float b, float a) {
		public static Color white => new Color(1f, 1f, 1f, 1f);
	}

	public record struct Color32(byte r, byte g, byte b, byte a) {
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	public sealed class RectOffset {
		/// <summary>
		/// Left and right are dropped, so only vertical padding exists, while Unity's RectOffset
		/// keeps all four sides.
		/// </summary>
		public RectOffset(int left, int right, int top, int bottom) {
			this.top = top;
			this.bottom = bottom;
		}

		public int top;
		public int bottom;
		public int vertical => top + bottom;
	}

	public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3 }

	public static class Screen {
		/// <summary>
		/// Until SetResolution is called, the screen reports a fixed 1920x1080 with no display
		/// behind it.
		/// </summary>
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public class Camera : Behaviour {
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
		public Camera worldCamera;

		public Canvas rootCanvas {
			get {
				Canvas outer = transform.parent ? transform.parent.GetComponentInParent<Canvas>() : null;
				return outer ? outer.rootCanvas : this;
			}
		}
	}

	// Only the overlay canvas is stood in for: its world coordinates are screen pixels.
	public static class RectTransformUtility {
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			Rect r = rect.ScreenRect();
			localPoint = new Vector2(screenPoint.x - r.x - r.width * rect.pivot.x, screenPoint.y - r.y - r.height * rect.pivot.y);
			return true;
		}
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
	}

	public enum TextureFormat { RGBA32 = 4 }

	public class Texture2D : Object {
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			this.width = width;
			this.height = height;
		}

		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }

		/// <summary>
		/// The sprite keeps only the texture; Unity's also records the rect and pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	// Reads a PNG's size from its header; the pixels are not decoded.
	public static class ImageConversion {
		public static bool LoadImage(Texture2D tex, byte[] data) {
			// Anything but PNG data returns false here, while Unity's LoadImage also accepts JPG.
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') {
				return false;
			}
			tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public enum KeyCode { None = 0, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

	public static class Input {
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

		// Stand-in for the keyboard: the host presses a key for the next frame.
		public static void Press(KeyCode key) => pressed.Add(key);
	}
}
