// Plain stand-in for the Unity engine: renderers, materials, particles, animation, audio, camera
// and 2D physics. They hold the state the scripts set and read; nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public int renderQueue { get; set; } = 2000;

		public Material() { }

		public Material(Material source)
		{
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			renderQueue = source.renderQueue;
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetColor(string name, Color value) { colors[name] = value; }
		public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
		public void SetFloat(string name, float value) { floats[name] = value; }
	}

	public class Renderer : Component
	{
		Material instance;

		public bool enabled { get; set; } = true;
		// Each renderer has its own copy, as Renderer.material gives in Unity.
		public Material material { get => instance ??= new Material(); set => instance = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		// Enabled, active and inside the main camera's view.
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
				Vector3 v = cam.WorldToViewportPoint(transform.position);
				return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
			}
		}

		internal override Component CloneFor(GameObject go)
		{
			Renderer r = (Renderer)base.CloneFor(go);
			r.instance = instance == null ? null : new Material(instance);
			return r;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play(bool withChildren = true) { Each(withChildren, p => { p.isPlaying = true; p.particleCount = 1; }); }
		public void Stop(bool withChildren = true) { Each(withChildren, p => p.isPlaying = false); }
		public void Clear(bool withChildren = true) { Each(withChildren, p => p.particleCount = 0); }

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) act(p);
		}
	}

	// There are no clips: a clip played stays playing until stopped. The events a clip would
	// send come from the host through SendMessage.
	public class Animation : Behaviour
	{
		readonly List<string> playing = new List<string>();
		public const string DefaultClip = "";

		public bool isPlaying => playing.Count > 0;
		public bool IsPlaying(string name) => playing.Contains(name);
		public bool Play() => Play(DefaultClip);
		public bool Play(string name) { playing.Clear(); playing.Add(name); return true; }
		public void Stop() { playing.Clear(); }
	}

	public class Animator : Behaviour
	{
		// The state last played, or null once playback was stopped.
		public string playingState { get; private set; }

		public void Play(string stateName, int layer, float normalizedTime) { playingState = stateName; }
		public void StopPlayback() { playingState = null; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		// Every clip started, by Play or PlayOneShot, for the host to read.
		public readonly List<AudioClip> played = new List<AudioClip>();

		public void Play() { isPlaying = true; played.Add(clip); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot); }
	}

	// Orthographic, looking along +z, never rotated.
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 10f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float aspect => (float)Screen.width / Screen.height;

		// The active camera tagged "MainCamera".
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
			.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x * 2 - 1) * orthographicSize * aspect, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3(((w.x - p.x) / (orthographicSize * aspect) + 1) / 2, ((w.y - p.y) / orthographicSize + 1) / 2, w.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1, 1);
		public Vector2 offset { get; set; } = Vector2.zero;

		internal bool Contains(Vector2 point)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return System.Math.Abs(local.x - offset.x) <= size.x / 2 && System.Math.Abs(local.y - offset.y) <= size.y / 2;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider == null ? null : collider.transform;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		// Only the point test the scripts make (a zero direction): the enabled box colliders of
		// active objects under the point; the one nearest the camera wins, then the newest.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			BoxCollider2D best = null;
			foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
				foreach (BoxCollider2D box in go.components.OfType<BoxCollider2D>())
					if (box.enabled && box.Contains(origin) && (best == null || box.transform.position.z <= best.transform.position.z))
						best = box;
			return new RaycastHit2D { collider = best };
		}
	}

	public class CanvasRenderer
	{
		public float alpha { get; private set; } = 1f;
		public void SetAlpha(float value) { alpha = value; }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam.ScreenToWorldPoint(screenPoint);
			worldPoint.z = rect.position.z;
			return true;
		}
	}
}
