// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): controls hold their values.
namespace UnityEngine.UI {
	public class Text : Behaviour { }
	public class Image : Behaviour { }
	public class Toggle : Behaviour { }
	public class Slider : Behaviour { }
	public class Dropdown : Behaviour { }
	public class InputField : Behaviour { }
	public class ScrollRect : Behaviour { }
}
namespace UnityEngine.EventSystems { public class EventSystem : Behaviour { } }
namespace UnityEngine.Events { public class UnityEvent { } }
