using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer helper for the game UI buttons: raises onClick, onDown and onUp with the touched object.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;
	public VoidDelegate onDown;
	public VoidDelegate onUp;

	/// <summary>
	/// Returns the listener on the object, adding one when there is none.
	/// </summary>
	public static EventTriggerListener Get(GameObject go) {
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null) {
			listener = go.AddComponent<EventTriggerListener>();
		}
		return listener;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (onClick != null) onClick(gameObject);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (onDown != null) onDown(gameObject);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (onUp != null) onUp(gameObject);
	}
}
