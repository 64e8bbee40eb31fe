/*
 * Wraps the settings list scroll view so that SettingsScreen can snap it back to its start
 * position at the beginning of each fade-in.
 */
using UnityEngine;

public class SettingsScreenContentController : MonoBehaviour {
    public UIScrollView _listDraggablePanel;

    private void Awake() {
    
    }

	public void ResetListDraggablePanelPosition() {
		_listDraggablePanel.ResetPosition();	
	}
}
