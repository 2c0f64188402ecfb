// Plain stand-in for the Unity engine's UI and event system: state only, nothing drawn. A button
// click is the host calling the handler the scene binds; the pointer-over-UI flag is the host's.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		CanvasRenderer rendererState;

		public CanvasRenderer canvasRenderer => rendererState ??= new CanvasRenderer();

		// The fade's end state is taken at once.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}

	public class Text : Graphic
	{
		public string text { get; set; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Button : Behaviour
	{
		Image targetImage;

		public bool interactable { get; set; } = true;
		public Image image { get => targetImage ?? GetComponent<Image>(); set => targetImage = value; }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		void Awake() { current = this; }

		public bool IsPointerOverGameObject() => EngineHost.PointerOverUI;
	}
}
