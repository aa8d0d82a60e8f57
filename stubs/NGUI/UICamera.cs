// Stand-in for NGUI 2.x UICamera: no raycasts; the start and the tests hand it the object that is touched through
// Click and Press, and it delivers OnPress/OnClick to that object as NGUI does.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject pressed;
	}

	public bool useMouse = true;
	public bool useTouch = true;

	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch;

	static bool Reachable(GameObject go) { return go != null && go.activeInHierarchy; }

	static void Touch(GameObject go, GameObject over)
	{
		if (currentTouch == null || currentTouch.pressed != go) currentTouch = new MouseOrTouch();
		lastHit = new RaycastHit();
		if (over != null) lastHit.collider = over.GetComponent<Collider>();
	}

	// Presses (true) or releases (false) go; on release the finger is over `over` (go itself when not given).
	public static void Press(GameObject go, bool pressed, GameObject over = null)
	{
		if (!Reachable(go)) return;
		Touch(go, over ?? go);
		currentTouch.pressed = pressed ? go : null;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on go: OnPress(true), OnPress(false), OnClick.
	public static void Click(GameObject go)
	{
		if (!Reachable(go)) return;
		Press(go, true);
		if (!Reachable(go)) return;
		Press(go, false);
		if (!Reachable(go)) return;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
