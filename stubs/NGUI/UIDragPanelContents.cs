// Stand-in for NGUI 2.x UIDragPanelContents with the game's changeDraggablePanel: hands presses on its object to
// the draggable panel above it.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	// A panel above the object wins over one set elsewhere.
	void Start()
	{
		UIDraggablePanel parent = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (draggablePanel == null || parent != null) draggablePanel = parent;
	}

	// Finds the draggable panel again, after the object was moved under another one.
	public void changeDraggablePanel() { draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject); }

	void OnPress(bool pressed) { if (enabled && draggablePanel != null) draggablePanel.Press(pressed); }
}
