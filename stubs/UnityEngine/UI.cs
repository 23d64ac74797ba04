// Stand-in for the Unity engine: UI components and events; the UI shows nothing and keeps what is set on it.
namespace UnityEngine.UI {
	public class Text : Component { public string text = ""; }
	public class Image : Component {
		public Color color = Color.white;
		public Material material;
	}
}

namespace UnityEngine.Events {
	public class UnityEvent {
		System.Action calls;
		public void AddListener (System.Action call) => calls += call;
		public void Invoke () => calls?.Invoke();
	}
}
