// Stand-in for NGUI 2.x UICamera: no raycasts; the start and the tests hand it the object that is touched through
// Click, Press and Drag, and it delivers OnPress/OnDrag/OnClick to that object as NGUI does.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public float clickTime;
	}

	public bool useMouse = true;
	public bool useTouch = true;

	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;

	static bool Reachable(GameObject go) { return go != null && go.activeInHierarchy; }

	static void Touch(GameObject go, GameObject over)
	{
		if (currentTouch == null || currentTouch.pressed != go) currentTouch = new MouseOrTouch();
		currentTouch.current = over;
		hoveredObject = over;
		lastHit = new RaycastHit();
		if (over != null) { lastHit.collider = over.GetComponent<Collider>(); lastHit.point = over.transform.position; }
	}

	// Presses (true) or releases (false) go; on release the finger is over `over` (go itself when not given).
	public static void Press(GameObject go, bool pressed, GameObject over = null)
	{
		if (!Reachable(go)) return;
		Touch(go, over ?? go);
		currentTouch.pressed = pressed ? go : null;
		if (pressed) currentTouch.totalDelta = Vector2.zero;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	// Moves a pressed finger on go by delta.
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (!Reachable(go)) return;
		Touch(go, go);
		currentTouch.pressed = go;
		currentTouch.delta = delta;
		currentTouch.totalDelta += delta;
		currentTouch.pos += delta;
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on go: OnPress(true), OnPress(false), OnClick.
	public static void Click(GameObject go)
	{
		if (!Reachable(go)) return;
		Press(go, true);
		if (!Reachable(go)) return;
		Press(go, false);
		if (!Reachable(go)) return;
		currentTouch.clickTime = Time.realtimeSinceStartup;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
