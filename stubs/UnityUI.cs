// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): controls hold their values.
using System.Collections.Generic;
using UnityEngine.Events;
namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public class UnityEventBase {
		protected List<System.Delegate> calls = new List<System.Delegate>();
	}
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call?.Invoke(); }
	}
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call?.Invoke(arg0); }
	}
}
namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => (transform as RectTransform) ?? GetComponent<RectTransform>();
	}
	public class Text : Graphic { public string text; }
	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}
	public class Selectable : MonoBehaviour { public bool interactable = true; }
	public class Button : Selectable { public UnityEvent onClick = new UnityEvent(); }
	public class Toggle : Selectable {
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}
	public class Slider : Selectable {
		float v;
		public float minValue, maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float value { get => v; set { value = Mathf.Clamp(value, minValue, maxValue); if (v == value) return; v = value; onValueChanged.Invoke(value); } }
	}
	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		int v;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		public int value { get => v; set { if (v == value || options.Count == 0) return; v = Mathf.Clamp(value, 0, options.Count - 1); RefreshShownValue(); onValueChanged.Invoke(v); } }
		public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
		public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(v, 0, options.Count - 1)].text : ""; }
	}
	public class InputField : Selectable {
		public string text;
		public bool isFocused { get; private set; }
		/// <summary>
		/// Focus is set at once in this stub; in Unity the field becomes focused only on a later
		/// frame.
		/// </summary>
		public void ActivateInputField() { if (interactable && isActiveAndEnabled) isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
	public class ScrollRect : MonoBehaviour { public float verticalNormalizedPosition; }
}
namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}
}
